/*
 * Runs a hook-and-rope minigame: Assemble builds a bobbing boat, a rope with a linked hook, and a
 * row of bubbles along the bottom of the screen. HandleInput turns accelerometer, arrow-key or
 * mouse movement into impulses on the rope. Update keeps the rope inside the hook area and hooks
 * the first free bubble within reach. When the hooked bubble rises into the top catch strip, it is
 * scored and sent to the display, and a short delay later the catch is finalised. A per-bubble
 * countdown drives the pollution meter, and when the meter fills a life is lost. AttachedBubbleHit
 * and BubbleDestroyed are the public entry points for damage and loss of bubbles.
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
    public class FishHookRopeAndBubbles : ISceneObjectComponent
    {
        /// <summary>
        /// Number of bubbles spread across the screen in Assemble.
        /// </summary>
        private const int TotalBubbles = 8;
        private const int BubbleScore = 1500;
        private const int BubbleTimeScore = 750;
        private const int BubbleShieldScore = 2000;
        private const int TimeScoreX = 5;
        /// <summary>
        /// Smallest input component on an axis that produces any force on that axis.
        /// </summary>
        private const float InputThreshold = 0.02f;
        private const float XMove = 27f;
        private const float YMove = 18f;
        private HUDInterface _HUD = null;
        private PELRIVIKObject _HookRope = null;
        private PELRIVIKObject _Hook = null;
        /// <summary>
        /// Left is the rope sprite's right edge and Top is the sprite's PositionY attribute. Update
        /// uses Width and Height as the right and bottom clamp limits.
        /// </summary>
        private Rectangle _HookArea;
        /// <summary>
        /// The top tenth of the screen, for example 48 pixels on a 480-high screen; a hooked bubble
        /// overlapping it counts as caught.
        /// </summary>
        private Rectangle _CatchArea;
        private HookBubble[] _Bubbles = null;
        /// <summary>
        /// At most one bubble hangs on the hook; null when the hook is empty.
        /// </summary>
        private HookBubble _AttachedBubble = null;
        /// <summary>
        /// Catches still needed this level; when it reaches 0 and no score popups remain, the next
        /// level is requested.
        /// </summary>
        private int _BubblesLeft = 0;
        /// <summary>
        /// Bubbles neither caught nor destroyed yet; when this falls below _BubblesLeft, each
        /// further loss costs a life.
        /// </summary>
        private int _BubblesAvailable = 0;
        /// <summary>
        /// Delay before a catch is finalised, equal to the flight time of the caught bubble.
        /// </summary>
        private float _BubbleCaughtTimer = 0;
        /// <summary>
        /// Countdown for the current catch, restarted after each catch and after each life lost to
        /// pollution.
        /// </summary>
        private float _TimeLeft;

        public FishHookRopeAndBubbles(HUDInterface hud)
        {
            _HUD = hud;
            PerfectRound = true;
        }

        /// <summary>
        /// Starts true and is cleared the first time a hooked bubble runs out of hits.
        /// </summary>
        public bool PerfectRound { get; private set; }

        #region Private Methods

        /// <summary>
        /// Requires a hooked bubble; deactivates it, unlinks it from the hook and clears the
        /// shields display.
        /// </summary>
        private void DetachBubble()
        {
            _AttachedBubble.Active = false;
            _Hook.RemoveLinkedObject(_AttachedBubble.PELRIVIKBubble);
            _AttachedBubble = null;

            ((FishHookGameScene)_HUD.GameScene).Display.ShowShieldsLeft(0);
        }

        private void AddTimeLeftScore()
        {
            // The ratio has a floor of 0, so an overrun timer yields no bonus.
            float percentage = Math.Max(0f, _TimeLeft / LevelData.Instance.BubbleCollectionTime);
            int points = (int)(BubbleTimeScore * percentage);
            float x = PELRIVIKGlobal.Resolution.X / (TimeScoreX + 1);
            Vector2 pos = new Vector2(x, PELRIVIKGlobal.Resolution.Y);
            // Places five popups along the bottom edge, spaced a sixth of the screen width apart,
            // and each is worth 75% of the last after truncation. With half the time left this
            // gives 375, 281, 210, 157, 117.
            for (int i = 0; i < TimeScoreX; i++)
            {
                _HUD.GameScene.AddScore(points, pos, true);
                pos.X += x;
                points = (int)(points * 0.75f);
            }
        }

        private void AddShieldsLeftScore()
        {
            int shieldsLeft = ((FishHookGameScene)_HUD.GameScene).Display.CountShieldsLeft();
            Vector2 dispPos = ((FishHookGameScene)_HUD.GameScene).Display.ShieldsPos;
            int shieldScore = BubbleShieldScore;
            // Each remaining shield is worth 75% of the previous one, never less than 1: 2000,
            // 1500, 1125, 843 and so on.
            for (int i = 0; i < shieldsLeft; i++)
            {
                _HUD.GameScene.AddScore(shieldScore, dispPos, true);
                shieldScore = Math.Max(1, (int)(shieldScore * 0.75f));
            }
        }

        #endregion Private Methods

        #region ISceneObjectComponent

        public void AnimationFinished(AnimationEventArgs args)
        {
        }

        public void Assemble(ResourceManager gameResource, SceneLayer layer)
        {
            string resource = "HUD";
            TextureResource hudResources = gameResource.GetTextureResource(resource);
            resource = "Bubble";
            TextureResource bubbleTex = gameResource.GetTextureResource(resource);

            // The TransformController2D attaches a bobbing motion to the boat.
            PELRIVIKObject boat = PELRIVIKObjectFactory.Create2DSprite("Boat", hudResources, "Boat", Vector2.Zero, 0f, Vector2.One);
            TransformController2D tc = new TransformController2D(boat);
            tc.SetBobbingMotion(0.35f, 5);
            layer.AddObject(boat);

            _HookRope = PELRIVIKObjectFactory.Create2DSprite("HookRope", hudResources, "RopeHook", Vector2.Zero, 0f, Vector2.One);
            // Right edge of the rope sprite's bounds, used as the left limit of the hook area.
            float width = _HookRope.BoundingShape.Bounds.Width + _HookRope.BoundingShape.Bounds.X;
            _Hook = PELRIVIKObjectFactory.Create2DLinkedSprite(_HookRope, "Hook", hudResources, "Hook", Vector2.Zero, 0f, Vector2.One, Vector4.One);

            _HookArea = new Rectangle(
                (int)width,
                (int)PELRIVIKObjectHelper.GetCustomAttribute(hudResources, "RopeHook", "PositionY"),
                (int)(PELRIVIKGlobal.Resolution.X - width),
                PELRIVIKGlobal.Resolution.Y);
            _CatchArea = new Rectangle(
                0,
                0,
                PELRIVIKGlobal.Resolution.X,
                (int)(PELRIVIKGlobal.Resolution.Y * 0.1f));

            Physics2DObject hookPhys = new Physics2DObject(_HookRope);
            // Also serves as the divisor for reel volume in HandleInput.
            hookPhys.MaxVelocity = 80000f;
            layer.AddObject(_HookRope);

            // Built with a null layer only to read BubbleSize for the spacing below.
            HookBubble sampBubble = new HookBubble(this, gameResource, FloatingBubbleObjects.BubbleFishScore, null, Vector2.Zero);

            _Bubbles = new HookBubble[TotalBubbles];
            // Slots are a ninth of the screen width apart, and each bubble is jittered by up to
            // one bubble width either side and sits one bubble height above the bottom.
            float bubbleStart = PELRIVIKGlobal.Resolution.X / (TotalBubbles + 1);
            for (int i = 0; i < TotalBubbles; i++)
            {
                float x = bubbleStart * (i + 1) + RandomHelper.NextFloat(-sampBubble.BubbleSize.X, sampBubble.BubbleSize.X);
                float y = PELRIVIKGlobal.Resolution.Y - sampBubble.BubbleSize.Y;
                _Bubbles[i] = new HookBubble(this, gameResource, FloatingBubbleObjects.BubbleFishScore, layer, new Vector2(x, y));
                _BubblesAvailable++;
                _HUD.GameScene.Physics.AddCollider(_Bubbles[i].PELRIVIKBubble);
            }

            _BubblesLeft = LevelData.Instance.NumberBubblesRequired;
            _TimeLeft = LevelData.Instance.BubbleCollectionTime;
        }

        /// <summary>
        /// The axes are crossed: up and down write delta.X, which drives vertical force, and left
        /// and right write delta.Y, which drives horizontal force. Key or mouse input overwrites
        /// the accelerometer value with ±1, and a later check wins, so Down beats Up and Right
        /// beats Left. Mouse movement counts only when its length exceeds 2.
        /// </summary>
        public void HandleInput(InputState input)
        {
            bool inputReceived = false;
            Vector3 delta = Vector3.Zero;

            if (input.AccelReading != null)
            {
                int orFactor = 1;
                if (_HUD.GameScene.Manager.Game.Window.CurrentOrientation == DisplayOrientation.LandscapeLeft)
                {
                    // Flips the accelerometer reading so tilt direction stays consistent in the
                    // other landscape orientation.
                    orFactor = -1;
                }
                delta = input.AccelReading.Value * orFactor;
                inputReceived = true;
            }

            float mouseMoveMagnitude = input.MouseMoveDelta.Length();
            if (input.UpKeyDown || (input.MouseMoveDelta.Y < 0f && mouseMoveMagnitude > 2f))
            {
                delta.X = -1f;
                inputReceived = true;
            }
            if (input.DownKeyDown || (input.MouseMoveDelta.Y > 0f && mouseMoveMagnitude > 2f))
            {
                delta.X = 1f;
                inputReceived = true;
            }
            if (input.LeftKeyDown || (input.MouseMoveDelta.X < 0f && mouseMoveMagnitude > 2f))
            {
                delta.Y = -1f;
                inputReceived = true;
            }
            if (input.RightKeyDown || (input.MouseMoveDelta.X > 0f && mouseMoveMagnitude > 2f))
            {
                delta.Y = 1f;
                inputReceived = true;
            }

            if (inputReceived)
            {
                Vector2 force = Vector2.Zero;
                Vector2 curVelocity = _HookRope.PhysicsObject2D.Velocity;

                if (Math.Abs(delta.Y) >= InputThreshold)
                {
                    int moveX = Math.Sign(curVelocity.X);
                    // A delta of 0.2 gives 0.5 × 27 = 13.5. If that opposes the current horizontal
                    // velocity, it is tripled to 40.5 so the rope reverses quickly.
                    force.X = MathHelper.Clamp(delta.Y / 0.4f, -1f, 1f) * XMove;
                    if (moveX != 0 && moveX != Math.Sign(force.X))
                    {
                        force.X *= 3f;
                    }
                }
                if (Math.Abs(delta.X) >= InputThreshold)
                {
                    float unitVal = SaveData.Instance.PhoneStableUnit;
                    float valGap = SaveData.Instance.PhoneMaxGap;
                    // The resting reading is subtracted and the result is scaled by the saved
                    // maximum gap, so the calibrated neutral tilt produces no vertical force.
                    float adjustedDelta = delta.X - unitVal;
                    adjustedDelta = MathHelper.Clamp(adjustedDelta / valGap, -1f, 1f);

                    int moveY = Math.Sign(curVelocity.Y);
                    force.Y = adjustedDelta * YMove;
                    if (moveY != 0 && moveY != Math.Sign(force.Y))
                    {
                        force.Y *= 3f;
                    }
                }

                float speedSquared = curVelocity.LengthSquared();
                // Reel volume rises with speed squared over MaxVelocity and is capped at 0.5.
                float reelVolume = Math.Min(0.5f, speedSquared / _HookRope.PhysicsObject2D.MaxVelocity);

                Vector2 absPos = _HookRope.Transform2D.Position;
                // Pitch runs from 0 at the top of the hook area to −1 deeper down, clamped to that
                // range.
                float reelPitch = -MathHelper.Clamp((absPos.Y - _HookArea.Top) / (_HookArea.Height - _HookArea.Top), 0f, 1f);
                _HookRope.PhysicsObject2D.Velocity = curVelocity;
                _HookRope.PhysicsObject2D.ApplyImpulse(force, true);
                // The reel sound plays only strictly inside the vertical range and stops when the
                // rope sits at either limit.
                if (absPos.Y > _HookArea.Top && absPos.Y < _HookArea.Height)
                {
                    _HUD.GameScene.PlaySound("FishReel", reelVolume, reelPitch);
                }
                else
                {
                    ((FishHookGameScene)_HUD.GameScene).StopSound("FishReel");
                }
            }
        }

        #endregion ISceneObjectComponent

        #region Gameplay Logic

        public void AttachedBubbleHit()
        {
            AttachedBubbleHit(false);
        }

        /// <summary>
        /// Does nothing with an empty hook. An instant hit sets HitCount to 1 so this hit empties
        /// it. The light flashes only if hits remain afterward. Reaching zero clears PerfectRound,
        /// detaches the bubble and plays the pop.
        /// </summary>
        public void AttachedBubbleHit(bool instant)
        {
            if (_AttachedBubble != null)
            {
                if (instant)
                {
                    _AttachedBubble.HitCount = 1;
                }
                if (_AttachedBubble.HitCount > 1)
                {
                    _AttachedBubble.PELRIVIKLight.EnabledTimer = 0.5f;
                }
                _AttachedBubble.HitCount--;
                ((FishHookGameScene)_HUD.GameScene).Display.ShowShieldsLeft(_AttachedBubble.HitCount);
                _AttachedBubble.PELRIVIKBubble.InactiveTimer = 0.5f;
                _HUD.GameScene.PlaySound("HookBubbleHit");
                if (_AttachedBubble.HitCount <= 0)
                {
                    PerfectRound = false;
                    DetachBubble();
                    _HUD.GameScene.PlaySound("BubblePop", 1f, 0f);
                }
            }
        }

        public void BubbleDestroyed()
        {
            // With 8 bubbles available and 6 needed, the third destroyed bubble (5 < 6) and every
            // one after it each cost a life.
            _BubblesAvailable--;
            if (_BubblesAvailable < _BubblesLeft)
            {
                ((FishHookGameScene)_HUD.GameScene).DecreaseLives();
            }
        }

        #endregion Gameplay Logic

        public void Update(float dt)
        {
            //Perform boundary checks.
            Vector2 pos = _HookRope.Transform2D.Position;
            // Clamping an axis also zeroes velocity on that axis, so the rope stops at the edge
            // rather than pressing into it.
            if (pos.X < _HookArea.Left || pos.X > _HookArea.Width)
            {
                pos.X = MathHelper.Clamp(pos.X, _HookArea.Left, _HookArea.Width);
                _HookRope.PhysicsObject2D.Velocity = new Vector2(0f, _HookRope.PhysicsObject2D.Velocity.Y);
            }
            if (pos.Y < _HookArea.Top || pos.Y > _HookArea.Height)
            {
                pos.Y = MathHelper.Clamp(pos.Y, _HookArea.Top, _HookArea.Height);
                _HookRope.PhysicsObject2D.Velocity = new Vector2(_HookRope.PhysicsObject2D.Velocity.X, 0f);
            }
            _HookRope.Transform2D.Position = pos;

            for (int i = 0; i < _Bubbles.Length; i++)
            {
                _Bubbles[i].Update(dt);
                // Attaching is considered only while the hook is empty, and once a bubble attaches
                // the rest of the array is skipped.
                if (_Bubbles[i].Active && !_Bubbles[i].Falling && _AttachedBubble == null)
                {
                    Vector2 diff = _Hook.Transform2D.Position - _Bubbles[i].PELRIVIKBubble.Transform2D.Position;
                    float distSq = diff.LengthSquared();
                    // A squared distance of 400 means the hook is within 20 units of the bubble's
                    // centre.
                    if (distSq <= 400f)//Bubble size of 20
                    {
                        _HUD.GameScene.PlaySound("BubbleJoin", 1f, 0.4f);
                        _Hook.AddLinkedObject(_Bubbles[i].PELRIVIKBubble);
                        _AttachedBubble = _Bubbles[i];
                        ((FishHookGameScene)_HUD.GameScene).Display.ShowShieldsLeft(_AttachedBubble.HitCount);
                    }
                }
            }

            if (_AttachedBubble != null)
            {
                if (PELRIVIKMathHelper.RectanglesOverlap(_AttachedBubble.PELRIVIKBubble.BoundingShape.PositionBounds, _CatchArea))
                {
                    //Move the bubble towards the display position that's storing bubbles.
                    _HUD.GameScene.PlaySound("BubbleFishSaved");

                    Vector2 curPos = _AttachedBubble.PELRIVIKBubble.Transform2D.Position;
                    Vector2 destPos = ((FishHookGameScene)_HUD.GameScene).Display.DisplayBubblePos;
                    Vector2 dist = destPos - curPos;
                    float distLen = dist.Length();
                    // Speed is distance over screen width, capped at 1, and it also sets the
                    // finalise delay; for example, 400 pixels on an 800-wide screen gives 0.5.
                    float speed = Math.Min(1, distLen / PELRIVIKGlobal.Resolution.X);

                    _AttachedBubble.PELRIVIKBubble.TransformController2D.SetPositionTransform(curPos, destPos, speed, true);
                    ((FishHookGameScene)_HUD.GameScene).AddScore(BubbleScore, _AttachedBubble.PELRIVIKBubble.Transform2D.Position);
                    // The shield bonus is added before DetachBubble, which sets the shields
                    // display to 0.
                    AddShieldsLeftScore();
                    DetachBubble();

                    _BubbleCaughtTimer = speed;
                }
            }
            if (_BubbleCaughtTimer > 0f)
            {
                _BubbleCaughtTimer -= dt;
                // Finalising awards the time bonus and restarts the countdown and meter. Both
                // counters drop because the caught bubble is neither available nor still required.
                if (_BubbleCaughtTimer <= 0f)
                {
                    AddTimeLeftScore();
                    _HUD.GameScene.SetPollutionLevel(0f);
                    _TimeLeft = LevelData.Instance.BubbleCollectionTime;
                    _BubblesAvailable--;
                    _BubblesLeft--;
                    ((FishHookGameScene)_HUD.GameScene).Display.ShowBubblesLeft(_BubblesLeft);
                }
            }
            // The level ends only after queued score popups have finished.
            if (_BubblesLeft == 0 && ((FishHookGameScene)_HUD.GameScene).ScoreDisplay.NoScoresLeftToAdd())
            {
                _HUD.GameScene.LoadNextLevel = true;
            }

            if (_BubblesLeft > 0)
            {
                _TimeLeft -= dt;
                // The meter shows the fraction of time used; for example, 12 seconds left of 30
                // gives 0.6.
                float timeSpent = 1f - Math.Max(0f, _TimeLeft / LevelData.Instance.BubbleCollectionTime);
                _HUD.GameScene.SetPollutionLevel(timeSpent);

                // A full meter costs a life and restarts the countdown for the same bubble.
                if (((FishHookGameScene)_HUD.GameScene).Meter.UnitPollution == 1f)
                {
                    ((FishHookGameScene)_HUD.GameScene).DecreaseLives();
                    _HUD.GameScene.SetPollutionLevel(0f);
                    _TimeLeft = LevelData.Instance.BubbleCollectionTime;
                }
            }
        }
    }
}
