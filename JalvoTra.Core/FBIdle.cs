/*
 * Drives a fish's default wandering. It fires a randomly angled impulse, repeats that impulse
 * while the fish is too slow, and after 2 to 7 seconds picks a new heading or, sometimes, becomes
 * curious. Every Update it also runs, in order, a threat-bubble check, a stable-bubble chase
 * check, a combine check and a boom countdown, each gated by flags in Fish.ImplementedStates. Any
 * of these checks can call Fish.ChangeBehaviour, and more than one may do so in the same frame.
 * The bubble and fish chosen for a switch are stored and exposed as properties before the switch,
 * so the next behaviour can read them on entry; FBCombine reads CombineFish this way.
 */
#region Using Statements
using System;
using VallaTo.Common;
using Microsoft.Xna.Framework;

#endregion

namespace JalvoTra.Core
{
    /// <summary>
    /// Idle Behaviour
    /// </summary>
    public class FBIdle : IFishBehaviour
    {
        #region Variables

        private Fish _Fish = null;
        /// <summary>
        /// Seconds left before the next wander decision. It starts at 0, so the first Update picks
        /// a heading at once.
        /// </summary>
        private float _TargetTimer;
        /// <summary>
        /// Stays false until the first impulse. The first timer expiry therefore always wanders,
        /// and only later expiries can roll for Curious.
        /// </summary>
        private bool _HasActioned = false;
        /// <summary>
        /// The last wander impulse, kept so Update can re-apply it while the fish is slow.
        /// </summary>
        private Vector2 _Impulse = Vector2.Zero;
        private Bubble _ChaseBubble = null;
        private Bubble _ThreatBubble = null;
        private Fish _CombineFish = null;
        /// <summary>
        /// Accumulates time outside the warning phase. It is reset when the state is entered.
        /// </summary>
        private float _BoomTimer = 0f;
        /// <summary>
        /// Counts down the warning phase. While it is above 0, the accumulation phase is paused.
        /// </summary>
        private float _BoomWarningTimer = 0f;

        #endregion

        #region Constructor

        public FBIdle(Fish fish)
        {
            _Fish = fish;
        }

        #endregion

        #region Properties

        public Bubble ChaseBubble
        {
            get { return _ChaseBubble; }
        }

        public Bubble ThreatBubble
        {
            get { return _ThreatBubble; }
        }

        public Fish CombineFish
        {
            get { return _CombineFish; }
        }

        #endregion

        #region Methods

        private void SetIdleDirectionImpulse()
        {
            SetIdleDirectionImpulse(false, 0f);
        }

        /// <summary>
        /// The new angle is the current rotation plus or minus a multiple of 5 degrees. For
        /// example, a roll of 3 gives a turn of 15 degrees, so a fish at 30 degrees heads to 45 or
        /// 15.
        /// </summary>
        private void SetIdleDirectionImpulse(bool overDir, float dir)
        {
            float varianceRoll = RandomHelper.NextInt(9) + 1;
            float varianceAngle = varianceRoll * 5;
            float angle = _Fish.PELRIVIKFish.Transform2D.RotationDegrees;

            if (RandomHelper.NextInt(0, 100) > 50)
            {
                angle = angle + varianceAngle;
            }
            else
            {
                angle = angle - varianceAngle;
            }
            // Only an exactly vertical result is nudged, by a random amount between -10 and 10
            // degrees. Any other angle passes through unchanged.
            if (angle == 90 || angle == -90)
            {
                angle = angle + RandomHelper.NextFloat(-10, 10);
            }
            angle = MathHelper.ToRadians(angle);

            // With overDir set, the caller's angle replaces the randomised one. The random draws
            // above are still consumed.
            if (overDir)
            {
                angle = MathHelper.ToRadians(dir);
            }
            Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

            // The impulse strength is drawn between the definition's VelocityImpulse scaled by the
            // fish's min and max multipliers.
            _Impulse = direction * RandomHelper.NextFloat(_Fish.Definition.VelocityImpulse * _Fish.MinVelocityImpulseMultiplier, _Fish.Definition.VelocityImpulse * _Fish.MaxVelocityImpulseMultiplier);

            float maxTimer = 7f;
            float minTimer = 2f;

            // Sets when Update will next make a wander decision.
            _TargetTimer = RandomHelper.NextFloat(minTimer, maxTimer);

            _HasActioned = true;

            if (!overDir)
            {
                _Fish.PELRIVIKFish.PhysicsObject2D.ApplyImpulse(_Impulse);
            }
            else
            {
                // A redirect off a wall pushes with half of the new impulse, although the full
                // impulse is stored for later re-application.
                _Fish.PELRIVIKFish.PhysicsObject2D.ApplyImpulse(_Impulse / 2);
            }
        }

