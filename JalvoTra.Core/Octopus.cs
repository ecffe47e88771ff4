/*
 * Drives an octopus that periodically opens its sac and holds a fan of bubbles borrowed from the
 * shared bubble pool. It launches them when its eye is tapped or after a timeout. _SacTransition
 * sequences the cycle: 0 lets the regen timer run, 1 means opening and −1 means closing, and the
 * sac's AnimationFinished completes each transition. While held, the fan's bubbles are inactive,
 * pulse in and out, and sit on the octopus layer. Once launched and clear of the sac, they return
 * to the pool's layer as active bubbles. A new fan is spawned only if it keeps the pool under the
 * endurance cap, and _OpenSac retries from Update. Assemble must run before Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using VallaTo.Common;
using VallaTo.ResourceComponent;
using VallaTo.ObjectModel;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
    public class Octopus : ISceneObjectComponent
    {
        /// <summary>
        /// Seconds a ready fan waits before launching on its own.
        /// </summary>
        private const float AutoReleaseTime = 5f;
        /// <summary>
        /// Outer radius of the fan around the base point.
        /// </summary>
        private const float Projection = 85.0f;
        /// <summary>
        /// Centre angle of the fan in degrees; each bubble's arc is this times a factor between
        /// 0.86 and 1.38.
        /// </summary>
        private const float CentreArc = -135f;
        private const float IdleMinTime = 2f;
        private const float IdleMaxTime = 6f;
        private HUDInterface _HUD = null;
        private int _MaxBubbles = 0;
        /// <summary>
        /// Pool indexes for the current fan; null until the first fan is spawned, which Update
        /// checks.
        /// </summary>
        private int[] _BubbleIndexes = null;
        private VallaTo.SceneManagement.SceneLayer _Layer = null;
        /// <summary>
        /// Base point of the fan: the bottom-right corner of the screen.
        /// </summary>
        private Vector2 _BaseBubblePos = new Vector2(PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y);
        /// <summary>
        /// Position in the layer list just after the eye, tentacles and sac and before the lid,
        /// where held bubbles are inserted.
        /// </summary>
        private int _BubblesLayerInsertIndex = 0;
        /// <summary>
        /// Counts down to the next opening and starts at 0, so the sac first opens on the first
        /// frame.
        /// </summary>
        private float _BubbleTimer = 0f;
        private bool _BubblesReady = false;
        private bool _BubblesReleased = false;
        private int _SacTransition = 0;
        private float _OctoIdleTimer = 0f;
        private float _AutoTimer = 0f;
        /// <summary>
        /// Set when the cap blocked a fan; Update clears it and rearms the regen timer once there
        /// is room.
        /// </summary>
        private bool _OpenSac = false;
        private PELRIVIKObject _OctopusEye = null;
        private PELRIVIKObject _OctopusSac = null;
        private PELRIVIKObject _OctoTop = null;

        public Octopus(HUDInterface hud, int maxBubbles)
        {
            _HUD = hud;
            _MaxBubbles = maxBubbles;
        }

        private void ResetBubbles()
        {
            bool hasRainbowBubble = false;
            float arcStart = 0.86f;
            // With 4 bubbles the factors are 0.86, 0.99, 1.12 and 1.25, giving arcs of −116.1,
            // −133.65, −151.2 and −168.75 degrees.
            float arcGap = 0.52f / _MaxBubbles;
            
            _BubbleIndexes = new int[_MaxBubbles];

            for (int i = 0; i < _MaxBubbles; i++)
            {
                _BubbleIndexes[i] = _HUD.Bubbles.GetAvailableBubbleIndex();

                Bubble bubble = _HUD.Bubbles.Bubbles[_BubbleIndexes[i]];
                bubble.Active = false;
                bubble.Reset();
                Vector2 pos = _BaseBubblePos + new Vector2((float)Math.Cos(bubble.Arc) * Projection, (float)Math.Sin(bubble.Arc) * Projection);
                bubble.PELRIVIKBubble.Transform2D.Position = pos;
                // Only the second bubble in the fan gets a colour from the random value; the rest
                // keep what Reset leaves.
                if (i > 0 && !hasRainbowBubble)
                {
                    int colourValue = RandomHelper.NextInt(0, 4) + 1;
                    bubble.Colour = (BubbleColour)colourValue;
                    hasRainbowBubble = true;
                }
                bubble.ProjectionTime = RandomHelper.NextFloat(0.25f, 0.75f);
                bubble.ProjectionDir = 1;
                bubble.Arc = CentreArc * arcStart;
                // Outer reach shrinks by 5% per bubble: 1, 0.95, 0.9 and so on.
                bubble.ProjectionMultiplier = 1f - 0.05f * i;
                bubble.ProjectionTimer = 0f;
                arcStart += arcGap;
                bubble.PELRIVIKBubble.Enable();

                // Moves the bubble off the pool's layer onto the octopus layer at the recorded
                // index.
                _HUD.Bubbles.Layer.RemoveObject(bubble.PELRIVIKBubble);
                _Layer.InsertObject(bubble.PELRIVIKBubble, _BubblesLayerInsertIndex);
            }
        }

        /// <summary>
        /// Reverses the layer move from ResetBubbles and marks the bubbles active. Clearing both
        /// flags lets the regen timer run again once the sac has closed.
        /// </summary>
        private void SwapToInteractiveBubbles()
        {
            for (int i = 0; i < _MaxBubbles; i++)
            {
                Bubble bubble = _HUD.Bubbles.Bubbles[_BubbleIndexes[i]];
                bubble.Active = true;
                _Layer.RemoveObject(bubble.PELRIVIKBubble);
                _HUD.Bubbles.Layer.AddObject(bubble.PELRIVIKBubble);
            }
            _BubblesReady = false;
            _BubblesReleased = false;
        }

        private void ReleaseBubbles()
        {
            _HUD.GameScene.PlaySound("BubbleLaunch");
            for (int i = 0; i < _MaxBubbles; i++)
            {
                Bubble bubble = _HUD.Bubbles.Bubbles[_BubbleIndexes[i]];
                // Launch distance is 384 to 1024 units along each bubble's own arc.
                float dist = RandomHelper.NextFloat(3.0f, 8.0f) * 128f;
                Vector2 projection = new Vector2((float)Math.Cos(MathHelper.ToRadians(bubble.Arc)) * dist, (float)Math.Sin(MathHelper.ToRadians(bubble.Arc)) * dist);
                _HUD.Bubbles.ActivateBubble(bubble, projection);
            }
            // Prevents a second launch from a tap or the auto timer and switches Update to
            // watching for the fan to clear.
            _BubblesReleased = true;
        }

        #region ISceneObjectComponent

        public void AnimationFinished(AnimationEventArgs args)
        {
            // The sac animation finishing marks the end of an opening (_SacTransition 1) or a
            // closing (−1).
            if (args.ObjectRef.Equals(_OctopusSac))
            {
                _OctopusSac.Sprite2D.SetTextureRegion("Sac");
                if (_SacTransition == 1)
                {
                    // The bubbles are only spawned if adding a full fan stays under the endurance
                    // cap. Otherwise the sac shows closed with no bubbles, and _OpenSac defers the
                    // reset until Update sees room, so the sac opens again.
                    if (_HUD.Bubbles.ActiveBubbleCount + _MaxBubbles < Global.MaxEnduranceBubbles)
                    {
                        _OctopusSac.Sprite2D.AnimationComponent.SetSyncedAnimation("Default");
                        _OctoTop.Sprite2D.AnimationComponent.SetSyncedAnimation("Default");
                        _OctoTop.Enable();
                        _BubblesReady = true;
                        _AutoTimer = AutoReleaseTime;
                        ResetBubbles();
                    }
                    else
                    {
                        _OctopusSac.Sprite2D.AnimationComponent.SetAnimation("Closed");
                        _OpenSac = true;
                    }
                }
                else
                {
                    // At the end of closing, the regen timer rearms only if a new fan would fit;
                    // otherwise _OpenSac waits for room.
                    _OctopusSac.Sprite2D.AnimationComponent.SetAnimation("Closed");
                    if (_HUD.Bubbles.ActiveBubbleCount + _MaxBubbles < Global.MaxEnduranceBubbles)
                    {
                        _SacTransition = 0;
                    }
                    else
                    {
                        _OpenSac = true;
                    }
                }
            }
            else if (args.ObjectRef.Equals(_OctopusEye))
            {
                // Returns the eye to its default loop after a blink.
                _OctopusEye.Sprite2D.AnimationComponent.SetAnimation("Default");
            }
        }

        public void Assemble(ResourceManager gameResource, SceneLayer layer)
        {
            _Layer = layer;
            string resource = "HUD";
            TextureResource hudResources = gameResource.GetTextureResource(resource);
            resource = "Bubble";
            TextureResource bubbleTex = gameResource.GetTextureResource(resource);

            _OctopusEye = PELRIVIKObjectFactory.Create2DAnimatedSprite("Octopus", hudResources, "Octopus", Vector2.Zero, 0f, Vector2.One);
            PELRIVIKObject topTentacle = PELRIVIKObjectFactory.Create2DAnimatedSprite("TopTentacle", hudResources, "TopTentacle", Vector2.Zero, 0f, Vector2.One);
            PELRIVIKObject frontTentacle = PELRIVIKObjectFactory.Create2DAnimatedSprite("FrontTentacle", hudResources, "FrontTentacle", Vector2.Zero, 0.0f, Vector2.One);
            _OctopusSac = PELRIVIKObjectFactory.Create2DAnimatedSprite("Sac", hudResources, "Sac", Vector2.Zero, 0.0f, Vector2.One, "Closed");

            _Layer.AddObjects(_OctopusEye, topTentacle, frontTentacle, _OctopusSac);

            _BubblesLayerInsertIndex = layer.Objects.Count;

            _OctoTop = PELRIVIKObjectFactory.Create2DAnimatedSprite("OctoLid", hudResources, "OctoLid", Vector2.Zero, 0.0f, Vector2.One);
            // The lid stays hidden until a fan is spawned and again after it is launched.
            _OctoTop.Disable();
            layer.AddObject(_OctoTop);
        }

        public void HandleInput(InputState input)
        {
            // A tap counts only while a fan is held and not yet launched, and only if it lands on
            // the eye.
            if (_BubblesReady && !_BubblesReleased)
            {
                if (input.TapSample != null)
                {
                    Vector2 absTapPos = input.TapSample.Value.Position;
                    if (_OctopusEye.PositionOverlap(absTapPos))
                    {
                        ReleaseBubbles();
                    }
                }
            }
        }

        public void Update(float dt)
        {
            if (_OpenSac)
            {
                if (_HUD.Bubbles.ActiveBubbleCount + _MaxBubbles < Global.MaxEnduranceBubbles)
                {
                    _SacTransition = 0;
                    _OpenSac = false;
                }
            }

            // A blink fires when the wait hits 0, and the next 2–6 second wait is drawn on the
            // following frame.
            if (_OctoIdleTimer <= 0f)
            {
                _OctoIdleTimer = RandomHelper.NextFloat(IdleMinTime, IdleMaxTime);
            }
            else
            {
                _OctoIdleTimer -= dt;
                if (_OctoIdleTimer <= 0)
                {
                    _OctopusEye.Sprite2D.AnimationComponent.SetAnimation("EyeBlink");
                }
            }

            // The regen timer pauses while a fan is held or the sac is mid-transition. Adding
            // BubbleRegenTime keeps any overshoot.
            if (!_BubblesReady && _SacTransition == 0)
            {
                _BubbleTimer -= dt;
                if (_BubbleTimer <= 0)
                {
                    _BubbleTimer += LevelData.Instance.BubbleRegenTime;
                    _SacTransition = 1;
                    _OctopusSac.Sprite2D.SetTextureRegion("SacTransition");
                    _OctopusSac.Sprite2D.AnimationComponent.SetAnimation("ClosedToOpen");
                    _HUD.GameScene.PlaySound("BubblesAppear");
                }
            }

            if (!_BubblesReleased && _BubbleIndexes != null)
            {
                for (int i = 0; i < _MaxBubbles; i++)
                {
                    Bubble bubble = _HUD.Bubbles.Bubbles[_BubbleIndexes[i]];

                    // Each bubble ping-pongs: time goes from 0 to 1 over ProjectionTime, then
                    // back, with the direction flipping each period and the remainder carried
                    // over.
                    bubble.ProjectionTimer += dt;
                    float time = Math.Min(1f, bubble.ProjectionTimer / bubble.ProjectionTime);
                    if (bubble.ProjectionDir < 0)
                    {
                        time = 1f - time;
                    }
                    if (bubble.ProjectionTimer >= bubble.ProjectionTime)
                    {
                        bubble.ProjectionTimer -= bubble.ProjectionTime;
                        bubble.ProjectionDir = -bubble.ProjectionDir;
                    }
                    if (!bubble.Active)
                    {
                        // Smoothstep between 55 and the bubble's reach; a multiplier of 0.9 gives
                        // a range of 55 to 76.5.
                        float dist = MathHelper.SmoothStep(55f, Projection * bubble.ProjectionMultiplier, time);
                        Vector2 pos = _BaseBubblePos + new Vector2((float)Math.Cos(MathHelper.ToRadians(bubble.Arc)) * dist, (float)Math.Sin(MathHelper.ToRadians(bubble.Arc)) * dist);
                        bubble.PELRIVIKBubble.Transform2D.Position = pos;
                    }
                }
            }
            if (_BubblesReleased)
            {
                int clearCount = 0;
                for (int i = 0; i < _MaxBubbles; i++)
                {
                    Bubble bubble = _HUD.Bubbles.Bubbles[_BubbleIndexes[i]];
                    float dist = (bubble.PELRIVIKBubble.Transform2D.Position - _OctopusSac.Transform2D.Position).LengthSquared();
                    // A squared distance of 20000 is about 141 units from the sac.
                    if (dist >= 20000f)
                    {
                        clearCount++;
                    }
                }
                // Once every bubble is clear, the sac closes. _SacTransition −1 keeps the regen
                // timer paused until the close animation ends.
                if (clearCount == _MaxBubbles)
                {
                    _SacTransition = -1;
                    _OctopusSac.Sprite2D.SetTextureRegion("SacTransition");
                    _OctopusSac.Sprite2D.AnimationComponent.SetAnimation("OpenToClosed");
                    _OctoTop.Disable();
                    SwapToInteractiveBubbles();
                }
            }
            else if (_BubblesReady)
            {
                // The auto-release countdown runs only while a held fan has not been tapped.
                _AutoTimer -= dt;
                if (_AutoTimer <= 0f)
                {
                    ReleaseBubbles();
                }
            }
        }

        #endregion ISceneObjectComponent
    }
}
