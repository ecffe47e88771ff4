/*
 * Runs the fish-hunt spawn cycle over a fixed pool of twelve fish built once by Assemble: indices
 * 0 to 5 are Boomers and 6 to 11 are standard fish. Update counts down two side timers, and each
 * expiry calls FireFish, which picks a disabled fish through GetNextFishIndex and hands it to
 * ResetFish to be placed off-screen and launched. Fish that leave the screen at full health are
 * disabled and taken off the layer so they can be fired again, and non-Boomers count as misses.
 * CheckFishHit scores bubble hits, and every fifteen seconds the spawn intervals shrink while
 * gravity and launch speed grow on even waves.
 */
namespace JalvoTra.Core
{
    using System;
    using VallaTo.Common;
    using VallaTo.ObjectModel;
    using VallaTo.ResourceComponent;
    using VallaTo.SceneManagement;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    /// <summary>
    /// Controls the addition and Hit detection of fish in
    /// FishHunt game mode.
    /// </summary>
    public class FishHuntFishController : IFishControl
    {
        /// <summary>
        /// Maximum Fish to Generate.
        /// Shared between Boomers and Standard Fish.
        /// </summary>
        private const int MaxFish = 12;

        /// <summary>
        /// Maximum Boomers.
        /// </summary>
        private const int MaxBoomers = 6;

        /// <summary>
        /// Seconds between frequency increments.
        /// </summary>
        private const float FrequencyIncreaseTime = 15f;

        /// <summary>
        /// Multiplier on frequency timer per increment.
        /// </summary>
        private const float FrequencyMultiplier = 0.9f;

        /// <summary>
        /// Multiplier on acceleration per increment.
        /// </summary>
        private const float AccelMultiplier = 1.1f;

        /// <summary>
        /// Multiplier on gravity per increment.
        /// </summary>
        private const float GravityMultiplier = 1.1f;
        
        /// <summary>
        /// Game Scene.
        /// </summary>
        private IGameScene _GameScene;

        /// <summary>
        /// Content Manager.
        /// </summary>
        private ContentManager _Content;

        /// <summary>
        /// Fish Layer.
        /// </summary>
        private SceneLayer _FishLayer;

        /// <summary>
        /// Fish Objects.
        /// </summary>
        private Fish[] _Fishes;

        /// <summary>
        /// Frequency of Objects.
        /// </summary>
        private float _MinFrequency;

        /// <summary>
        /// Maximum Frequency of Objects.
        /// </summary>
        private float _MaxFrequency;

        /// <summary>
        /// Timer.
        /// </summary>
        private float[] _Timer;

        /// <summary>
        /// Timer between frequency increment.
        /// </summary>
        private float _FrequencyTimer;

        /// <summary>
        /// Wave Number.
        /// </summary>
        private int _WaveNumber;

        /// <summary>
        /// Fish Acceleration.
        /// </summary>
        private float _FishAcceleration;
        
        /// <summary>
        /// Total Fish missed.
        /// </summary>
        private int _TotalFishMissed;

        /// <summary>
        /// Total Fish destroyed.
        /// </summary>
        private int _TotalFishDestroyed;

        /// <summary>
        /// Intiialises a new instance of the FishHuntFishController class.
        /// </summary>
        /// <param name="gameScene">Game Scene.</param>
        /// <param name="content">Content Locator.</param>
        /// <param name="fishLayer">Fish Layer.</param>
        /// <param name="minFrequency">Minimum Frequency.</param>
        /// <param name="maxFrequency">Maximum Frequency.</param>
        public FishHuntFishController(IGameScene gameScene, ContentManager content, SceneLayer fishLayer, float minFrequency, float maxFrequency)
        {
            this._GameScene = gameScene;
            this._Content = content;
            this._FishLayer = fishLayer;
            this._MinFrequency = minFrequency;
            this._MaxFrequency = maxFrequency;
            // There is one timer per side, and its array index is passed to FireFish as the side
            // (0 left, 1 right). Only timer 0 gets a random start; timer 1 starts at zero, so the
            // right side fires on the first Update.
            this._Timer = new float[2];
            this._Timer[0] = RandomHelper.NextFloat(this._MinFrequency, this._MaxFrequency);
            this._WaveNumber = 0;
            // Launch speed in ResetFish is this value times 128, so the starting speed is 256.
            // Update raises it by ten percent on even waves, up to 4.5 (576).
            this._FishAcceleration = 2f;
            this._TotalFishDestroyed = 0;
            this._TotalFishMissed = 0;
            // This must come after _GameScene and _Content are set, because CreateFish uses both.
            this.Assemble();
        }

