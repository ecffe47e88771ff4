using Microsoft.Xna.Framework;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
    /// <summary>
    /// Component designed to detect taps anywhere on the display and spawn bubbles at that location.
    /// </summary>
    public class TapBubbleLauncher : ISceneObjectComponent
    {
        private HUDInterface _HUD;
        private int _MaxBubbles;
        private int _TotalBubblesUsed;

        /// <summary>
        /// Initialise a new instance of the TapBubbleLauncher class.
        /// </summary>
        /// <param name="hud">HUD representation.</param>
        /// <param name="maxBubbles">Amount of bubbles that may be simultaneously on screen.</param>
        public TapBubbleLauncher(HUDInterface hud, int maxBubbles)
        {
            _HUD = hud;
            _MaxBubbles = maxBubbles;
            _TotalBubblesUsed = 0;
        }

        public int TotalBubblesUsed
        {
            get { return _TotalBubblesUsed; }
        }

        public void AnimationFinished(AnimationEventArgs args)
        {
            
        }

        public void Assemble(ResourceManager gameResource, SceneLayer layer)
        {
            
        }

        /// <summary>
        /// Every tap spawns a bubble at the tap point while the HUD pool has a free slot. When the
        /// pool is full, which shows as a -1 index, the tap does nothing.
        /// </summary>
        public void HandleInput(InputState input)
        {
            if (input.TapSample != null)
            {
                Vector2 tappedPosition = input.TapSample.Value.Position;

                // Create unattached bubble.
                int bubbleIndex = _HUD.Bubbles.GetAvailableBubbleIndex();

                if (bubbleIndex > -1)
                {
                    Bubble bub = _HUD.Bubbles.Bubbles[bubbleIndex];

                    // Resetting before positioning clears any state left from the bubble's last
                    // use.
                    bub.Reset();
                    
                    bub.PELRIVIKBubble.Transform2D.Position = tappedPosition;
                    bub.Activate(Vector2.Zero);
                    bub.Expand(new Vector2(0.3f, 0.3f));
                    // The bubble is activated, expanded and then exploded straight away, so a tap
                    // shows a burst rather than a bubble that stays.
                    _HUD.Bubbles.ExplodeBubble(bub, false);

                    // Only counts taps that actually produced a bubble.
                    _TotalBubblesUsed++;
                }
            }
        }

        public void Update(float dt)
        {
            
        }
    }
}
