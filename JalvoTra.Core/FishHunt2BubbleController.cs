/*
 * Drives one draggable target bubble taken from the HUD bubble pool. Assemble places it at the
 * screen centre with a crosshair sprite, and HandleInput lets a drag that starts near it pick it
 * up and move it together with the camera. Releasing the press, or holding for 2.5 seconds,
 * explodes a fresh pool bubble at its spot and then snaps the target back to its base position.
 * Each explosion adds to TotalBubblesUsed, and the game scene is told when the target is held,
 * released, and when an explosion misses. _HeldBubbleIndex is the shared state: null means nothing
 * is held.
 */
using Microsoft.Xna.Framework;
using VallaTo.SceneManagement;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using Microsoft.Xna.Framework.Input.Touch;
using VallaTo.Common;
using Microsoft.Xna.Framework.Graphics;

namespace JalvoTra.Core
{
    public class FishHunt2BubbleController : ISceneObjectComponent
    {
        /// <summary>
        /// Seconds a bubble can be held before it explodes on its own; at 60 updates per second
        /// that is 150 frames.
        /// </summary>
        const float MaxBubbleTime = 2.5f;

        HUDInterface _HUD;
       
        #region Private Data

        /// <summary>
        /// Pool indexes into _HUD.Bubbles.Bubbles for the control bubbles, claimed once in
        /// Assemble.
        /// </summary>
        int[] _ControlBubbleIndexes;
        float[] _BaseX;
        float _BubbleHeight;
        int _TotalBubblesUsed;

        Vector2 _BubbleScale = new Vector2(0.2f, 0.2f);
        /// <summary>
        /// Index into _ControlBubbleIndexes of the bubble being dragged, or null when none is held.
        /// </summary>
        int? _HeldBubbleIndex;
        /// <summary>
        /// Seconds the current bubble has been held; reset to 0 on every explosion.
        /// </summary>
        float _BubbleTimer;

        #endregion

        public FishHunt2BubbleController(HUDInterface hud)
        {
            _HUD = hud;
            _TotalBubblesUsed = 0;
        }

        public int TotalBubblesUsed { get { return _TotalBubblesUsed; } }

