/*
 * Drives a fish to a random point between 40% and 70% of the screen height, then keeps nudging
 * that point sideways for a short random time before returning the fish to plain Idle.
 * StateEntered must run first to pick the point and the timer. Update then sends the point to the
 * fish each frame through SetTarget and reads the fish's TargetReached flag to know when to step
 * the point on.
 */
using Microsoft.Xna.Framework;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class FBIdleCurious : IFishBehaviour
    {
        #region Variables

        private Fish _Fish;

        private Vector2 _CuriousTarget;

        private float _CuriousTime;
        private bool _TargetReached;

        #endregion

        #region Constructors

        public FBIdleCurious(Fish fish)
        {
            _Fish = fish;
        }

        #endregion

        #region IFishBehaviour Members

        public void StateEntered(IFishBehaviour previousBehaviour)
        {
            float xBuffer = PELRIVIKGlobal.Resolution.X * 0.1f;
            float yBuffer = PELRIVIKGlobal.Resolution.Y * 0.3f;

            // X keeps a 10% margin on each side; Y lies between Resolution.Y - 0.6Y and
            // Resolution.Y - 0.3Y. At 1280x720 that gives x in [128, 1152] and y in [288, 504].
            _CuriousTarget = new Vector2(RandomHelper.NextFloat(xBuffer, PELRIVIKGlobal.Resolution.X - xBuffer),
                RandomHelper.NextFloat(PELRIVIKGlobal.Resolution.Y - (yBuffer * 2.0f), PELRIVIKGlobal.Resolution.Y - yBuffer));
            // The countdown only starts after the first arrival, so this is time spent lingering,
            // not the total time in the state.
            _CuriousTime = RandomHelper.NextFloat(1.5f, 3.0f);
            _TargetReached = false;
        }

        public void StateExited()
        {

        }

        public void FishRedirect(PELRIVIKBorder border) { }

        public void Update(float dt)
        {
            if (_Fish.TargetReached)
            {
                _TargetReached = true;
                //Choose new target
                if (_CuriousTarget.X - _Fish.PELRIVIKFish.Transform2D.Position.X < 0)
                {
                    // The target sits left of the fish, so it is pushed a further 50–100 units
                    // left; the else branch pushes it right. The fish keeps drifting the way it
                    // was going.
                    _CuriousTarget += new Vector2(-RandomHelper.NextFloat(50.0f, 100.0f), 0.0f);
                }
                else
                {
                    _CuriousTarget += new Vector2(RandomHelper.NextFloat(50.0f, 100.0f), 0.0f);
                }

                // Wraps the stepped target across the width: at 1280 wide, x = 1330 becomes 50 and
                // x = -40 becomes 1240.
                if (_CuriousTarget.X > PELRIVIKGlobal.Resolution.X)
                {
                    _CuriousTarget.X -= PELRIVIKGlobal.Resolution.X;
                }

                if (_CuriousTarget.X < 0.0f)
                {
                    _CuriousTarget.X += PELRIVIKGlobal.Resolution.X;
                }
            }
            _Fish.SetTarget(_CuriousTarget, 1.0f, true, 6400.0f);

            // _TargetReached latches at the first arrival and is cleared only by StateEntered, so
            // the timer keeps running while the fish chases later stepped targets.
            if (_TargetReached)
            {
                _CuriousTime -= dt;
                if (_CuriousTime <= 0.0f)
                {
                    _Fish.ChangeBehaviour(FishBehaviour.Idle);
                }
            }
        }

        #endregion
    }
}
