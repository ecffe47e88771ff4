/*
 * Builds a fixed pool of fish for an endurance level, puts part of it on screen and runs it each
 * frame. Assemble fills _Fishes from the LevelData.Instance counts and creates a separate goldfish
 * that is kept out of the array. SetupScreenFish then activates standard and special fish up to
 * the on-screen limits. The active and remaining counts in LevelData.Instance are shared state:
 * ActivateNewFish raises the active counts, and FishDestroyed lowers both kinds of count and
 * refills the screen. Once no fish remain, Update reports level completion when the goldfish has
 * left or is at full health.
 */
using System;
using System.Linq;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using VallaTo.Common;
using VallaTo.ResourceComponent;
using Microsoft.Xna.Framework.Content;
using VallaTo.ObjectModel;

namespace JalvoTra.Core
{
    public class EnduranceFishController : IFishControl
    {
        // Max number of special fish on the screen at once.
        private const int MaxSpecialFishOnScreen = 3;

        private IGameScene _GameScene;
        private ContentManager _Content;

        private SceneLayer _FishLayer;

        /// <summary>
        /// Fixed-size pool of Global.MaxFishes slots, where a null slot is free. CreateFish fills
        /// slots, and nothing here sets a filled slot back to null.
        /// </summary>
        private Fish[] _Fishes;
        private Fish _GoldFish;
        /// <summary>
        /// Number of times ActivateGoldFish has brought the goldfish in, limited by
        /// LevelData.Instance.MaxCleanerFish.
        /// </summary>
        private int _GoldfishUsed;
        /// <summary>
        /// Position queued by ActivateSwarmersPosition. A non-null value makes the next Update
        /// spawn two swarmers there, after which the value is cleared.
        /// </summary>
        private Vector2? _SwarmPosition;
        /// <summary>
        /// Set by FishDestroyed when no fish remain. Update then waits on the goldfish before
        /// calling LevelComplete.
        /// </summary>
        private bool _LoadAfterGoldFishExit;
        /// <summary>
        /// Counts spawn swarmers created, two per swarmer in the level.
        /// </summary>
        private int _TotalSwarmerSpawn;

        public EnduranceFishController(IGameScene gameScene, ContentManager content, SceneLayer fishLayer)
        {
            _GameScene = gameScene;
            _Content = content;
            _FishLayer = fishLayer;

            Assemble();
        }

        public Fish[] Fishes { get { return _Fishes; } }
        public Fish GoldFish { get { return _GoldFish; } }

        /// <summary>
        /// The array must exist before CreateLevelFish fills it, and SetupScreenFish runs last so
        /// it has fish to choose from. The goldfish is created with addToArray false, so it is
        /// updated, hit-tested and bounds-checked separately. It starts disabled until
        /// ActivateGoldFish brings it in.
        /// </summary>
        private void Assemble()
        {
            _Fishes = new Fish[Global.MaxFishes];
            CreateLevelFish();

            _GoldFish = CreateFish("Goldfish", false, PhysicsIDS.Goldfish, Global.GoldFishForceRadius);
            _GoldFish.Disable();

            SetupScreenFish();
        }