        /// <summary>
        /// Scans every bubble for the nearest unstable one, comparing squared distances so no
        /// square root is needed. The best distance starts at the ThreatBubbleDistance threshold
        /// (22500, which is 150 squared), so only bubbles closer than 150 units qualify. It returns
        /// null when none are that close.
        /// </summary>
        private Bubble GetThreatBubble()
        {
            float minDistance = Global.ThreatBubbleDistance;
            int nearestBubbleIndex = -1;
            for (int i = 0; i < _Fish.GameScene.Bubbles.Length; i++)
            {
                Vector2 positionDifference = _Fish.GameScene.Bubbles[i].PELRIVIKBubble.Transform2D.Position - _Fish.PELRIVIKFish.Transform2D.Position;
                float distSquared = positionDifference.LengthSquared();
                if (_Fish.GameScene.Bubbles[i].Unstable && distSquared < minDistance)
                {
                    minDistance = distSquared;
                    nearestBubbleIndex = i;
                }
            }
            if (nearestBubbleIndex >= 0)
            {
                return _Fish.GameScene.Bubbles[nearestBubbleIndex];
            }
            return null;
        }

        #endregion

        #region IFishBehaviour Members

        public void StateEntered(IFishBehaviour previousBehaviour)
        {
            // A cleaner fish at exactly full health is sent past the left edge, to x equal to
            // minus its own width, at a height within the middle 40% of the screen. With a height
            // of 480, that is between 144 and 336. The 10-second timer holds off the next wander
            // decision.
            if ((_Fish.ImplementedStates & FishBehaviour.CleanPollution) == FishBehaviour.CleanPollution
                && _Fish.UnitHealth == 1)
            {
                Vector2 target = new Vector2(-_Fish.PELRIVIKFish.BoundingShape.Bounds.Width, RandomHelper.NextFloat(PELRIVIKGlobal.Resolution.Y * 0.3f, PELRIVIKGlobal.Resolution.Y - PELRIVIKGlobal.Resolution.Y * 0.3f));
                _Fish.SetTarget(target, 2, false, 625);
                _TargetTimer = 10;
            }
            // Restarts the boom cycle from zero each time this state is entered.
            if ((_Fish.ImplementedStates & FishBehaviour.Boom) == FishBehaviour.Boom)
            {
                _BoomTimer = 0;
                _BoomWarningTimer = 0;
            }
        }

        public void StateExited()
        {
        }

        public void FishRedirect(PELRIVIKBorder border)
        {
            // Only side borders turn the fish; top and bottom borders are ignored. The turn is +90
            // degrees, or -90 once rotation is at or below -90. For example, 0 becomes 90 and -120
            // becomes -210.
            if (border == PELRIVIKBorder.Left || border == PELRIVIKBorder.Right)
            {
                float newOffsetAngle = 90;
                if (_Fish.PELRIVIKFish.Transform2D.RotationDegrees <= -90)
                {
                    newOffsetAngle = -90;
                }
                float newAngle = _Fish.PELRIVIKFish.Transform2D.RotationDegrees + newOffsetAngle;
                SetIdleDirectionImpulse(true, newAngle);
            }
        }

