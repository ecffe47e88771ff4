/*
 * Keeps a pool of three snail sprites that rise from below the screen at random intervals and can
 * be burst with a double tap. Assemble builds the pool disabled and has to run before Update or
 * HandleInput, which index the pool arrays it creates. Update counts down a spawn timer and
 * reactivates a free snail when it expires. It also runs the per-snail burst timers that
 * HandleInput starts, restarts slow snails and returns snails that leave the camera area to the
 * pool. SnailsActive is recomputed whenever GetActiveSnailCount runs.
 */
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;
using VallaTo.ObjectModel;
using Microsoft.Xna.Framework;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class FishTankSnails : SceneObject
    {
        /// <summary>
        /// Size of the snail pool; Update spawns only while fewer than this many snails are
        /// enabled.
        /// </summary>
        private const int MaxSnails = 3;
        /// <summary>
        /// Bounds of the random wait between spawn attempts, in the same units as the dt passed to
        /// Update.
        /// </summary>
        private const float MinTime = 10.0f;
        private const float MaxTime = 15.0f;
        /// <summary>
        /// Range of the random upward speed factor; it is multiplied by 128 before use, so an
        /// impulse is between 25.6 and 96.
        /// </summary>
        private const float MinSnailSpeed = 0.2f;
        private const float MaxSnailSpeed = 0.75f;

        // Data
        private PELRIVIKObject[] _Snails;
        /// <summary>
        /// Per-snail burst countdown set by HandleInput; a positive value means the snail was
        /// tapped and Update will remove it with a gloop when the value reaches zero.
        /// </summary>
        private float[] _ExpTimers;
        /// <summary>
        /// Margin taken from the sprite bounds so a spawn X keeps the whole snail within the screen
        /// width, and the spawn Y sits below the bottom edge.
        /// </summary>
        private Vector2 _SnailSize;
        /// <summary>
        /// Time left until the next spawn attempt.
        /// </summary>
        private float _Timer;

        // Constructor
        public FishTankSnails(FishTankGameScene scene, ResourceManager resource)
            : base(scene, new ResourceManager[1] { resource })
        {
        }


        /// <summary>
        /// Set by ActivateSnail and recomputed on every GetActiveSnailCount call, so it reflects
        /// the last of those calls.
        /// </summary>
        public bool SnailsActive { get; private set; }


        private void ActivateSnail()
        {
            // Index of the first disabled snail, or -1 when every snail is already shown.
            int index = -1;

            for (int i = 0; i < _Snails.Length; i++)
            {
                if (_Snails[i].Enabled == false)
                {
                    index = i;
                    break;
                }
            }

            // X is random between one snail width from each side; for a 1280-wide screen and a
            // 64-wide snail it falls in 64..1216. Y is half a snail height below the bottom edge,
            // so the snail starts off screen.
            Vector2 spawnPos = new Vector2(RandomHelper.NextFloat(_SnailSize.X, PELRIVIKGlobal.Resolution.X - _SnailSize.X), PELRIVIKGlobal.Resolution.Y + _SnailSize.Y * 0.5f);
            // With no free slot nothing is spawned; Update checks the active count first, so it
            // only calls this when a slot is free.
            if (index > -1)
            {
                _Snails[index].Transform2D.Position = spawnPos;
                _Snails[index].Transform2D.Scale = _Snails[index].Transform2D.InitialScale;
                _Snails[index].PhysicsObject2D.MaxVelocity = 128f * 72f;
                // Negative Y pushes the snail upwards; the speed factor times 128 gives an impulse
                // of 25.6 to 96.
                _Snails[index].PhysicsObject2D.ApplyImpulse(new Vector2(0, -(RandomHelper.NextFloat(MinSnailSpeed, MaxSnailSpeed) * 128)));
                _Snails[index].Enable();
            }

            SnailsActive = true;
        }

        public int GetActiveSnailCount()
        {
            int count = 0;

            for (int i = 0; i < _Snails.Length; i++)
            {
                if (_Snails[i].Enabled)
                    count++;
            }

            // Counting also refreshes SnailsActive, which is why Update calls this after disabling
            // a snail and ignores the result.
            SnailsActive = count > 0;

            return count;
        }


        // Override Methods
        public override void Assemble()
        {
            Layers = new SceneLayer[1];
            Layers[0] = SceneLayerFactory.Create2DUIBatchLayer(_Scene, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y));
            TextureResource texture = _ResourceManagers[0].GetTextureResource("Snail");

            // The pool arrays are sized once here, and Update and HandleInput index them up to
            // MaxSnails.
            _Snails = new PELRIVIKObject[MaxSnails];
            _ExpTimers = new float[MaxSnails];
            for (int i = 0; i < MaxSnails; i++)
            {
                _Snails[i] = PELRIVIKObjectFactory.Create2DAnimatedSprite("Snail" + i.ToString(), texture, "Snail", Vector2.Zero, 0f, Vector2.One);
                // The controller is not kept in a field; HandleInput reaches it through the
                // snail's TransformController2D property.
                TransformController2D transformController = new TransformController2D(_Snails[i]);
                // Update reaches this physics object later through the snail's PhysicsObject2D
                // property.
                Physics2DObject physics = new Physics2DObject(_Snails[i], 0);
                physics.LinkVelocityToFPS = true;
                // 128 * 72 = 9216, the same cap that is set again before every impulse.
                physics.MaxVelocity = 128f * 72f;
                physics.Inert = true;
                ((IGameScene)_Scene).Physics.AddObject(_Snails[i]);
                // Width plus the bounds' X offset, and likewise height plus Y; overwritten on each
                // pass, so it ends with the last snail's values.
                _SnailSize = new Vector2(_Snails[i].BoundingShape.Bounds.Width + _Snails[i].BoundingShape.Bounds.X, _Snails[i].BoundingShape.Bounds.Height + _Snails[i].BoundingShape.Bounds.Y);
                // Snails start disabled, so ActivateSnail finds every slot free.
                _Snails[i].Disable();
                Layers[0].AddObject(_Snails[i]);
            }

            // The first spawn comes after a random wait rather than straight away.
            _Timer = RandomHelper.NextFloat(MinTime, MaxTime);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            if (input.DoubleTap)
            {
                if (input.TapSample != null)
                {
                    for (int i = 0; i < MaxSnails; i++)
                    {
                        // Every shown snail under the tap is hit, so overlapping snails burst
                        // together.
                        if (_Snails[i].Enabled && _Snails[i].PositionOverlap(input.TapSample.Value.Position))
                        {
                            // Clicked on a snail!! Ok!
                            _Snails[i].PhysicsObject2D.Inert = true;
                            // Scales the snail to twice its size over 0.35; the burst timer below
                            // uses the same 0.35, so Update shows the gloop and plays the second
                            // sound when the scale ends.
                            _Snails[i].TransformController2D.SetScaleTransformAndDisable(new Vector2(2.0f, 2.0f), 0.35f, false);
                            _ExpTimers[i] = 0.35f;
                            ((FishTankGameScene)_Scene).PlaySound("FishDie3");
                        }
                    }
                }
            }
        }

        public override void Update(float dt)
        {
            // When the timer expires, a new random wait starts whether or not a snail was added.
            _Timer -= dt;
            if (_Timer <= 0)
            {
                if (GetActiveSnailCount() < MaxSnails)
                {
                    ActivateSnail();
                }
                _Timer = RandomHelper.NextFloat(MinTime, MaxTime);
            }

            for (int i = 0; i < MaxSnails; i++)
            {
                // Handle explosion timer
                if (_ExpTimers[i] > 0.0f)
                {
                    // The countdown only runs while positive, so a timer at zero means no burst is
                    // pending for that snail.
                    _ExpTimers[i] -= dt;
                    if (_ExpTimers[i] <= 0.0f)
                    {
                        ((FishTankGameScene)_Scene).ShowGloop(_Snails[i].Transform2D.Position);
                        ((FishTankGameScene)_Scene).PlaySound("FishDie1");
                        _Snails[i].PhysicsObject2D.Inert = true;
                        _Snails[i].Disable();
                        GetActiveSnailCount();
                        // Skips the stall and off-screen checks for a snail that was just removed.
                        continue;
                    }
                }

                // Snail hasn't moved, restart
                if (_Snails[i].Enabled && !_Snails[i].PhysicsObject2D.Inert)
                {
                    // 128 * 72 * 16 = 147456 is a squared speed, so this branch runs when the
                    // snail moves at 384 or slower.
                    if (_Snails[i].PhysicsObject2D.VelocityLengthSquared <= 128f * 72f * 16f)
                    {
                        _Snails[i].PhysicsObject2D.MaxVelocity = 128f * 72f;
                        _Snails[i].PhysicsObject2D.ApplyImpulse(new Vector2(0, -(RandomHelper.NextFloat(MinSnailSpeed, MaxSnailSpeed) * 128)));
                        // Marking the snail Inert keeps this branch from running again for it
                        // while Inert stays set.
                        _Snails[i].PhysicsObject2D.Inert = true;
                    }
                }

                if (_Snails[i].Enabled)
                {
                    // Once the snail's bounds no longer overlap the camera boundary, it is
                    // disabled and returned to the pool.
                    if (!PELRIVIKMathHelper.RectanglesOverlap(_Snails[i].BoundingShape.PositionBounds, _Scene.Camera2D.Boundary))
                    {
                        _Snails[i].PhysicsObject2D.Inert = true;
                        _Snails[i].Disable();
                        GetActiveSnailCount();
                    }
                }
            }
        }
    }
}