        /// <summary>
        /// Returns the first null slot, or -1 when the pool is full.
        /// </summary>
        private int GetAvailableFishIndex()
        {
            int index = -1;
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] == null)
                    return i;
            }

            return index;
        }

        /// <summary>
        /// Returns the first swarmer marked as a spawn that is not active, or null when none is
        /// left.
        /// </summary>
        private Fish GetSwarmerSpawn()
        {
            // Get an avaialble swarm spawn fish.
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] != null && _Fishes[i].ID == "Swarmer" && _Fishes[i].IsSwarmerSpawn && !_Fishes[i].Active)
                    return _Fishes[i];
            }

            return null;
        }

        private Fish GetNextAvailableFish(bool special)
        {
            return GetNextAvailableFish(string.Empty, special);
        }

        /// <summary>
        /// Helper function to get the next available special or standard fish.
        /// </summary>
        /// <param name="special">If true return special fish.</param>
        /// <returns>Available fish.</returns>
        private Fish GetNextAvailableFish(string id, bool special)
        {
            // Only non-null fish flagged Available are considered. A fish matches when its ID
            // equals id, or, when id is empty, when its definition's IsSpecial equals special.
            // Example: with matches in slots 2, 5 and 9 and a pick of 1, the second pass returns
            // the fish in slot 5.
            int count = 0;

            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] != null && _Fishes[i].Available)
                {
                    if (_Fishes[i].ID == id || (string.IsNullOrEmpty(id) && _Fishes[i].Definition.IsSpecial == special))
                    {
                        count++;
                    }
                }
            }

            // The first pass counts the matches, so the draw picks uniformly among them. With no
            // matches, pick is 0 and the second pass returns null.
            int pick = RandomHelper.NextInt(0, count);
            int counter = 0;
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] != null && _Fishes[i].Available)
                {
                    if (_Fishes[i].ID == id || (string.IsNullOrEmpty(id) && _Fishes[i].Definition.IsSpecial == special))
                    {
                        if (counter == pick)
                        {
                            return _Fishes[i];
                        }
                        else
                            counter++;
                    }
                }
            }
            return null;
        }

        private Fish CreateFish(string ID, bool addToArray)
        {
            return CreateFish(ID, addToArray, PhysicsIDS.Fish, 0.0f);
        }

        /// <summary>
        /// The ID must exist in GameData.Instance.FishDefinitions. At night, Day is replaced by
        /// Night in the resource group name before Res_ is prefixed and the ResourceManager is
        /// loaded. The fish is registered with physics immediately, whether or not it is stored in
        /// the pool.
        /// </summary>
        private Fish CreateFish(string ID, bool addToArray, PhysicsIDS physicsID, float squareForceRadius)
        {
            // Current fish from fish object and fish class
            FishDefinition fishDefinition = GameData.Instance.FishDefinitions[ID];

            string fishResource = (SaveData.Instance.IsNight()) ? fishDefinition.ResourceGroup.Replace("Day", "Night") : fishDefinition.ResourceGroup;
            ResourceManager fishRes = _Content.Load<ResourceManager>("Res_" + fishResource);

            Fish fish = new Fish(_GameScene,   // Would rather not use this object here
                                 this,
                                 ID,
                                 fishDefinition,
                                 physicsID,
                                 squareForceRadius,
                                 fishRes);

            fish.NoAvailableReset = true;
            _GameScene.Physics.AddObject(fish.PELRIVIKFish);

            // When the pool is full, the fish is not stored, so this controller's loops never
            // reach it, although it stays in physics.
            if (addToArray)
            {
                int index = GetAvailableFishIndex();
                if (index > -1)
                    _Fishes[index] = fish;
            }

            return fish;
        }

        /// <summary>
        /// Create the amount of each type of fish for the level.
        /// </summary>
        private void CreateLevelFish()
        {
            // Standard Fishes - from definition file
            int total = LevelData.Instance.StandardFishTotal;

            // Each standard fish gets an independently drawn ID from
            // GameData.Instance.StandardFishIDS, so IDs can repeat. The number created comes from
            // LevelData.Instance.StandardFishTotal.
            for (int i = 0; i < total; i++)
            {
                int idIndex = RandomHelper.NextInt(0, GameData.Instance.StandardFishIDS.Count);
                CreateFish(GameData.Instance.StandardFishIDS[idIndex], true);
            }

            // Special Fish - Standard
            for (int i = 0; i < LevelData.Instance.GreenBossesInLevel; i++)
            {
                CreateFish("GreenBoss", true);
            }

            for (int i = 0; i < LevelData.Instance.BlueBossesInLevel; i++)
            {
                CreateFish("BlueBoss", true);
            }

            for (int i = 0; i < LevelData.Instance.BoomersInLevel; i++)
            {
                CreateFish("Boomer", true);
            }

            for (int i = 0; i < LevelData.Instance.FeedersInLevel; i++)
            {
                // Feeders use the FeederFish physics ID instead of the plain Fish one.
                CreateFish("Feeder", true, PhysicsIDS.FeederFish, 0.0f);
            }

            for (int i = 0; i < LevelData.Instance.GrubbersInLevel; i++)
            {
                CreateFish("Grubber", true);
            }

            for (int i = 0; i < LevelData.Instance.InflatersInLevel; i++)
            {
                CreateFish("Inflater", true);
            }

            // Each swarmer in the level yields three fish: one regular swarmer and two spawn fish.
            // The spawns cannot split and are marked unavailable, so GetNextAvailableFish never
            // picks them; they enter play only through ActivateSwarmers.
            for (int i = 0; i < LevelData.Instance.SwarmersInLevel; i++)
            {
                CreateFish("Swarmer", true);

                // Create two spawing fish
                Fish swarmer = CreateFish("Swarmer", true);
                swarmer.DisallowSplit = true;
                swarmer.IsSwarmerSpawn = true;
                swarmer.Available = false;

                swarmer = CreateFish("Swarmer", true);
                swarmer.DisallowSplit = true;
                swarmer.IsSwarmerSpawn = true;
                swarmer.Available = false;

                _TotalSwarmerSpawn += 2;
            }
        }

        /// <summary>
        /// Returns the goldfish to its start position and adds it to the layer again, since
        /// DisableGoldfish removed it.
        /// </summary>
        private void ResetGoldfish()
        {
            _GoldFish.ResetPosition();
            _FishLayer.AddObject(_GoldFish.PELRIVIKFish);
            _GoldFish.Enable();
        }

        /// <summary>
        /// Make a given fish active.
        /// </summary>
        /// <param name="fish">The fish to activate.</param>
        private void ActivateNewFish(Fish fish)
        {
            // Resets state and position before enabling, so a reused fish starts from its reset
            // state, then puts it on the fish layer. Each call adds one to the matching active
            // count in LevelData.Instance, and FishDestroyed later takes that count away.
            fish.Reset();
            fish.ResetPosition();
            fish.Enable();

            _FishLayer.AddObject(fish.PELRIVIKFish);
            
            // Note: This really isn't where these 2 values should be changing.
            if (fish.Definition.IsSpecial)
                LevelData.Instance.ActiveSpecialFishCount += 1;
            else
            {
                LevelData.Instance.ActiveStandardFishCount += 1;
            }
        }

        /// <summary>
        /// Keep fish in the game arena.
        /// </summary>
        /// <param name="fish">Fish object to manipulate.</param>
        private void KeepFishInBounds(Fish fish)
        {
            // A fish that has fully crossed a side edge while moving outward or standing still
            // wraps to the opposite side, placed one pixel inside its full-bounds offset. The top
            // and bottom edges instead clamp the fish inside. position is re-read after each move,
            // so the later checks see the corrected value.
            PELRIVIKObject pelrivikFish = fish.PELRIVIKFish;
            Vector2 position = pelrivikFish.Transform2D.Position;
            Rectangle bounds = pelrivikFish.BoundingShape.PositionBounds;
            Rectangle fBounds = pelrivikFish.FullBounds;

            if (bounds.Right < 0 && pelrivikFish.PhysicsObject2D.Velocity.X <= 0.0f)
            {
                pelrivikFish.Transform2D.Position = new Vector2((PELRIVIKGlobal.Resolution.X + fBounds.Right) - 1, position.Y);
                position = pelrivikFish.Transform2D.Position;

                if (pelrivikFish.PhysicsObject2D.Velocity.X > 0.0f)
                    pelrivikFish.PhysicsObject2D.Velocity = new Vector2(-pelrivikFish.PhysicsObject2D.Velocity.X, pelrivikFish.PhysicsObject2D.Velocity.Y);

                // A fish with the CleanPollution behaviour at full health that wraps off either
                // side calls DisableGoldfish, which takes the goldfish off screen.
                if (fish.ImplementedStates.HasFlag(FishBehaviour.CleanPollution) && fish.UnitHealth == 1.0f)
                    DisableGoldfish();
                
            }

            if (bounds.Left > PELRIVIKGlobal.Resolution.X && pelrivikFish.PhysicsObject2D.Velocity.X >= 0.0f)
            {
                pelrivikFish.Transform2D.Position = new Vector2(fBounds.Left + 1, position.Y);
                position = pelrivikFish.Transform2D.Position;

                if (pelrivikFish.PhysicsObject2D.Velocity.X < 0.0f)
                    pelrivikFish.PhysicsObject2D.Velocity = new Vector2(-pelrivikFish.PhysicsObject2D.Velocity.X, pelrivikFish.PhysicsObject2D.Velocity.Y);

                if (fish.ImplementedStates.HasFlag(FishBehaviour.CleanPollution) && fish.UnitHealth == 1.0f)
                    DisableGoldfish();
            }

            // Above the top edge, the fish is pushed down to the top offset. An active fish lets
            // its current behaviour choose a new heading, while an inactive one just has its
            // vertical velocity reversed.
            if ((position.Y + fBounds.Top) < 0.0f)
            {
                pelrivikFish.Transform2D.Position = new Vector2(position.X, Math.Abs(fBounds.Top));
                position = pelrivikFish.Transform2D.Position;

                if (fish.Active)
                {
                    fish.CurrentBehaviour.FishRedirect(PELRIVIKBorder.Top);
                }
                else
                {
                    pelrivikFish.PhysicsObject2D.Velocity = new Vector2(pelrivikFish.PhysicsObject2D.Velocity.X, -pelrivikFish.PhysicsObject2D.Velocity.Y);
                }
            }

            // The arena floor lies 3.5% of the screen height below the bottom edge. At a height of
            // 480 that is 16.8 pixels, so the floor is at 496.8.
            float bottomOffset = (PELRIVIKGlobal.Resolution.Y * 0.035f);
            float arenaBottom = PELRIVIKGlobal.Resolution.Y + bottomOffset;

            if ((position.Y + fBounds.Bottom) > arenaBottom)
            {
                pelrivikFish.Transform2D.Position = new Vector2(position.X, arenaBottom - fBounds.Bottom);
                position = pelrivikFish.Transform2D.Position;

                if (fish.Active)
                {
                    fish.CurrentBehaviour.FishRedirect(PELRIVIKBorder.Bottom);
                }
                else
                    pelrivikFish.PhysicsObject2D.Velocity = new Vector2(pelrivikFish.PhysicsObject2D.Velocity.X, -pelrivikFish.PhysicsObject2D.Velocity.Y);
            }


        }

        /// <summary>
        /// available is how many more fish fit under MaxFishOnScreen. Special slots start as what
        /// is left of MaxSpecialFishOnScreen, limited by available. That figure is divided by a
        /// random divisor from RandomHelper.NextInt(1, 3), then capped by the special fish still
        /// remaining. Standard fish take the rest of available, capped by the standard fish
        /// remaining. Example: a limit of 10 with 1 special and 5 standard active gives available 4
        /// and special 2; a divisor of 2 makes special 1, leaving 3 standard.
        /// </summary>
        private void SetupScreenFish()
        {
            // Fill in from reserve if need be
            int available = LevelData.Instance.MaxFishOnScreen - (LevelData.Instance.ActiveSpecialFishCount + LevelData.Instance.ActiveStandardFishCount);
            int activeSpecial = MaxSpecialFishOnScreen - LevelData.Instance.ActiveSpecialFishCount;

            activeSpecial = (Math.Min(available, activeSpecial) / RandomHelper.NextInt(1, 3));

            activeSpecial = Math.Min(LevelData.Instance.SpecialFishTotal - LevelData.Instance.ActiveSpecialFishCount, activeSpecial);
            int activeStandard = Math.Min(LevelData.Instance.StandardFishTotal - LevelData.Instance.ActiveStandardFishCount, available - activeSpecial);

            // Negative counts leave the loops empty. A null from GetNextAvailableFish is skipped,
            // so fewer fish may appear than were computed.
            if ((activeStandard > 0) || (activeSpecial > 0))
            {
                for (int i = 0; i < activeStandard; i++)
                {
                    Fish fish = GetNextAvailableFish(false);
                    if (fish != null)
                    {
                        ActivateNewFish(fish);
                    }
                }

                for (int i = 0; i < activeSpecial; i++)
                {
                    Fish fish = GetNextAvailableFish(true);
                    if (fish != null)
                    {
                        ActivateNewFish(fish);
                    }
                }
            }
        }

        /// <summary>
        /// Sums the scores of every active pooled fish the bubble hits and adds one to fishCount
        /// for each fish that scores. fishCount is added to rather than reset, so a caller can keep
        /// a running total over several bubbles. The goldfish is hit too, but its result is not
        /// counted.
        /// </summary>
        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            int total = 0;

            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] != null && _Fishes[i].Active)
                {
                    int score = (int)_Fishes[i].Hit(bub);
                    total += score;
                    if (score > 0)
                        fishCount += 1;
                }
            }

            if (_GoldFish.Active)
            {
                _GoldFish.Hit(bub);
            }

            return total;
        }

        /// <summary>
        /// A hit on a fish of weight 1 or less plays nothing. A hit on a heavier fish picks one of
        /// two sounds at even odds. A death picks one of three sounds from a draw of 300 split into
        /// thirds.
        /// </summary>
        public void PlayFishSound(Fish fish, bool hit)
        {
            string soundID = string.Empty;

            if (hit && fish.Definition.Weight > 1) // If weight is 1 then its the gold fish. Other fish must have a weight of 2 or above
            {
                if (RandomHelper.NextInt(100) >= 50)
                    soundID = "FishHit1";
                else
                    soundID = "FishHit2";
            }

            if (!hit)
            {
                int rndSelect = RandomHelper.NextInt(300); // 3 sounds

                if (rndSelect < 100)
                    soundID = "FishDie1";
                else if (rndSelect < 200)
                    soundID = "FishDie2";
                else
                    soundID = "FishDie3";
            }

            if (!String.IsNullOrEmpty(soundID))
                _GameScene.PlaySound(soundID);
        }

        /// <summary>
        /// Only queues the position; the swarmers appear during the next Update.
        /// </summary>
        public void ActivateSwarmersPosition(Vector2 position)
        {
            _SwarmPosition = position;
        }

        /// <summary>
        /// Expects two inactive spawn swarmers to be left. Both are activated first, which resets
        /// their positions, and only then moved to the queued point, so the reset does not override
        /// it. Clearing the queue stops Update from spawning again.
        /// </summary>
        private void ActivateSwarmers()
        {
            Fish fish = GetSwarmerSpawn();
            ActivateNewFish(fish);

            Fish fish2 = GetSwarmerSpawn();
            ActivateNewFish(fish2);

            fish.PELRIVIKFish.Transform2D.Position = _SwarmPosition.Value;
            fish2.PELRIVIKFish.Transform2D.Position = _SwarmPosition.Value;

            _SwarmPosition = null;
        }

        /// <summary>
        /// Activate the gold fish.
        /// </summary>
        public void ActivateGoldFish()
        {
            // Activate the goldfish
            if (!(_GoldFish.PELRIVIKFish.Enabled) && (_GoldfishUsed < LevelData.Instance.MaxCleanerFish))
            {
                // Brings the goldfish in only when it is not already enabled and it has been used
                // fewer than MaxCleanerFish times. Each entry counts as one use.
                ResetGoldfish();
                _GoldfishUsed++;
            }
        }

        /// <summary>
        /// Disables the goldfish and takes it off the layer; ResetGoldfish reverses both steps.
        /// </summary>
        public void DisableGoldfish()
        {
            _GoldFish.Disable();
            _FishLayer.RemoveObject(_GoldFish.PELRIVIKFish);
        }

        /// <summary>
        /// Lowers both the active count and the remaining total for the fish's kind, then takes the
        /// fish off the layer. If any fish remain, the screen is refilled. Otherwise, the goldfish
        /// is switched to CleanPollution if it is on screen, and the completion flag is set for
        /// Update.
        /// </summary>
        public void FishDestroyed(Fish fish)
        {
            // Notify level data of fish destroyed
            if (fish.Definition.IsSpecial)
            {
                LevelData.Instance.ActiveSpecialFishCount -= 1;
                LevelData.Instance.SpecialFishTotal -= 1;
            }
            else
            {
                LevelData.Instance.ActiveStandardFishCount -= 1;
                LevelData.Instance.StandardFishTotal -= 1;
            }
            _FishLayer.RemoveObject(fish.PELRIVIKFish);

            // Add fish back into active fish roster
            if (LevelData.Instance.StandardFishTotal + LevelData.Instance.SpecialFishTotal == 0)
            {
                // Make the goldfish cure all fish at once
                if (_GoldFish.PELRIVIKFish.Enabled)
                {
                    _GoldFish.PELRIVIKFish.PhysicsObject2D.Resting = false;
                    _GoldFish.ChangeBehaviour(FishBehaviour.CleanPollution);
                }

                _LoadAfterGoldFishExit = true;
            }
            else
            {
                SetupScreenFish();  // Use remainder in screen
            }
        }

        /// <summary>
        /// Kil all fish on the screen.
        /// </summary>
        public void DestroyAllFish(Vector2 bombPosition)
        {
            _GameScene.PlaySound("Explosion");

            _GameScene.Camera.Shake(1.0f, 30.0f);
            int score = 0;  // Additional score

            // Only enabled pooled fish are hit. Their scores are totalled and added once at
            // Vector2.Zero.
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] != null && _Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].ID != "Goldfish")
                {
                    // NOTE: We are using this enum here as the scoring multiplier, it works for a bomb.
                    Vector2 explosionCenter = _Fishes[i].PELRIVIKFish.Transform2D.Position; // NOTE: We are adding Vector2.Y offset to this to make killing fish which are at
                    // the very bottom of the game more likely, as they tend to float up due to fish gravity.
                    explosionCenter.Y += 25.0f;

                    float xDiff = explosionCenter.X - bombPosition.X; // -1 to 1 based on how far off-centre in -x axis the fish is from the blast point
                    xDiff = Math.Min(1.0f, xDiff / PELRIVIKGlobal.Resolution.X);   // Cant be greated then 1.0 k?
                    // explosionCenter is passed to Hit as the blast point. Its Y is the fish's own
                    // height plus 25. Its X is replaced by the horizontal offset from the bomb as
                    // a fraction of screen width, capped at 1 but not floored, times 25. Example:
                    // width 800, fish at 600 and bomb at 200 give 400 / 800 = 0.5, so X is 12.5.
                    explosionCenter.X = xDiff * 25.0f;

                    score += (int)_Fishes[i].Hit(explosionCenter, PELRIVIKGlobal.Resolution.X, GameData.Instance.BaseBlastPower, BubbleColour.Neutral, Global.BombHitMultiplier, false);
                }
            }

            if (score > 0)
            {
                _GameScene.AddScore(score, Vector2.Zero, false);
            }
        }

        /// <summary>
        /// Each frame runs in this order: pooled fish update and bounds checks, then the goldfish,
        /// then any queued swarmer spawn, then the level-completion check.
        /// </summary>
        public void Update(float dt)
        {
            // Update fish
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] != null)
                {
                    Fish curFish = _Fishes[i];
                    curFish.Update(dt);

                    KeepFishInBounds(curFish);
                }
            }

            _GoldFish.Update(dt);
            KeepFishInBounds(_GoldFish);

            if (_SwarmPosition != null)
            {
                ActivateSwarmers();
            }

            // Once all fish are gone, LevelComplete is called on every frame while the scene's
            // LoadNextLevel is false and the goldfish is either disabled or at full health. The
            // scene must be an EnduranceGameScene, or the cast throws.
            if (_LoadAfterGoldFishExit && !_GameScene.LoadNextLevel)
            {
                if (!_GoldFish.PELRIVIKFish.Enabled || _GoldFish.UnitHealth == 1.0f)
                {
                    ((EnduranceGameScene)_GameScene).LevelComplete();
                }
            }
        }
    }
}
