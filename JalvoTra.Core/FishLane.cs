/*
 * Builds one horizontal lane of fish that swim across the screen and wrap around. The constructor
 * measures a fish from the controller and splits the screen width into fish-sized slots in
 * SetupSegments. It then takes a fish for each filled slot, places it, and applies on-off or
 * bobbing behavior according to the slot's type. Each fish is enabled and given one sideways
 * impulse, and the indexes are passed to the controller's layer. Update must run each frame to
 * move fish that leave the leading edge back to the opposite edge.
 */
using VallaTo.Common;
using VallaTo.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;
namespace JalvoTra.Core
{
    public class FishLane
    {
        // Member Variables
        private FishHookFishController _FishController;
        /// <summary>
        /// Controller indexes of this lane's fish, filled in slot order by the constructor and
        /// walked by Update.
        /// </summary>
        private int[] _FishIndexes;
        private Vector2 _FishSize;
        /// <summary>
        /// One entry per screen slot: -1 empty, 0 regular, 1 on-off, 2 bobbing.
        /// </summary>
        private int[] _Segments;
        /// <summary>
        /// Twice the fish width, so neighbouring fish are one fish width apart.
        /// </summary>
        private float _SegmentWidth;
        private int _FishCount;
        private int _Direction; // -1 if swim left, 1 if swim right
        private int _LaneType; // 0 is regular, 1 is onOff, 2 is bobbing;

        public FishLane(FishHookFishController fishController, float y, int direction, float speed, int fishCount, int laneType)
        {
            _FishController = fishController;
            _Direction = direction;
            _FishCount = fishCount;
            _LaneType = laneType;
            _FishIndexes = new int[fishCount];
            _FishIndexes[0] = _FishController.GetNextFishIndex(false);
            PELRIVIKObject fishOne = _FishController.Fishes[_FishIndexes[0]].PELRIVIKFish;
            // The bounding offset is added, so a box at X 4 with width 60 gives a size of 64
            // measured from the object's origin.
            _FishSize = new Vector2((fishOne.BoundingShape.Bounds.Width + fishOne.BoundingShape.Bounds.X), (fishOne.BoundingShape.Bounds.Height + fishOne.BoundingShape.Bounds.Y));
            SetupSegments();
            float x = PELRIVIKGlobal.Resolution.X - _FishSize.X;
            if (_Direction < 0)
                x = _FishSize.X;
            int k = 0;
            for (int i = 0; i < _Segments.Length; i++)
            {
                if (_Segments[i] != -1)
                {
                    _FishIndexes[k] = _FishController.GetNextFishIndex(false);
                    Fish currentFish = _FishController.Fishes[_FishIndexes[k]];
                    // Slots run from the start edge against the swim direction: with direction 1
                    // and segment width 128, slot 2 sits 256 left of the right-edge start.
                    float xPos = x + (i * _SegmentWidth * -_Direction);
                    currentFish.PELRIVIKFish.Transform2D.Position = new Vector2(xPos, y);
                    if (_Segments[i] == 1)
                        currentFish.PELRIVIKFish.OnOffTime = RandomHelper.NextFloat(1f,3f);
                    if (_Segments[i] == 2)
                    {
                        float offset = RandomHelper.NextFloat(0.5f, 2f);
                        currentFish.PELRIVIKFish.TransformController2D.SetBobbingMotion(offset,15);
                    }
                    currentFish.PELRIVIKFish.Enable();
                    // Speed is scaled by 128 and signed by direction; this impulse is the only
                    // motion the lane sets.
                    currentFish.PELRIVIKFish.PhysicsObject2D.ApplyImpulse(new Vector2(speed * 128 * _Direction, 0));
                    k++;
                }
            }
            // Registers the whole index array with the controller's layer once every slot is
            // placed.
            _FishController.AddFishToLayer(_FishIndexes);
        }

        private void SetupSegments() {
            // Integer division: a lane of 7 fish lets 2 fish take the special-type branch.
            int maxActiveFish = _FishCount/3;
            int currentActiveFish = 0;
            // Stays 0, so the cap below compares only currentActiveFish with maxActiveFish.
            int currentFish = 0;
            // Local copies of the level budgets; decrements affect only this lane's setup.
            int currentOnOffFish = LevelData.Instance.MaxOnOffFish;
            int currentUpDownFish = LevelData.Instance.MaxUpDownFish;
            // Evaluated once, so it stays true after the budgets run out and the type checks below
            // then fall back to 0.
            bool fishToSet = (currentOnOffFish > 0 || currentUpDownFish > 0);

            _SegmentWidth = _FishSize.X * 2;



            // A width of 1280 with 64-wide fish gives 128-wide segments and 10 slots; any
            // remainder is dropped.
            int segmentCount = (int)(PELRIVIKGlobal.Resolution.X / _SegmentWidth);
            _Segments = new int[segmentCount];
            for (int i = 0; i < _Segments.Length; i++)
            {
                _Segments[i] = -1;
            }
            for (int k = 0; k < _FishCount; k++)
            {
                int availableSegments = 0;

                for (int i = 0; i < _Segments.Length; i++)
                {
                    if (_Segments[i] == -1)
                        availableSegments++;
                } 
                
                // The random value picks among free slots only, and the loop walks to that free
                // slot, so no slot is filled twice.
                int seg = RandomHelper.NextInt(0, availableSegments);
                int currentSeg = 0;
                for (int i = 0; i < _Segments.Length; i++)
                {
                    if (_Segments[i] == -1)
                    {
                        if (currentSeg == seg)
                        {
                             if (fishToSet && currentActiveFish + currentFish < maxActiveFish)
                            {
                                int segmentType = 0;
                                if (_LaneType == 1)
                                {
                                    if (currentOnOffFish > 0)
                                        segmentType = 1;
                                }
                                if (_LaneType == 2)
                                {
                                    if (currentUpDownFish > 0)
                                        segmentType = 2;
                                }

                                 //0 is regular, 1 is OnOff, 2 is Upanddown
                                if (segmentType == 1)
                                {
                                    currentOnOffFish--;
                                }
                                else if (segmentType == 2)
                                {
                                    currentUpDownFish--;
                                }
                                _Segments[i] = segmentType;
                                // Counted even when the type falls back to regular, so lanes of
                                // type 0 also use up the cap.
                                currentActiveFish++;
                            }
                             else
                             {
                                  _Segments[i] = 0;
                             }

                            // Stops after one slot so each pass of k fills exactly one.
                            break;
                        }
                        else
                        {
                            currentSeg++;
                        }
                    }                    
                }
            }
        }
       
        #region Public
        public void Update(float dt)
        {
            for (int i = 0; i < _FishIndexes.Length; i++)
            {
                Fish f = _FishController.Fishes[_FishIndexes[i]];
                Vector2 fishPos = f.PELRIVIKFish.Transform2D.NonOffsetPosition;
                // Only the edge the lane moves toward is checked; a fish past it by its base width
                // reappears just beyond the opposite edge.
                if (fishPos.X < -f.BaseSize.X && _Direction < 0)
                {
                    fishPos.X = PELRIVIKGlobal.Resolution.X + f.BaseSize.X;
                }
                if (fishPos.X > PELRIVIKGlobal.Resolution.X + f.BaseSize.X && _Direction > 0)
                {
                    fishPos.X = -f.BaseSize.X;
                }

                // Written every frame, even without a wrap, from the non-offset position.
                f.PELRIVIKFish.Transform2D.Position = fishPos; 
            }
        }
        #endregion
    }
}