        /// <summary>
        /// Tests whether a position lies within (bounds width + bounds X) × 2.8 of the bubble,
        /// using its current or its last position. Example: width 20 and X -10 give a reach of 28,
        /// compared against squared distance 784. A hit explodes a new pool bubble at the bubble's
        /// current position and counts one bubble used.
        /// </summary>
        private bool TestBubbleTap(Bubble bub, Vector2 position, bool useLastPos)
        {
            float radiusSqrd = (bub.PELRIVIKBubble.BoundingShape.Bounds.Width + bub.PELRIVIKBubble.BoundingShape.Bounds.X) * 2.8f;
            radiusSqrd *= radiusSqrd;
            Vector2 diff = Vector2.Zero;
            if (!useLastPos)
            {
                diff = bub.PELRIVIKBubble.Transform2D.Position - position;
            }
            else
            {
                diff = bub.PELRIVIKBubble.Transform2D.LastPosition - position;
            }

            if (diff.LengthSquared() <= radiusSqrd)
            {
                int index = _HUD.Bubbles.GetAvailableBubbleIndex();
                Bubble poolBubble = _HUD.Bubbles.Bubbles[index];
                poolBubble.Reset();
                poolBubble.PELRIVIKBubble.Transform2D.Position = bub.PELRIVIKBubble.Transform2D.Position;
                poolBubble.Activate(Vector2.Zero);
                _HUD.Bubbles.ExplodeBubble(poolBubble, false);
                _TotalBubblesUsed++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires _HeldBubbleIndex to be set, since .Value is read. The explosion uses a separate
        /// pool bubble scaled to 1.25, so the control bubble itself is not consumed. It goes back
        /// to BasePosition with physics stopped, transforms stopped and scale reverted, ready to
        /// grab again. Clearing the index and the timer last ends the hold for both HandleInput and
        /// Update.
        /// </summary>
        private void ExplodeHeldBubble()
        {
            ((FishHunt2GameScene)_HUD.GameScene).TargetBubbleReleased();

            int explodeBubbleIndex = _HUD.Bubbles.GetAvailableBubbleIndex();
            Bubble explosionBubble = _HUD.Bubbles.Bubbles[explodeBubbleIndex];
            Bubble ctrlBubble = _HUD.Bubbles.Bubbles[_ControlBubbleIndexes[_HeldBubbleIndex.Value]];

            explosionBubble.Reset();
            explosionBubble.PELRIVIKBubble.Transform2D.Position = ctrlBubble.PELRIVIKBubble.Transform2D.Position;
            explosionBubble.Activate(Vector2.Zero);
            explosionBubble.SetScale(new Vector2(1.25f, 1.25f), 50f);

            // ExplodeBubble returning false is reported to the scene as a miss.
            if (!_HUD.Bubbles.ExplodeBubble(explosionBubble, false))
            {
                ((FishHunt2GameScene)_HUD.GameScene).BubbleMissed();
            }

            ctrlBubble.PELRIVIKBubble.Transform2D.Position = ctrlBubble.BasePosition;
            ctrlBubble.PELRIVIKBubble.PhysicsObject2D.Stop();
            ctrlBubble.PELRIVIKBubble.TransformController2D.StopAllTransforms();
            ctrlBubble.PELRIVIKBubble.TransformController2D.RevertScale();
            _TotalBubblesUsed++;

            _HeldBubbleIndex = null;
            _BubbleTimer = 0f;
        }

        #region ISceneObjectComponent Members

        public void AnimationFinished(AnimationEventArgs args)
        {
        }

        /// <summary>
        /// Must run before HandleInput or Update, which index the arrays filled here.
        /// </summary>
        public void Assemble(ResourceManager gameResource, SceneLayer layer)
        {
            TextureResource tex = gameResource.GetTextureResource("Bubble");

            // With bubbleCount = 1, spaceX is half the screen width, so the bubble is centred.
            int bubbleCount = 1;
            this._ControlBubbleIndexes = new int[bubbleCount];
            this._BaseX = new float[bubbleCount];
            float spaceX = PELRIVIKGlobal.Resolution.X / (bubbleCount + 1);

            for (int i = 0; i < _ControlBubbleIndexes.Length; ++i)
            {
                _ControlBubbleIndexes[i] = _HUD.Bubbles.GetAvailableBubbleIndex();
                Bubble ctrlBubble = _HUD.Bubbles.Bubbles[_ControlBubbleIndexes[i]];
                // Even indexes sit at spaceX and odd ones at twice that; with one bubble only
                // index 0 exists.
                float x = i % 2 == 0 ? spaceX : spaceX * 2;
                _BaseX[i] = x;
                ctrlBubble.PELRIVIKBubble.Transform2D.Position = new Vector2(_BaseX[i], PELRIVIKGlobal.Resolution.Y / 2);                
                ctrlBubble.BasePosition = ctrlBubble.PELRIVIKBubble.Transform2D.Position;
                PELRIVIKObjectFactory.Create2DLinkedSprite(ctrlBubble.PELRIVIKBubble, "Crosshair" + i.ToString(), tex, "Crosshair", Vector2.Zero, 0f, new Vector2(0.7f, 0.7f), Vector4.One);
                ctrlBubble.PELRIVIKBubble.PhysicsObject2D.Inert = true;

                // BasePosition was captured from the centre spot before Reset, SetScale and
                // Activate run; ExplodeHeldBubble returns the bubble there.
                ctrlBubble.Reset();
                ctrlBubble.SetScale(_BubbleScale);
                ctrlBubble.Activate(Vector2.Zero);
                ctrlBubble.Active = true;
                _BubbleHeight = ctrlBubble.PELRIVIKBubble.BoundingShape.Bounds.Height + ctrlBubble.PELRIVIKBubble.BoundingShape.Bounds.Y;
            }
        }

        public void HandleInput(InputState input)
        {
            // The delta that takes effect is input.DragDelta, read only when a free-drag sample is
            // present; with no sample, nothing is grabbed or moved on this call.
            Vector2? drag = null;
            if (input.FreeDragSample != null)
            {
                drag = input.FreeDragSample.Value.Delta;
            }
            if (input.FreeDragSample != null)
            {
                drag = input.DragDelta;
            }

            if (drag != null)
            {
                Vector2 dragAction = drag.Value;

                if (_HeldBubbleIndex == null)
                {
                    // With nothing held, the first active control bubble whose centre is within
                    // 2.25 radii of the touch is grabbed and scales to 1.5 times its base size
                    // over 0.1. Inactive bubbles are skipped, and each bubble checked before the
                    // grab has Selected cleared.
                    for (int i = 0; i < _ControlBubbleIndexes.Length; ++i)
                    {
                        Bubble ctrlBubble = _HUD.Bubbles.Bubbles[_ControlBubbleIndexes[i]];
                        float grabRadius = ctrlBubble.PELRIVIKBubble.BoundingShape.Radius * 2.25f;
                        ctrlBubble.Selected = false;
                        if (!ctrlBubble.Active)
                        {
                            continue;
                        }
                        // Reads TouchPosition.Value, so a touch position must exist whenever a
                        // drag sample does.
                        float lenSqrd = (ctrlBubble.PELRIVIKBubble.Transform2D.Position - input.TouchPosition.Value).LengthSquared();
                        if (lenSqrd <= grabRadius * grabRadius)
                        {
                            _HeldBubbleIndex = i;
                            ctrlBubble.PELRIVIKBubble.TransformController2D.SetScaleTransform(null, _BubbleScale * 1.5f, 0.1f);
                            ((FishHunt2GameScene)_HUD.GameScene).TargetBubbleHeld();
                            break;
                        }
                    }
                }
                else
                {
                    Bubble ctrlBubble = _HUD.Bubbles.Bubbles[_ControlBubbleIndexes[_HeldBubbleIndex.Value]];
                    // The screen drag is divided by the camera zoom, and the bubble and the camera
                    // move by that same amount, so their relative position is kept. Example: a
                    // 10-pixel drag at zoom 2 moves both by 5.
                    Vector2 desired = dragAction / _HUD.GameScene.Camera.Zoom;
                    ctrlBubble.PELRIVIKBubble.Transform2D.Position += desired;
                    _HUD.GameScene.Camera.AddPosition(desired);
                }
            }

            bool release = false;
            // Not pressing the left mouse button while a bubble is held explodes it; this check
            // runs on every call, even without a drag.
            if (!input.LeftMousePressed && _HeldBubbleIndex != null)
            {
                release = true;
            }

            if (release)
            {
                ExplodeHeldBubble();
            }
        }

        public void Update(float dt)
        {
            // The hold timer runs only while a bubble is held, so a bubble that input never
            // releases still explodes after MaxBubbleTime.
            if (_HeldBubbleIndex != null)
            {
                _BubbleTimer += dt;
                if (_BubbleTimer >= MaxBubbleTime)
                {
                    ExplodeHeldBubble();
                }
            }
        }

        #endregion
    }
}
