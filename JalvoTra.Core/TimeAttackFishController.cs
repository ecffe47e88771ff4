/*
 * Runs the fish for the time-attack mode. It builds a fixed pool of standard and boss fish plus
 * one Boomer, then plays them in waves that add one fish and speed up each time. Each wave resets
 * a random set of disabled pool fish just off one side of the screen, aimed past the far side, and
 * Update releases them one by one on a short random timer. A fish leaves the wave through
 * FishDestroyed when it is killed, or through Update's edge check when it is missed, which adds
 * pollution. The FishesLeftInWave setter starts the next wave when its count reaches zero. The
 * Boomer respawns on its own timer, and only while the game clock is at or below 120.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class TimeAttackFishController : IFishControl
    {
        /// <summary>
        /// 18 standard plus 8 boss fish make a pool of 26, the most any wave can field.
        /// </summary>
        private const int MaxFishInWave = 18;
        private const int MaxSpecialFishInWave = 8;

        /// <summary>
        /// Wave speed is BaseVelocity + wave * MultiplierIncrease: wave 0 gives 5, wave 4 gives 11,
        /// wave 10 gives 20.
        /// </summary>
        private const float BaseVelocity = 5.0f;
        private const float MultiplierIncrease = 1.5f;

        /// <summary>
        /// The Boomer timer runs only while SaveData.Instance.CurrentGameTime is at or below this
        /// value. BoomerTime is the delay before each respawn.
        /// </summary>
        private const float BoomerStartTime = 120.0f;
        private const float BoomerTime = 3.0f;
        
        /// <summary>
        /// These bounds set the random delay in seconds between releasing stopped fish.
        /// </summary>
        private const float MinFishGap = 0.25f;
        private const float MaxFishGap = 0.5f;

        IGameScene _GameScene;
        ContentManager _Content;
        SceneLayer _FishLayer;

        Fish[] _Fishes;
        /// <summary>
        /// Countdown to the next release of a stopped fish. It is refilled with a new random gap
        /// each time it expires.
        /// </summary>
        float _FishOnTimer;

        Fish _Boomer;
        float _BoomerTimer;

        int _WaveNumber;
        /// <summary>
        /// Count of released fish still out. It rises on release and falls on a kill or a miss.
        /// </summary>
        int _ActiveFishCount;

        /// <summary>
        /// Fish actually enabled for the current wave, after any shortage in the pool is taken off.
        /// </summary>
        int _RequiredFishCount;
        float _VelocityMultiplier;
        int _FishesLeftInWave;

        int _TotalFishMissed;
        int _TotalFishDestroyed;

        public TimeAttackFishController(IGameScene gameScene, ContentManager content, SceneLayer fishLayer)
        {
            _GameScene = gameScene;
            _Content = content;
            _FishLayer = fishLayer;
            
            Assemble();
        }

        public Fish[] Fishes
        {
            get { return _Fishes; }
        }

        public Fish GoldFish
        {
            // This mode has no goldfish.
            get { return null; }
        }

        public int WaveNumber
        {
            get { return _WaveNumber; }
        }

        private int FishesLeftInWave
        {
            get { return _FishesLeftInWave; }
            // Reaching zero advances _WaveNumber and sets up the next wave inside the setter. A
            // caller decrementing it inside a loop over _Fishes can therefore start a new wave
            // mid-loop. The count is then refilled from the new _RequiredFishCount.
            set
            {
                _FishesLeftInWave = value;
                if (_FishesLeftInWave == 0)
                {
                    _WaveNumber++;

                    SetupFishForWave();
                    _FishesLeftInWave = _RequiredFishCount;
                }
            }
        }

        public int TotalFishMissed
        {
            get { return _TotalFishMissed; }
        }

        public int TotalFishDestroyed
        {
            get { return _TotalFishDestroyed; }
        }

        private Fish CreateFish(string ID, PhysicsIDS physicsID, float squareForceRadius, bool noPollution)
        {
            FishDefinition fishDef = GameData.Instance.FishDefinitions[ID];
            // At night "Day" in the resource group name is replaced with "Night", so one
            // definition serves both.
            string resGroup = SaveData.Instance.IsNight()
                ? fishDef.ResourceGroup.Replace("Day", "Night")
                : fishDef.ResourceGroup;
            ResourceManager res = _Content.Load<ResourceManager>("Res_" + resGroup);
            Fish fish = new Fish(_GameScene, this, ID, fishDef, physicsID, squareForceRadius, res, true);
            fish.NoPollution = noPollution;

            _GameScene.Physics.AddObject(fish.PELRIVIKFish);

            return fish;
        }

        private void CreateGameFish()
        {
            // Slots are filled in random order, so standard and boss fish end up shuffled across
            // the array. Update releases stopped fish in array order.
            _Fishes = new Fish[MaxFishInWave + MaxSpecialFishInWave];

            // fish
            int standardIndex;
            for (standardIndex = 0; standardIndex < MaxFishInWave; standardIndex++)
            {
                // Cycles through the standard IDs: with 7 IDs, fish 0–17 use IDs 0–6, 0–6, then
                // 0–3.
                int wrappedIndex = WrapIndex(standardIndex, GameData.Instance.StandardFishIDS.Count);
                int slot = GetRandomNullIndex();
                _Fishes[slot] = CreateFish(GameData.Instance.StandardFishIDS[wrappedIndex], PhysicsIDS.Fish, 0.0f, true);
                // Every pool fish starts disabled with ImplementedStates None and NoTargetReset
                // set; a wave enables it later through ResetFish.
                _Fishes[slot].ImplementedStates = FishBehaviour.None;
                _Fishes[slot].NoTargetReset = true;
                _Fishes[slot].Disable();
            }

            bool useBlueBoss = false;

            // Bosses alternate GreenBoss, BlueBoss, and so on, giving four of each.
            for (int specialIndex = 0; specialIndex < MaxSpecialFishInWave; specialIndex++)
            {
                string fID = (useBlueBoss) ? "BlueBoss" : "GreenBoss";
                int slot = GetRandomNullIndex();
                _Fishes[slot] = CreateFish(fID, PhysicsIDS.Fish, 0.0f, true);
                _Fishes[slot].ImplementedStates = FishBehaviour.None;
                _Fishes[slot].NoTargetReset = true;
                _Fishes[slot].Disable();

                useBlueBoss = !useBlueBoss;
            }
        }

        /// <summary>
        /// Counts the empty slots, draws pick as NextInt(nullAmount) + 1, and returns the index of
        /// the pick-th null. It returns -1 when no slot is empty; construction makes exactly as
        /// many calls as there are slots.
        /// </summary>
        private int GetRandomNullIndex()
        {
            int nullAmount = 0;
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] == null)
                {
                    nullAmount++;
                }
            }

            if (nullAmount > 0)
            {
                int pick = RandomHelper.NextInt(nullAmount) + 1;
                int count = 0;
                for (int i = 0; i < _Fishes.Length; i++)
                {
                    if (_Fishes[i] == null)
                    {
                        count++;
                        if (count == pick)
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Folds an index into [0, max): 20 with 7 IDs gives 6, and -3 gives 3. max must be above
        /// zero.
        /// </summary>
        private int WrapIndex(int index, int max)
        {
            if (index >= max)
            {
                index %= max;
            }
            else if (index < 0)
            {
                index = Math.Abs(index) % max;
            }

            return index;
        }

        /// <summary>
        /// Uses the same ordinal pick as GetRandomNullIndex, but over fish whose object is disabled
        /// and whose IsSpecial matches. It returns -1 when none of that kind is free. It reads
        /// every slot without a null check, so the pool must be fully built.
        /// </summary>
        private int GetNextFishIndex(bool special)
        {
            int disabled = 0;
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (!_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].Definition.IsSpecial == special)
                {
                    disabled++;
                }
            }

            if (disabled > 0)
            {
                int pick = RandomHelper.NextInt(disabled) + 1;
                int count = 0;
                for (int i = 0; i < _Fishes.Length; i++)
                {
                    if (!_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].Definition.IsSpecial == special)
                    {
                        count++;
                        if (count == pick)
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Respawns the Boomer in Idle just outside the left or right edge, at a random height,
        /// then enables it and marks it active.
        /// </summary>
        private void ResetBoomer()
        {
            _Boomer.Reset();
            _Boomer.ChangeBehaviour(FishBehaviour.Idle);

            // Vertical margin is the bounding height plus its Y offset, and the spawn height is
            // drawn from [margin, Resolution.Y - margin].
            float heightHalf = _Boomer.PELRIVIKFish.BoundingShape.Bounds.Height + _Boomer.PELRIVIKFish.BoundingShape.Bounds.Y;
            float yPos = RandomHelper.NextFloat(heightHalf, PELRIVIKGlobal.Resolution.Y - heightHalf);

            Vector2 position = Vector2.Zero;
            int startPos = RandomHelper.NextInt(0, 100);
            // NextInt(0, 100) >= 50 chooses the left side, anything lower the right.
            if (startPos >= 50)
            {
                position = new Vector2(-_Boomer.PELRIVIKFish.BoundingShape.Bounds.Width, yPos);
            }
            else
            {
                position = new Vector2(PELRIVIKGlobal.Resolution.X + _Boomer.PELRIVIKFish.BoundingShape.Bounds.Width, yPos);
            }

            _Boomer.PELRIVIKFish.Transform2D.Position = position;
            _Boomer.PELRIVIKFish.Enable();
            _Boomer.Active = true;
        }

        /// <summary>
        /// Only the Boomer wraps horizontally; every enabled fish passed in is clamped vertically.
        /// </summary>
        private void KeepFishInBounds(Fish fish)
        {
            PELRIVIKObject fishPELRIVIKObj = fish.PELRIVIKFish;
            if (!fishPELRIVIKObj.Enabled) return;

            Vector2 position = fishPELRIVIKObj.Transform2D.Position;
            Rectangle posBounds = fishPELRIVIKObj.BoundingShape.PositionBounds;
            Rectangle fullBounds = fishPELRIVIKObj.FullBounds;

            if (fish.Equals(_Boomer))
            {
                // Once the Boomer is wholly past the left edge while moving left or standing
                // still, it reappears past the right edge; the next block mirrors this for the
                // right edge. position is re-read so the vertical checks use the new spot.
                if (posBounds.Right < 0 && fishPELRIVIKObj.PhysicsObject2D.Velocity.X <= 0)
                {
                    fishPELRIVIKObj.Transform2D.Position = new Vector2(PELRIVIKGlobal.Resolution.X + fullBounds.Right - 1, position.Y);
                    position = fishPELRIVIKObj.Transform2D.Position;

                    if (fishPELRIVIKObj.PhysicsObject2D.Velocity.X > 0) //prevent incremental (@ 100 dt per frame)
                        fishPELRIVIKObj.PhysicsObject2D.Velocity = new Vector2(-fishPELRIVIKObj.PhysicsObject2D.Velocity.X,
                            fishPELRIVIKObj.PhysicsObject2D.Velocity.Y);
                }

                if (posBounds.Left > PELRIVIKGlobal.Resolution.X && fishPELRIVIKObj.PhysicsObject2D.Velocity.X >= 0)
                {
                    fishPELRIVIKObj.Transform2D.Position = new Vector2(fullBounds.Left + 1, position.Y);
                    position = fishPELRIVIKObj.Transform2D.Position;

                    if (fishPELRIVIKObj.PhysicsObject2D.Velocity.X < 0) //prevent incremental (@ 100 dt per frame)
                        fishPELRIVIKObj.PhysicsObject2D.Velocity = new Vector2(-fishPELRIVIKObj.PhysicsObject2D.Velocity.X,
                            fishPELRIVIKObj.PhysicsObject2D.Velocity.Y);
                }
            }

            // When fullBounds.Top is negative, this moves the fish so its top edge sits at y = 0.
            if (position.Y + fullBounds.Top < 0)
            {
                fishPELRIVIKObj.Transform2D.Position = new Vector2(position.X, Math.Abs(fullBounds.Top));
                position = fishPELRIVIKObj.Transform2D.Position;

                // An active Boomer is redirected by its current behaviour; an inactive one just
                // bounces by flipping its vertical velocity.
                if (fish.Equals(_Boomer))
                {
                    if (fish.Active) fish.CurrentBehaviour.FishRedirect(PELRIVIKBorder.Top);
                    else
                    {
                        fishPELRIVIKObj.PhysicsObject2D.Velocity = new Vector2(fishPELRIVIKObj.PhysicsObject2D.Velocity.X,
                            -fishPELRIVIKObj.PhysicsObject2D.Velocity.Y);
                    }
                }
            }

            // The bottom limit lies 3.5% below the screen: at 720 high that is 745.2, so fish may
            // dip slightly out of view.
            float bottomHeight = PELRIVIKGlobal.Resolution.Y + (PELRIVIKGlobal.Resolution.Y * 0.035f);
            if (position.Y + fullBounds.Bottom > bottomHeight)
            {
                fishPELRIVIKObj.Transform2D.Position = new Vector2(position.X, bottomHeight - fullBounds.Bottom);
                position = fishPELRIVIKObj.Transform2D.Position;

                if (fish.Equals(_Boomer))
                {
                    if (fish.Active) fish.CurrentBehaviour.FishRedirect(PELRIVIKBorder.Bottom);
                    else
                    {
                        fishPELRIVIKObj.PhysicsObject2D.Velocity = new Vector2(fishPELRIVIKObj.PhysicsObject2D.Velocity.X,
                            -fishPELRIVIKObj.PhysicsObject2D.Velocity.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Wave n asks for n + 1 fish. From wave 10, a quarter of them, rounded down, are bosses
        /// and are picked first. Wave 10 therefore gives 11 fish, 2 of them bosses, at speed 20.
        /// </summary>
        private void SetupFishForWave()
        {
            _RequiredFishCount = _WaveNumber + 1;

            _VelocityMultiplier = BaseVelocity + (_WaveNumber * MultiplierIncrease);

            int specialCount = 0;
            if (_WaveNumber > 9)
            {
                specialCount = (int)(_RequiredFishCount * 0.25f);
            }

            // Specials are taken first; any free-fish shortage just leaves that slot unfilled,
            // and the wave then counts only the fish it enabled.
            int enabledCount = 0;
            for (int i = 0; i < _RequiredFishCount; i++)
            {
                int index = -1;
                if (specialCount > 0)
                {
                    index = GetNextFishIndex(true);
                    specialCount--;
                }
                else
                {
                    index = GetNextFishIndex(false);
                }

                if (index > -1)
                {
                    Fish fish = _Fishes[index];
                    ResetFish(fish);
                    enabledCount++;
                }
            }

            // With only 18 standard fish, a late wave is capped: if every pool fish is free, wave
            // 30 asks for 31 (7 bosses, 24 standard) and gets 25.
            _RequiredFishCount = enabledCount;
            _FishesLeftInWave = _RequiredFishCount;
            // The first release of the wave waits a random 0.25–0.5 s.
            _FishOnTimer = RandomHelper.NextFloat(MinFishGap, MaxFishGap);
        }

        /// <summary>
        /// Places the fish just off one edge at a random height and targets a point 1.3 widths past
        /// the opposite edge on the same line. The target's X is negative when heading left and
        /// above the width when heading right; Update's miss check relies on that sign.
        /// </summary>
        private void ResetFish(Fish fish)
        {
            fish.Reset();

            //Get start and end pos of fish
            Vector2 startPosition = Vector2.Zero;
            Vector2 endPosition = Vector2.Zero;

            //find height point for start and end positions
            float heightHalf = fish.PELRIVIKFish.BoundingShape.Bounds.Height + fish.PELRIVIKFish.BoundingShape.Bounds.Y;
            // Same vertical margin rule as ResetBoomer.
            float yPos = RandomHelper.NextFloat(heightHalf, PELRIVIKGlobal.Resolution.Y - heightHalf);

            int startPos = RandomHelper.NextInt(0, 100);
            if (startPos >= 50)
            {
                startPosition = new Vector2(-fish.PELRIVIKFish.BoundingShape.Bounds.Width, yPos);
                endPosition = new Vector2(PELRIVIKGlobal.Resolution.X + (fish.PELRIVIKFish.BoundingShape.Bounds.Width * 1.3f), yPos);
            }
            else
            {
                startPosition = new Vector2(PELRIVIKGlobal.Resolution.X + fish.PELRIVIKFish.BoundingShape.Bounds.Width, yPos);
                endPosition = new Vector2(-(fish.PELRIVIKFish.BoundingShape.Bounds.Width * 1.3f), yPos);
            }

            //Set the start position
            fish.PELRIVIKFish.Transform2D.Position = startPosition;

            //Modify velocity if special
            float velocityMultiplier = _VelocityMultiplier;
            // Special fish are capped at a speed of 8 so they stay slower than standard fish in
            // later waves.
            if (fish.Definition.IsSpecial) velocityMultiplier = Math.Min(8f, velocityMultiplier);

            // The speed used for this fish is the wave multiplier, or the capped value for bosses.
            fish.SetTarget(endPosition, velocityMultiplier, false, 10000.0f);

            // The fish is enabled and put on the fish layer but left Stopped and inactive, so it
            // waits for Update's release timer.
            fish.Enable();
            fish.Active = false;
            fish.Stopped = true;

            _FishLayer.AddObject(fish.PELRIVIKFish);
        }

        private void Assemble()
        {
            CreateGameFish();

            // The Boomer is the only fish created with NoPollution false. It starts hidden and
            // inactive with its Warning animation and ImmediateBoom set, and first appears when
            // _BoomerTimer runs out.
            _Boomer = CreateFish("Boomer", PhysicsIDS.Fish, 0.0f, false);
            _Boomer.Active = false;
            _Boomer.PELRIVIKFish.Disable();
            _BoomerTimer = BoomerTime;
            _Boomer.PELRIVIKFish.Sprite2D.AnimationComponent.SetAnimation("Warning");
            _Boomer.ImmediateBoom = true;
            _FishLayer.AddObject(_Boomer.PELRIVIKFish);

            // Wave 0 is set up here, so a new controller starts with one fish queued.
            _WaveNumber = 0;
            SetupFishForWave();

            _TotalFishMissed = 0;
            _TotalFishDestroyed = 0;
        }
        
        public void ActivateSwarmersPosition(Vector2 position)
        {
        
        }

        public void ActivateGoldFish()
        {

        }

        public void DisableGoldfish()
        {

        }

        /// <summary>
        /// A hit on a fish with Weight above 1 plays one of two hit sounds. A non-hit, used as a
        /// death, plays one of three die sounds from a 0–299 roll split in thirds. A hit on a
        /// lighter fish plays nothing.
        /// </summary>
        public void PlayFishSound(Fish fish, bool hit)
        {
            string soundName = string.Empty;

            if (hit && fish.Definition.Weight > 1)
            {
                if (RandomHelper.NextInt(100) >= 50) soundName = "FishHit1"; else soundName = "FishHit2";
            }
            if (!hit)
            {
                int r = RandomHelper.NextInt(300);
                if (r < 100) soundName = "FishDie1";
                else if (r < 200) soundName = "FishDie2";
                else soundName = "FishDie3";
            }

            if (!String.IsNullOrEmpty(soundName)) _GameScene.PlaySound(soundName);
        }

        /// <summary>
        /// Hits every enabled pool fish once with the base blast power and the bomb multiplier,
        /// then adds the summed score in one call, and only when it is positive. The Boomer is not
        /// in _Fishes, so it is not hit here.
        /// </summary>
        public void DestroyAllFish(Vector2 bombPosition)
        {
            _GameScene.PlaySound("Explosion");
            _GameScene.Camera.Shake(1.0f, 30.0f);

            int score = 0;
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i].PELRIVIKFish.Enabled)
                {
                    Vector2 fishPosition = _Fishes[i].PELRIVIKFish.Transform2D.Position;
                    // The vector passed to Hit keeps Y + 25 but replaces X with the fish's
                    // distance from the bomb as a fraction of screen width times 25, capped at
                    // +25. A fish 320 units right of the bomb on a 1280 screen gets x = 6.25.
                    fishPosition.Y += 25.0f;
                    float xDifference = fishPosition.X - bombPosition.X;
                    xDifference = Math.Min(1.0f, xDifference / PELRIVIKGlobal.Resolution.X);
                    fishPosition.X = xDifference * 25.0f;
                    score += (int)_Fishes[i].Hit(fishPosition, PELRIVIKGlobal.Resolution.X, 
                        GameData.Instance.BaseBlastPower, BubbleColour.Neutral, Global.BombHitMultiplier, false);
                }
            }

            if (score > 0) _GameScene.AddScore(score, Vector2.Zero, false);
        }

        /// <summary>
        /// Adds up the scores of the fish the bubble hits. fishCount is the caller's running total
        /// and rises once per fish that scored. Fish whose TargetHealth is already 0 are skipped.
        /// </summary>
        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            int score = 0;

            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] != null && _Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].TargetHealth > 0)
                {
                    int currentScore = (int)_Fishes[i].Hit(bub, Global.FastHitMultiplier);
                    score += currentScore;
                    if (currentScore > 0) fishCount++;
                }
            }

            // A Hit result of exactly -1 from the Boomer switches it to the Boom behaviour.
            if (_Boomer.PELRIVIKFish.Active && _Boomer.Hit(bub, 1.0f, true) == -1f)
            {
                _Boomer.ChangeBehaviour(FishBehaviour.Boom);
            }

            return score;
        }

        /// <summary>
        /// A destroyed Boomer just restarts its respawn timer. A pool fish leaves the wave. The
        /// wave count drops before fish.Disable() runs, so a wave set up by that drop picks its
        /// fish before this one is disabled.
        /// </summary>
        public void FishDestroyed(Fish fish)
        {
            if (fish.Equals(_Boomer))
            {
                _BoomerTimer = BoomerTime;
            }
            else
            {
                _ActiveFishCount--;
                FishesLeftInWave--;
                _TotalFishDestroyed++;
                _FishLayer.RemoveObject(fish.PELRIVIKFish);
            }

            fish.Disable();
        }

        public void Update(float dt)
        {
            // Standard timer used for squids before wave update
            bool enableFish = false;
            // The timer fires at most once per frame. Each firing releases only the first stopped,
            // enabled fish found in array order.
            if (_FishOnTimer > 0.0f)
            {
                _FishOnTimer -= dt;
                if (_FishOnTimer <= 0.0f)
                {
                    enableFish = true;
                    _FishOnTimer = RandomHelper.NextFloat(MinFishGap, MaxFishGap);
                }
            }

            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] != null)
                {
                    _Fishes[i].Update(dt);
                    if (_Fishes[i].PELRIVIKFish.Enabled)
                    {
                        //Make sure fish are allways in the bounds
                        KeepFishInBounds(_Fishes[i]);

                        if (enableFish)
                        {
                            if (_Fishes[i].Stopped)
                            {
                                _Fishes[i].Enable();
                                _ActiveFishCount++;
                                enableFish = false;
                            }
                        }

                        // A live fish that has fully left the screen on the side its target lies
                        // counts as missed. It adds 0.05 pollution, is removed from the layer, and
                        // lowers FishesLeftInWave, which may set up the next wave during this
                        // loop.
                        if (_Fishes[i].Target.HasValue && _Fishes[i].TargetHealth > 0.0f)
                        {
                            Rectangle bounds = _Fishes[i].PELRIVIKFish.BoundingShape.PositionBounds;
                            if ((bounds.Right < 0 && _Fishes[i].Target.Value.X < 0) || (_Fishes[i].PELRIVIKFish.BoundingShape.PositionBounds.Left > PELRIVIKGlobal.Resolution.X
                                    && _Fishes[i].Target.Value.X > 0))
                            {
                                _GameScene.ChangePollutionLevel(0.05f, 1.0f);
                                _Fishes[i].Disable();
                                _FishLayer.RemoveObject(_Fishes[i].PELRIVIKFish);
                                _ActiveFishCount--;
                                FishesLeftInWave--;
                                _TotalFishMissed++;
                            }
                        }
                    }
                }
            }

            // The Boomer is updated and kept in bounds every frame, apart from the pool loop.
            if (_Boomer != null)
            {
                _Boomer.Update(dt);
                KeepFishInBounds(_Boomer);
            }

            // The respawn countdown runs only while the game clock is at or below BoomerStartTime.
            // It stops at zero until FishDestroyed refills it after the Boomer is destroyed.
            if (SaveData.Instance.CurrentGameTime <= BoomerStartTime)
            {
                if (_BoomerTimer > 0.0f)
                {
                    _BoomerTimer -= dt;
                    if (_BoomerTimer <= 0.0f)
                    {
                        ResetBoomer();
                    }
                }
            }
        }
    }
}
