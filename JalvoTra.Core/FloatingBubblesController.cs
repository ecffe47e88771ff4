/*
 * Spawns and tracks a fixed pool of FloatingBubble objects that the player can tap. Assemble
 * builds the pool. Update waits out a start delay, then re-enables one free bubble after each
 * random interval, and updates every bubble each call. CheckBubbleHit pops the first live bubble
 * under a tap and tallies it as waste or bonus. Assemble must run before Update or CheckBubbleHit,
 * since both walk the pool array.
 */
using Microsoft.Xna.Framework;
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;
using VallaTo.ObjectModel;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class FloatingBubblesController
    {
        public IGameScene GameScene { get { return this._GameScene; } }

        #region Private Data

        IGameScene _GameScene;
        int _MaxBubbles;
        /// <summary>
        /// _StartTime is the delay before the first release; each later gap is drawn between
        /// _TimeBetweenMin and _TimeBetweenMax.
        /// </summary>
        float _StartTime, _TimeBetweenMin, _TimeBetweenMax;
        FloatingBubble[] _Bubbles;
        /// <summary>
        /// _Timer counts up to _StartTime, and _TimeBetween counts since the last release against
        /// _TimeBetweenTarget. That target starts at 0, so the first release happens on the first
        /// update after the delay.
        /// </summary>
        float _Timer, _TimeBetween, _TimeBetweenTarget;
        int _TotalBonusesCollected, _TotalWasteHit;

        #endregion

        public FloatingBubblesController(IGameScene gameScene, int maxBubbles, float startTime, float timeBetweenMin, float timeBetweenMax)
        {
            _GameScene = gameScene;
            _MaxBubbles = maxBubbles;
            _StartTime = startTime;
            _TimeBetweenMin = timeBetweenMin;
            _TimeBetweenMax = timeBetweenMax;
        }

        /// <summary>
        /// A full pool (index -1) skips this release; Update still restarts the interval.
        /// </summary>
        private void ReleaseNextBubble()
        {
            int index = GetAvailableBubbleIndex();
            if (index > -1)
            {
                _Bubbles[index].Reset();
            }
        }

        /// <summary>
        /// Returns the first bubble that is not Enabled, scanning from index 0, so lower slots are
        /// reused first.
        /// </summary>
        int GetAvailableBubbleIndex()
        {
            for (int i = 0; i < _Bubbles.Length; ++i)
            {
                if (!_Bubbles[i].Enabled)
                {
                    return i;
                }
            }

            return -1;
        }

        public int TotalBonusesCollected { get { return _TotalBonusesCollected; } }
        public int TotalWasteHit { get { return _TotalWasteHit; } }

        #region Ass-Ower-Tea

        public void Assemble(ResourceManager resource, SceneLayer layer)
        {
            string resID = "Bubble";
            TextureResource tex = resource.GetTextureResource(resID);
            _Bubbles = new FloatingBubble[_MaxBubbles];
            for (int i = 0; i < _Bubbles.Length; ++i)
            {
                _Bubbles[i] = new FloatingBubble(this, tex, layer);
            }

            // _Timer and both tallies are cleared here, so a new Assemble restarts the start delay
            // and the counts.
            _Timer = 0f;
            _TotalBonusesCollected = 0;
            _TotalWasteHit = 0;
        }

        #endregion

        public void AnimationFinished(AnimationEventArgs args)
        {
        }

        public bool CheckBubbleHit(Vector2 tapPosition)
        {
            for (int i = 0; i < _Bubbles.Length; ++i)
            {
                // Together the two checks leave only bubbles that are Active and not Falling.
                if (!_Bubbles[i].Active && !_Bubbles[i].PELRIVIKInnerObject.Active)
                {
                    continue;
                }
                if (_Bubbles[i].Falling || !_Bubbles[i].Active)
                {
                    continue;
                }
                // Hit reach is (bounds width + bounds X) × 1.25, squared to compare with squared
                // distance. Example: width 40 and X -20 give 25, so 625.
                float radiusSqrd = (_Bubbles[i].PELRIVIKBubble.BoundingShape.Bounds.Width + _Bubbles[i].PELRIVIKBubble.BoundingShape.Bounds.X) * 1.25f;
                radiusSqrd *= radiusSqrd;
                if ((_Bubbles[i].PELRIVIKBubble.Transform2D.Position - tapPosition).LengthSquared() <= radiusSqrd)
                {
                    if (_Bubbles[i].BubbleObjectType == FloatingBubbleObjects.WasteContainer)
                    {
                        _TotalWasteHit++;
                    }
                    else
                    {
                        _TotalBonusesCollected++;
                    }

                    _Bubbles[i].Explode();
                    _GameScene.PlaySound("BubblePop");

                    // Only the first bubble hit pops; later bubbles are not checked.
                    return true;
                }
            }

            return false;
        }

        public void Update(float dt)
        {
            // Nothing is released before the start delay ends, but the bubbles are still updated
            // below.
            if (_Timer < _StartTime)
            {
                _Timer += dt;
            }
            else
            {
                _TimeBetween += dt;
                if (_TimeBetween >= _TimeBetweenTarget)
                {
                    this.ReleaseNextBubble();
                    _TimeBetween = 0f;
                    _TimeBetweenTarget = RandomHelper.NextFloat(_TimeBetweenMin, _TimeBetweenMax);
                }
            }

            for (int i = 0; i < _Bubbles.Length; ++i)
            {
                _Bubbles[i].Update(dt);
            }
        }
    }
}