        #region Properties

        /// <summary>
        /// Gets the Fish.
        /// </summary>
        public Fish[] Fishes
        {
            get { return this._Fishes; }
        }

        /// <summary>
        /// Gets the Gold Fish.
        /// </summary>
        public Fish GoldFish
        {
            // This mode has no gold fish, so this always returns null.
            get { return null; }
        }

        /// <summary>
        /// Gets the total Fish missed.
        /// </summary>
        public int TotalFishMissed
        {
            get { return this._TotalFishMissed; }
        }

        /// <summary>
        /// Gets the total Fish destroyed.
        /// </summary>
        public int TotalFishDestroyed
        {
            get { return this._TotalFishDestroyed; }
        }
        #endregion

        /// <summary>
        /// Assembles the fish.
        /// </summary>
        private void Assemble()
        {
            // The pool is never grown or rebuilt; fish are reused by disabling and re-enabling
            // them.
            this._Fishes = new Fish[MaxFish];
            for (int index = 0; index < this._Fishes.Length; index++)
            {
                // Cycles through the standard IDs, so with four IDs the slots 6 to 11 get IDs 2,
                // 3, 0, 1, 2, 3. If the ID list is empty, the modulo throws.
                int idIndex = WrapIndex(index, GameData.Instance.StandardFishIDS.Count);
                if (index < MaxBoomers)
                {
                    // Boomers get only the Boom state, the Warning animation and ImmediateBoom, so
                    // a bubble hit sets them off.
                    this._Fishes[index] = this.CreateFish("Boomer", PhysicsIDS.Fish, 0f, true); //0 to 5, Boomers.
                    this._Fishes[index].PELRIVIKFish.Sprite2D.AnimationComponent.SetAnimation("Warning");
                    this._Fishes[index].ImplementedStates = FishBehaviour.Boom;
                    this._Fishes[index].ImmediateBoom = true;
                }
                else
                {
                    this._Fishes[index] = this.CreateFish(GameData.Instance.StandardFishIDS[idIndex], PhysicsIDS.Fish, 0f, true); //6 to 11, Standard Fish.
                    this._Fishes[index].ImplementedStates = FishBehaviour.None;
                }
                // Every fish starts disabled, and that is what GetNextFishIndex looks for when
                // choosing one to fire.
                this._Fishes[index].Disable();
                this._Fishes[index].PELRIVIKFish.PhysicsObject2D.Resting = false;
                this._Fishes[index].PELRIVIKFish.PhysicsObject2D.MaxVelocity = 2.5e+07f;
            }
        }

        /// <summary>
        /// A non-negative index wraps by modulo (for example 9 with max 4 gives 1), and a negative
        /// one wraps its absolute value (-3 with max 4 gives 3).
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

