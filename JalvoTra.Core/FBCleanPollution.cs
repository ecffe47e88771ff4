/*
 * Runs a fish behaviour state that swims the fish to a fixed point and then cleans pollution.
 * Entering the state awards an achievement, wakes the fish's physics and sets the target. Update
 * waits for arrival, applies the cleanup once, and returns the fish to Idle when its health is
 * full.
 */
using Microsoft.Xna.Framework;
using VallaTo.Common;
using VallaTo.ObjectModel;

namespace JalvoTra.Core
{
    /// <summary>
    /// Behaviour state in which the fish swims to a fixed point
    /// and cleans up pollution.
    /// </summary>
    public class FBCleanPollution : IFishBehaviour
    {
        private Fish _Fish;
        /// <summary>
        /// Makes sure the pollution drop and health gain happen once per entry; StateEntered resets
        /// it.
        /// </summary>
        private bool _PollutionExtracted;

        public FBCleanPollution(Fish fish)
        {
            _Fish = fish;
        }

        #region IFishBehaviour

        public void StateEntered(IFishBehaviour previousBehaviour)
        {
            SaveData.Instance.AwardAchievement(AchievementNames.GoldfishRescue);
            _Fish.PELRIVIKFish.PhysicsObject2D.Resting = false;
            // The target point works out to (200, 695).
            _Fish.SetTarget(new Vector2(1 * 200, 5 * 139), 3f, false, 40 * 40);
            _PollutionExtracted = false;
        }

        public void StateExited()
        {
        }

        public void FishRedirect(PELRIVIKBorder border)
        {
        }

        public void Update(float dt)
        {
            if (_Fish.TargetReached)
            {
                if (!_PollutionExtracted)
                {
                    _Fish.GameScene.ChangePollutionLevel(-0.3f, 1f);
                    _Fish.AddHealthUnit(0.5f, 0.5f);
                    _PollutionExtracted = true;
                }
                // This is an exact equality check, so the fish stays in this state and repeats the
                // check each frame until health reads exactly 1.
                if (_Fish.UnitHealth == 1f)
                {
                    _Fish.FishControl.GoldFish.PELRIVIKFish.PhysicsObject2D.Resting = true;
                    _Fish.ChangeBehaviour(FishBehaviour.Idle);
                }
            }
        }

        #endregion IFishBehaviour
    }
}