        public void Update(float dt)
        {
            // time up on target, time for a new target
            if (_TargetTimer <= 0)
            {
                // The first expiry always wanders. Later expiries switch to Curious on a roll of
                // 30 or less, if the fish implements it, and otherwise pick a new heading.
                if (!_HasActioned)
                {
                    SetIdleDirectionImpulse();
                }
                else
                {
                    int actionCondition = RandomHelper.NextInt(0, 100);
                    if (actionCondition <= 30 && (_Fish.ImplementedStates & FishBehaviour.Curious) == FishBehaviour.Curious)
                    {
                        _Fish.ChangeBehaviour(FishBehaviour.Curious);
                    }
                    else
                    {
                        SetIdleDirectionImpulse();
                    }
                }
            }

            // While a heading is active, the same impulse is re-applied whenever the squared speed
            // drops to the definition's MinVelocityImpulse or below. This keeps the fish drifting.
            if (_TargetTimer > 0 && _Fish.PELRIVIKFish.PhysicsObject2D.VelocityLengthSquared <= _Fish.Definition.MinVelocityImpulse)
            {
                _Fish.PELRIVIKFish.PhysicsObject2D.ApplyImpulse(_Impulse);
            }

            // Decrementing after the checks means a timer set this frame already loses this
            // frame's dt.
            _TargetTimer -= dt;

            //for high avoiders, check for close by bubbles and change to avoid
            if ((_Fish.ImplementedStates & FishBehaviour.AvoidBubblesWhenHealthLow) == FishBehaviour.AvoidBubblesWhenHealthLow
                && _Fish.UnitHealth <= Global.DangerUnitHealth)
            {
                // Only fish flagged for low-health avoidance look for threats, and only once
                // UnitHealth is 0.7 or lower. The found bubble is exposed through ThreatBubble.
                _ThreatBubble = GetThreatBubble();
                if (_ThreatBubble != null)
                {
                    _Fish.ChangeBehaviour(FishBehaviour.Idle);
                    _Fish.ChangeBehaviour(FishBehaviour.AvoidBubblesWhenHealthLow);
                }
            }

            //perform bubble seeking check
            if (_Fish.Active && (_Fish.ImplementedStates & FishBehaviour.BurstBubbles) == FishBehaviour.BurstBubbles)
            {
                Bubble bubble = _Fish.GetNearestStableBubble(_Fish.PELRIVIKFish.Transform2D.Position, 40000);
                if (bubble != null)
                {
                    // Stored before the switch so the bubble-burst behaviour can read ChaseBubble.
                    _ChaseBubble = bubble;
                    _Fish.ChangeBehaviour(FishBehaviour.BurstBubbles);
                }
            }

            if (_Fish.Active && !_Fish.Stopped && (_Fish.ImplementedStates & FishBehaviour.Combine) == FishBehaviour.Combine)
            {
                // The unhealthiest fish can be this fish itself, which the Equals check excludes.
                // Stopped fish, such as one that has already merged, skip this check.
                _CombineFish = _Fish.GetUnhealthiestFish();
                if (_CombineFish != null && !_CombineFish.Equals(_Fish))
                {
                    _Fish.ChangeBehaviour(FishBehaviour.Combine);
                }
            }
            // The boom cycle runs in two equal phases. BoomerWarningTime accumulates first, then a
            // warning plays and a countdown of the same length starts, and its expiry requests
            // Boom. With a 3-second setting, the warning starts 3 seconds after entry and Boom
            // follows 3 seconds later.
            if (_Fish.Active && (_Fish.ImplementedStates & FishBehaviour.Boom) == FishBehaviour.Boom)
            {
                if (_BoomWarningTimer <= 0)
                {
                    _BoomTimer += dt;

                    if (_BoomTimer >= GameData.Instance.BoomerWarningTime)
                    {
                        // Subtracting rather than zeroing keeps the overshoot of the frame that
                        // crossed the limit.
                        _BoomTimer -= GameData.Instance.BoomerWarningTime;

                        _Fish.GameScene.PlaySound("BoomerWarning");
                        _Fish.PELRIVIKFish.Sprite2D.AnimationComponent.SetAnimation("Warning");
                        _BoomWarningTimer = GameData.Instance.BoomerWarningTime;
                    }
                }
                else
                {
                    _BoomWarningTimer -= dt;

                    if (_BoomWarningTimer <= 0)
                    {
                        _Fish.ChangeBehaviour(FishBehaviour.Boom);
                    }
                }
            }
        }

        #endregion
    }
}
