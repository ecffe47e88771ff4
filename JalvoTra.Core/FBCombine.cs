/*
 * Makes a fish swim into another fish and merge into it. On entry it takes its target from the
 * idle behaviour's CombineFish and doubles its own physics max velocity. Each Update then steers
 * toward the target's current position. Once the target is reached, this fish's health is driven
 * to zero, the target's health is renewed, the stored velocity is restored and the fish is
 * switched off.
 */
#region Using Statements
using VallaTo.Common;
using Microsoft.Xna.Framework;

#endregion

namespace JalvoTra.Core
{
    /// <summary>
    /// Combine Behaviour
    /// </summary>
    public class FBCombine : IFishBehaviour
    {
        #region Variables

        private Fish _Fish=null;
        private Fish _TargetFish = null;
        private float _StoredMaxVelocity = 0;

        #endregion

        #region Constructor

        public FBCombine(Fish fish)
        {
            _Fish = fish;
        }

        #endregion

        #region IFishBehaviour Members

        public void StateEntered(IFishBehaviour previousBehaviour)
        { 
            // The cast means this behaviour can only be entered from FBIdle; any other previous
            // behaviour throws InvalidCastException. FBIdle sets CombineFish just before it
            // requests the Combine state.
            _TargetFish=((FBIdle)previousBehaviour).CombineFish;
            // Kept so the merge step can undo the doubling that follows. For example, 100 becomes
            // 200 while chasing and is set back to 100 on arrival.
            _StoredMaxVelocity = _Fish.PELRIVIKFish.PhysicsObject2D.MaxVelocity;
            _Fish.PELRIVIKFish.PhysicsObject2D.MaxVelocity *= 2;
            _Fish.PELRIVIKFish.PhysicsObject2D.Resting = false;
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
                // The target is woken so that its physics respond again after absorbing this fish.
                _TargetFish.PELRIVIKFish.PhysicsObject2D.Sleeping = false;
                _TargetFish.PELRIVIKFish.PhysicsObject2D.Resting = false;
                _Fish.SetHealthTarget(0f, 0.75f);
                _TargetFish.RenewHealth(1f);
                // Restores the speed cap saved on entry before the fish is deactivated.
                _Fish.PELRIVIKFish.PhysicsObject2D.MaxVelocity = _StoredMaxVelocity;
                _Fish.Active = false;
                _Fish.Stopped = true;
                _Fish.PELRIVIKFish.PhysicsObject2D.Sleeping = false;
                _Fish.PELRIVIKFish.PhysicsObject2D.Resting = false;
            }
            else
            {
                // The target is re-read every frame because the other fish may still be moving.
                _Fish.SetTarget(_TargetFish.PELRIVIKFish.Transform2D.Position, 1.7f, false, 4900);
            }
        }

        #endregion
    }
}