        private Fish CreateFish(string ID, PhysicsIDS physicsID, float squareForceRadius, bool noPollution)
        {
            FishDefinition fishDef = GameData.Instance.FishDefinitions[ID];
            // At night the word Day in the definition's resource group is swapped for Night, so a
            // matching night resource set is loaded.
            string resourceGroup = SaveData.Instance.IsNight() ? fishDef.ResourceGroup.Replace("Day", "Night") : fishDef.ResourceGroup;
            ResourceManager rs = this._Content.Load<ResourceManager>("Res_" + resourceGroup);
            Fish f = new Fish(this._GameScene, this, ID, fishDef, physicsID, squareForceRadius, rs, true);
            //PELRIVIKFish initiallzed in Fish constructor.
            f.NoPollution = noPollution;
            // The fish joins the physics system once, here; it is added to the scene layer only on
            // each launch in ResetFish.
            this._GameScene.Physics.AddObject(f.PELRIVIKFish);
            return f;
        }

        /// <summary>
        /// Returns a random disabled fish whose IsSpecial flag equals the request, or -1 if there
        /// is none. The first pass counts matches, and the second returns the match whose one-based
        /// position equals lucky. For example, with three matches and lucky 2 it returns the second
        /// match.
        /// </summary>
        private int GetNextFishIndex(bool special)
        {
            int specialMatches = 0;
            for (int index = 0; index < this._Fishes.Length; index++)
            {
                if (!this._Fishes[index].PELRIVIKFish.Enabled && this._Fishes[index].Definition.IsSpecial == special)
                {
                    specialMatches++;
                }
            }
            if (specialMatches > 0)
            {
                int lucky = RandomHelper.NextInt(specialMatches) + 1;
                int matchCount = 0;
                for (int index = 0; index < this._Fishes.Length; index++)
                {
                    if (!this._Fishes[index].PELRIVIKFish.Enabled && this._Fishes[index].Definition.IsSpecial == special)
                    {
                        matchCount++;
                        if (matchCount == lucky)
                        {
                            return index;
                        }
                    }
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Fires a Random Item.
        /// </summary>
        /// <param name="side">Left or Right Side only.</param>
        private void FireFish(int side)
        {
            bool special = false;
            // Special fish are possible only from wave 4, reached after four fifteen-second
            // increments, and only when the 0 to 100 draw exceeds 80.
            if (this._WaveNumber > 3 && RandomHelper.NextFloat(0f, 100f) > 80f)
            {
                special = true;
            }
            int fishIndex = this.GetNextFishIndex(special);
            // When every fish of the chosen kind is in flight, nothing launches this time, but the
            // caller still reschedules its timer.
            if (fishIndex >= 0)
            {
                this.ResetFish(this._Fishes[fishIndex], side);
            }
        }

        /// <summary>
        /// Resets a fish.
        /// </summary>
        /// <param name="fish">Fish to Reset.</param>
        /// <param name="side">Side Triggered.</param>
        private void ResetFish(Fish fish, int side)
        {
            fish.Reset();
            Vector2 pos = Vector2.Zero;
            Vector2 vel = Vector2.Zero;
            // min and max keep the spawn height inside the screen by the fish's bound extent at
            // both top and bottom.
            float min = (fish.PELRIVIKFish.BoundingShape.Bounds.Height) + fish.PELRIVIKFish.BoundingShape.Bounds.Y;
            float max = PELRIVIKGlobal.Resolution.Y - ((fish.PELRIVIKFish.BoundingShape.Bounds.Height) + fish.PELRIVIKFish.BoundingShape.Bounds.Y);
            float yPos = RandomHelper.NextFloat(min, max);
            // exp falls from near 1 at the smallest y to 0 at max, because max equals Resolution.Y
            // minus min.
            float exp = 1f - Math.Min(1f, yPos / (PELRIVIKGlobal.Resolution.Y - min));
            float angle = 0f;
            if (side == 0)
            {
                pos = new Vector2(-fish.PELRIVIKFish.BoundingShape.Bounds.Width, yPos);
                // Left launches aim between -15 and -49 degrees at exp 0, and between 0 and 15
                // degrees at exp 1. At exp 0.5 the range is -7.5 to -17 degrees.
                float minA = -15f + (15f * exp);
                float maxA = -49f + (64f * exp);
                angle = RandomHelper.NextFloat(minA, maxA);
            }
            else
            {
                pos = new Vector2(PELRIVIKGlobal.Resolution.X + fish.PELRIVIKFish.BoundingShape.Bounds.Width, yPos);
                // Right launches mirror the left: 195 to 229 degrees at exp 0, and 165 to 180
                // degrees at exp 1, so the fish always head in the negative X direction.
                float minA = 195f - (30f * exp);
                float maxA = 229f - (49f * exp);
                angle = RandomHelper.NextFloat(minA, maxA);
            }
            fish.PELRIVIKFish.Transform2D.Position = pos;
            angle = MathHelper.ToRadians(angle);
            vel = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * (this._FishAcceleration * 128f);

            // The fish is enabled before the impulse is applied and is marked inactive and
            // stopped. It is added to the layer each launch and removed again in FishDestroyed or
            // when Update finds it out of bounds.
            fish.Enable();
            fish.Active = false;
            fish.Stopped = true;
            fish.PELRIVIKFish.PhysicsObject2D.ApplyImpulse(vel);
            this._FishLayer.AddObject(fish.PELRIVIKFish);
        }

        /// <summary>
        /// Not used.
        /// </summary>
        /// <param name="position">Position to activate from.</param>
        public void ActivateSwarmersPosition(Vector2 position)
        {
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void ActivateGoldFish()
        {
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void DisableGoldfish()
        {
        }

        /// <summary>
        /// Plays a sound associated with an action being carried out
        /// by the fish system.
        /// </summary>
        /// <param name="fish">Fish to play the sound.</param>
        /// <param name="hit">
        /// Whether the sound to play corresponds to 
        /// a FishHit or FishDie event.
        /// </param>
        public void PlayFishSound(Fish fish, bool hit)
        {
            string resourceID = string.Empty;
            // Hit sounds play only for fish heavier than weight 1, split evenly between two clips.
            // A hit on a lighter fish leaves resourceID empty, so no sound plays.
            if (hit && (fish.Definition.Weight > 1))
            {
                if (RandomHelper.NextInt(100) >= 50)
                {
                    resourceID = "FishHit1";
                }
                else
                {
                    resourceID = "FishHit2";
                }
            }
            if (!hit)
            {
                // Each third of the 0 to 300 range picks one of three death clips.
                int lucky = RandomHelper.NextInt(300);
                if (lucky < 100)
                {
                    resourceID = "FishDie1";
                }
                else if (lucky < 200)
                {
                    resourceID = "FishDie2";
                }
                else
                {
                    resourceID = "FishDie3";
                }
            }
            if (!(string.IsNullOrEmpty(resourceID)))
            {
                this._GameScene.PlaySound(resourceID);
            }
        }

        /// <summary>
        /// Checks if a fish was hit.
        /// </summary>
        /// <param name="bub">Bubble to check against.</param>
        /// <param name="fishCount">Fish count to increment.</param>
        /// <returns>
        /// Score achieved.
        /// </returns>
        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            int gainedScore = 0;
            for (int index = 0; index < this._Fishes.Length; index++)
            {
                // Only enabled fish still at their initial health are tested, so a fish already
                // damaged by a hit is skipped on later bubbles.
                if (this._Fishes[index] != null && this._Fishes[index].PELRIVIKFish.Enabled &&
                    this._Fishes[index].UnitHealth == this._Fishes[index].Definition.InitialHealthUnit)
                {
                    if (!this._Fishes[index].Definition.IsSpecial)
                    {
                        // A positive score counts as a kill: it raises both the caller's fishCount
                        // through ref and the running total.
                        int score = (int)this._Fishes[index].Hit(bub, Global.FastHitMultiplier);
                        gainedScore += score;
                        if (score > 0)
                        {
                            fishCount++;
                            this._TotalFishDestroyed++;
                        }
                    }
                    else
                    {
                        //Special Fish.
                        if ((this._Fishes[index].ImplementedStates & FishBehaviour.Boom) == FishBehaviour.Boom)
                        {
                            // Special Boom fish add no score; a result of -1 activates the fish
                            // and switches it into its Boom behaviour.
                            double score = this._Fishes[index].Hit(bub, 1f, true);
                            if (score == -1f)
                            {
                                this._Fishes[index].Active = true;
                                this._Fishes[index].ChangeBehaviour(FishBehaviour.Boom);
                            }
                        }
                    }
                }
            }
            return gainedScore;
        }

        /// <summary>
        /// Fish killed.
        /// </summary>
        /// <param name="fish">Fish Destroyed.</param>
        public void FishDestroyed(Fish fish)
        {
            // This only removes the fish from the layer; it does not disable it.
            this._FishLayer.RemoveObject(fish.PELRIVIKFish);
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="dt">Delta Time.</param>
        public void Update(float dt)
        {
            //Generate Fish
            for (int index = 0; index < this._Timer.Length; index++)
            {
                // Adding a new interval, instead of assigning it, carries any overshoot forward.
                // For example, a timer at -0.1 with a draw of 2 becomes 1.9. At most one fish per
                // side fires in each Update, however large dt is.
                this._Timer[index] -= dt;
                if (this._Timer[index] <= 0)
                {
                    FireFish(index);
                    this._Timer[index] += RandomHelper.NextFloat(this._MinFrequency, this._MaxFrequency);
                }
            }
            //Update Fish Collection.
            for (int index = 0; index < this._Fishes.Length; index++)
            {
                if (this._Fishes[index] != null)
                {
                    this._Fishes[index].Update(dt);
                    // Only undamaged fish are retired here; damaged ones stay for Fish.Update to
                    // handle.
                    if (this._Fishes[index].PELRIVIKFish.Enabled && this._Fishes[index].UnitHealth == this._Fishes[index].Definition.InitialHealthUnit &&
                        this._Fishes[index].OutOfBounds())
                    {
                        // Boomers leaving the screen cost nothing, while any other escaped fish
                        // raises pollution and counts as a miss.
                        if ((this._Fishes[index].ImplementedStates & FishBehaviour.Boom) != FishBehaviour.Boom)
                        {
                            this._GameScene.ChangePollutionLevel(0.025f, 1f);
                            this._TotalFishMissed++;
                        }
                        this._Fishes[index].Disable();
                        this._FishLayer.RemoveObject(this._Fishes[index].PELRIVIKFish);
                    }
                }
            }
            //Increment Frequency
            this._FrequencyTimer += dt;
            if (this._FrequencyTimer >= FrequencyIncreaseTime)
            {
                // Both interval bounds shrink by ten percent per wave, down to floors of 0.75 and
                // 1.5 seconds. For example, a maximum of 3 becomes 2.7, then 2.43.
                this._MinFrequency = Math.Max(0.75f, this._MinFrequency * FrequencyMultiplier);
                this._MaxFrequency = Math.Max(1.5f, this._MaxFrequency * FrequencyMultiplier);
                this._WaveNumber++;
                if ((this._WaveNumber % 2) == 0)
                {
                    // This cast requires the scene to be a FishHuntGameScene. On even waves
                    // gravity grows by ten percent, up to 320.
                    float gravity = Math.Min(320f, ((FishHuntGameScene)this._GameScene).GravityComponent.Gravity.Y * GravityMultiplier);
                    this._FishAcceleration = Math.Min(4.5f, this._FishAcceleration * AccelMultiplier);
                    ((FishHuntGameScene)this._GameScene).GravityComponent.Gravity = new Vector2(0f, gravity);
                }
                // Subtracting the period, instead of resetting to zero, keeps leftover time, so
                // waves stay on a fifteen-second rhythm.
                this._FrequencyTimer -= FrequencyIncreaseTime;
            }
        }
    }
}
