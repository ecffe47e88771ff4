/*
 * Drives a fish toward a point near the screen centre and, once it arrives or is flagged for an
 * immediate blast, stops and shakes it, then pollutes the scene around it. StateEntered resets all
 * progress, so each entry starts a fresh approach. Update works in two phases: it steers until
 * centred, then on a later call plays the sound, raises pollution and drains health once, and from
 * then on keeps emitting pollution at a fixed interval.
 */
using Microsoft.Xna.Framework;
using VallaTo.Common;
using VallaTo.ObjectModel;

namespace JalvoTra.Core
{
    public class FBBoom : IFishBehaviour
    {
        public FBBoom(Fish fish)
        {
            _Fish = fish;
        }

        public void StateEntered(IFishBehaviour previousBehaviour)
        {
            _Centred = false;

            // The whole centre vector is scaled, so the point slides along the line from the
            // origin: at 1280x720 the centre is (640,360), and a factor of 1.1 gives (704,396).
            _CentrePos = new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2)
                * RandomHelper.NextFloat(0.9f, 1.1f);

            _PollutionTime = 0;
            _PolluteStarted = false;
        }

        public void StateExited()
        {
        }

        public void FishRedirect(PELRIVIKBorder border)
        {
        }

        public void Update(float dt)
        {
            if (!_Centred)
            {
                if (_Fish.TargetReached || _Fish.ImmediateBoom)
                {
                    _Centred = true;

                    _Fish.Stopped = true;
                    _Fish.PELRIVIKFish.TransformController2D.StartShaking(7f, 4);
                }

                // On the call that sets _Centred, this check fails and the else branch is skipped,
                // so the blast starts on the next Update.
                if (!_Centred)
                {
                    // The target is reissued on every Update until the fish reaches it.
                    _Fish.SetTarget(_CentrePos, 1, true, 4900);
                    return;
                }
            }
            else
            {
                // The sound, the pollution change and the zero health target happen once per state
                // entry, guarded by _PolluteStarted.
                if (!_PolluteStarted)
                {
                    _Fish.GameScene.PlaySound("BoomerExplode");

                    _Fish.GameScene.ChangePollutionLevel(0.2f, 1f);

                    _Fish.SetHealthTarget(0, 1);

                    _PolluteStarted = true;
                }
                
                _PollutionTime+=dt;

                if (_PollutionTime > 0.05f)
                {
                    _Fish.GameScene.ActivatePollution(_Fish.PELRIVIKFish.Transform2D.Position,
                        _Fish.PELRIVIKFish.Transform2D.Scale,
                        new Vector2(RandomHelper.NextFloat(-170, 170),
                        RandomHelper.NextFloat(-120, 120)));

                    // The timer is reset to zero rather than reduced, so leftover time is dropped
                    // and bursts come slightly less often than twenty per second, at most one per
                    // Update.
                    _PollutionTime = 0;
                }
            }
        }

        Fish _Fish;
        bool _Centred = false;
        Vector2 _CentrePos;
        bool _PolluteStarted = false;
        float _PollutionTime = 0;
        Vector2 _Target = Vector2.Zero;
    }
}
