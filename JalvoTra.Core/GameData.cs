/*
 * Holds the game's balancing data as one shared instance: pollution and timing constants, fish
 * definitions keyed by name, and per-mode statistic tables. The instance is either created lazily
 * by Instance, with every field left at its default, or installed through SetInstance, which then
 * derives the list of non-special fish names and shuffles the scenery order. SetupInitialGameData
 * fills in built-in values, and ToXnaXml writes the current object out as XNA intermediate XML,
 * leaving out the derived fields. The scenery order is a random permutation of a fixed list of ten
 * names, rebuilt on each ShuffleScenery call.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public sealed class GameData
    {
        /// <summary>
        /// Backing field for Instance; volatile so that a thread skipping the lock reads the
        /// reference another thread wrote rather than a cached null.
        /// </summary>
        private static volatile GameData instance;

        /// <summary>
        /// Lock object that serialises first creation of the instance in Instance.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Derived from FishDefinitions by SetupStandardIDS, so both data-contract and XNA content
        /// serialisation skip it.
        /// </summary>
        [IgnoreDataMember, ContentSerializerIgnore] 
        public List<string> StandardFishIDS; // List explicitly declared standard fish types (not special fish types)

        /// <summary>
        /// Scalar balancing values; DataMember marks them for data-contract serialisation, and as
        /// public fields they are also written by ToXnaXml.
        /// </summary>
        [DataMember] 
        public float BaseBlastPower;

        [DataMember] 
        public float PollutionHit;

        [DataMember] 
        public float PollutionCapacity;

        [DataMember] 
        public float BoomerWarningTime;

        [DataMember] 
        public float BoomTime;

        [DataMember]
        public float InflationTime;

        /// <summary>
        /// Keyed by fish name. SetupStandardIDS enumerates it, so it must be non-null before
        /// SetInstance is called, or the foreach throws.
        /// </summary>
        [DataMember] 
        public Dictionary<string, FishDefinition> FishDefinitions;

        /// <summary>
        /// Statistic tables per game mode, each keyed by StatNames.
        /// </summary>
        [DataMember]
        public Dictionary<GameType, Dictionary<StatNames, GameStat>> GameStats;


        /// <summary>
        /// Kept for data contracts but skipped by XNA content serialisation, since ShuffleScenery
        /// rebuilds it from SceneryLevels.
        /// </summary>
        [DataMember, ContentSerializerIgnore]
        public string[] SceneryNames;

        /// <summary>
        /// Fixed source list for ShuffleScenery; being static it is not part of the serialised
        /// object data.
        /// </summary>
        static string[] SceneryLevels =
            {
                "Coral1",
                "Coral2",
                "Shipwreck1",
                "Shipwreck2",
                "Ancient1",
                "Ancient2",
                "Undersea1",
                "Undersea2",
                "Industrial1",
                "Industrial2"
            };

        public static GameData Instance
        {
            get
            {
                // First, unlocked test of the double-checked pattern: once the instance exists,
                // callers return without taking the lock.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Second test inside the lock stops two threads that both saw null from
                        // each creating an instance.
                        if (instance == null)
                            instance = new GameData();
                    }
                }

                return instance;
            }
        }

        
        /// <summary>
        /// Leaves every field at its default, so an instance made by Instance has zero constants
        /// and null tables until they are assigned.
        /// </summary>
        public GameData()
        { }
        
        /// <summary>
        /// Each call builds new dictionaries rather than adding to existing ones, so calling it
        /// twice does not hit duplicate-key errors.
        /// </summary>
        private void SetupInitialGameData()
        {
            //
            // Initial Game Stats and Balancing
            //
            BaseBlastPower = 40f;
            PollutionHit = 0.0125f;
            PollutionCapacity = 300f;
            BoomerWarningTime = 4f;
            BoomTime = 8f;
            InflationTime = 7f;

            //
            // Create Fish Definitions
            //
            FishDefinitions = new Dictionary<string, FishDefinition>();
            // Dictionary.Add throws on a repeated key, so every fish name must be unique. The six
            // coloured fish leave IsSpecial at its default false, which makes them the standard
            // fish that SetupStandardIDS collects.
            FishDefinitions.Add("Blue1",new FishDefinition() {ResourceGroup = "DayFish",TextureID = "Fish",RegionID = "Blue1",Health = 150,InitialHealthUnit = 1.0f,Behaviours = FishBehaviour.Curious | FishBehaviour.AvoidBubblesWhenHealthLow, MinVelocityImpulse = 2500.0f,VelocityImpulse = 310.0f, PollutionTime = 2.0f, PollutionModifier = 0.5f, MinScale = new Vector2(0.5f, 0.5f), Colour = BubbleColour.Blue, Weight = 1});
            FishDefinitions.Add("Green1", new FishDefinition() {ResourceGroup = "DayFish", TextureID = "Fish", RegionID = "Green1", Health = 150, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.Curious | FishBehaviour.AvoidBubblesWhenHealthLow, MinVelocityImpulse = 8100.0f, VelocityImpulse = 300.0f, PollutionTime = 2.0f, PollutionModifier = 0.5f, MinScale = new Vector2(0.5f, 0.5f), Colour = BubbleColour.Green, Weight = 1 });
            FishDefinitions.Add("Red1", new FishDefinition() {ResourceGroup = "DayFish", TextureID = "Fish", RegionID = "Red1", Health = 150, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.Curious | FishBehaviour.AvoidBubblesWhenHealthLow, MinVelocityImpulse = 3200.0f, VelocityImpulse = 240.0f, PollutionTime = 2.0f, PollutionModifier = 0.5f, MinScale = new Vector2(0.5f, 0.5f), Colour = BubbleColour.Red, Weight = 1 });
            FishDefinitions.Add("Red2", new FishDefinition() {ResourceGroup = "DayFish", TextureID = "Fish", RegionID = "Red2", Health = 150, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.Curious | FishBehaviour.AvoidBubblesWhenHealthLow, MinVelocityImpulse = 6000.0f, VelocityImpulse = 280.0f, PollutionTime = 2.0f, PollutionModifier = 0.5f, MinScale = new Vector2(0.5f, 0.5f), Colour = BubbleColour.Red, Weight = 1 });
            FishDefinitions.Add("Yellow1", new FishDefinition() { ResourceGroup = "DayFish", TextureID = "Fish", RegionID = "Yellow1", Health = 150, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.Curious | FishBehaviour.AvoidBubblesWhenHealthLow, MinVelocityImpulse = 4000.0f, VelocityImpulse = 250.0f, PollutionTime = 2.0f, PollutionModifier = 0.5f, MinScale = new Vector2(0.5f, 0.5f), Colour = BubbleColour.Yellow, Weight = 1 });
            FishDefinitions.Add("Yellow2", new FishDefinition() {ResourceGroup = "DayFish", TextureID = "Fish", RegionID = "Yellow2", Health = 150, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.Curious | FishBehaviour.AvoidBubblesWhenHealthLow, MinVelocityImpulse = 4000.0f, VelocityImpulse = 270.0f, PollutionTime = 2.0f, PollutionModifier = 0.5f, MinScale = new Vector2(0.5f, 0.5f), Colour = BubbleColour.Yellow, Weight = 1 });
            // Goldfish uses the same resource group and texture as the coloured fish but is marked
            // IsSpecial, so it is excluded from StandardFishIDS; its pollution time and modifier
            // are zero.
            FishDefinitions.Add("Goldfish", new FishDefinition() { ResourceGroup = "DayFish", TextureID = "Fish", RegionID = "Goldfish", Health = 150, InitialHealthUnit = 0.65f, Behaviours = FishBehaviour.CleanPollution, MinVelocityImpulse = 7000.0f, VelocityImpulse = 150.0f, PollutionTime = 0, PollutionModifier = 0, MinScale = new Vector2(0.35f, 0.35f), Colour = BubbleColour.Neutral, IsSpecial = true, Weight = 1 });
            // The remaining definitions use the DaySpecialFish group and SpecialFish texture; the
            // two bosses carry Weight 3, Boomer, Inflater and Swarmer Weight 2, and the rest 1.
            FishDefinitions.Add("GreenBoss", new FishDefinition() { ResourceGroup = "DaySpecialFish", TextureID = "SpecialFish", RegionID = "GreenBoss", Health = 200, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.ChaseOtherFish | FishBehaviour.AvoidBubblesWhenHealthLow, MinVelocityImpulse = 6400.0f, VelocityImpulse = 280.0f, PollutionTime = 3.0f, PollutionModifier = 1.0f, MinScale = new Vector2(0.35f, 0.35f), Colour = BubbleColour.Green, IsSpecial = true, Weight = 3 });
            FishDefinitions.Add("BlueBoss", new FishDefinition() { ResourceGroup = "DaySpecialFish", TextureID = "SpecialFish", RegionID = "BlueBoss", Health = 300, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.ChaseOtherFish | FishBehaviour.AvoidBubblesWhenHealthLow, MinVelocityImpulse = 5400.0f, VelocityImpulse = 200.0f, PollutionTime = 2.5f, PollutionModifier = 1.0f, MinScale = new Vector2(0.35f, 0.35f), Colour = BubbleColour.Blue, IsSpecial = true, Weight = 3 });
            FishDefinitions.Add("Grubber", new FishDefinition() { ResourceGroup = "DaySpecialFish", TextureID = "SpecialFish", RegionID = "Grubber", Health = 50, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.BurstBubbles, MinVelocityImpulse = 8100.0f, VelocityImpulse = 320.0f, PollutionTime = 0, PollutionModifier = 0, MinScale = new Vector2(0.5f, 0.5f), Colour = BubbleColour.Neutral, IsSpecial = true, Weight = 1 });
            FishDefinitions.Add("Feeder", new FishDefinition() { ResourceGroup = "DaySpecialFish", TextureID = "SpecialFish", RegionID = "Feeder", Health = 50, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.Combine, MinVelocityImpulse = 6100.0f, VelocityImpulse = 270.0f, PollutionTime = 0, PollutionModifier = 0, MinScale = new Vector2(0.5f, 0.5f), Colour = BubbleColour.Neutral, IsSpecial = true, Weight = 1 });
            FishDefinitions.Add("Boomer", new FishDefinition() { ResourceGroup = "DaySpecialFish", TextureID = "SpecialFish", RegionID = "Boomer", Health = 150, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.Boom, MinVelocityImpulse = 4000.0f, VelocityImpulse = 320.0f, PollutionTime = 0, PollutionModifier = 0, MinScale = new Vector2(0.35f, 0.35f), Colour = BubbleColour.Neutral, IsSpecial = true, Weight = 2 });
            // Behaviour flags combine with |, so Inflater both avoids bubbles at low health and
            // inflates.
            FishDefinitions.Add("Inflater", new FishDefinition() { ResourceGroup = "DaySpecialFish", TextureID = "SpecialFish", RegionID = "Inflater", Health = 200, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.AvoidBubblesWhenHealthLow | FishBehaviour.Inflate, MinVelocityImpulse = 10000.0f, VelocityImpulse = 400.0f, PollutionTime = 3.0f, PollutionModifier = 1.5f, MinScale = new Vector2(0.35f, 0.35f), Colour = BubbleColour.Neutral, IsSpecial = true, Weight = 2 });
            FishDefinitions.Add("Swarmer", new FishDefinition() { ResourceGroup = "DaySpecialFish", TextureID = "SpecialFish", RegionID = "Swarmer", Health = 100, InitialHealthUnit = 1.0f, Behaviours = FishBehaviour.Swarm, MinVelocityImpulse = 7000f, VelocityImpulse = 200.0f, PollutionTime = 5.0f, PollutionModifier = 1.0f, MinScale = new Vector2(0.35f, 0.35f), Colour = BubbleColour.Neutral, IsSpecial = true, Weight = 2 });

            //
            // Create Game Stats
            //
            GameStats = new Dictionary<GameType, Dictionary<StatNames, GameStat>>();

            // Endurance
            Dictionary<StatNames, GameStat> enduranceStats = new Dictionary<StatNames, GameStat>();
            enduranceStats.Add(StatNames.BubbleRegenTime, new GameStat(StatNames.BubbleRegenTime, 0.5f, 20.0f, 0.25f, 3.0f));
            enduranceStats.Add(StatNames.PollutionMultiplier, new GameStat(StatNames.PollutionMultiplier, 1.0f, 5.0f, 0.2f, 2.5f));
            enduranceStats.Add(StatNames.HealthMultiplier, new GameStat(StatNames.HealthMultiplier, 1.0f, 5.0f, 0.01f, 2.0f));
            enduranceStats.Add(StatNames.FishTotal, new GameStat(StatNames.FishTotal, 1, 5.0f, 1.0f, 1.0f, 30.0f));
            enduranceStats.Add(StatNames.MaxCleanerFish, new GameStat(StatNames.MaxCleanerFish, 3.0f, 3.0f, -1.0f, 1.0f));
            enduranceStats.Add(StatNames.MaxFishOnScreen, new GameStat(StatNames.MaxFishOnScreen, 1, 3.0f, 2.0f, 1.0f, 8.0f));
            enduranceStats.Add(StatNames.InflatersInLevel, new GameStat(StatNames.InflatersInLevel, 5, 1.0f, 5.0f, 1.0f, 5.0f));
            enduranceStats.Add(StatNames.FeedersInLevel, new GameStat(StatNames.FeedersInLevel, 7, 1.0f, 5.0f, 1.0f, 5.0f));
            enduranceStats.Add(StatNames.GrubbersInLevel, new GameStat(StatNames.GrubbersInLevel, 9, 1.0f, 5.0f, 1.0f, 5.0f));
            enduranceStats.Add(StatNames.BoomersInLevel, new GameStat(StatNames.BoomersInLevel, 10, 1.0f, 5.0f, 1.0f, 5.0f));
            enduranceStats.Add(StatNames.SwarmersInLevel, new GameStat(StatNames.SwarmersInLevel, 14, 1.0f, 5.0f, 1.0f, 3.0f));
            enduranceStats.Add(StatNames.GreenBossesInLevel, new GameStat(StatNames.GreenBossesInLevel, 5, 1.0f, 2.0f, 1.0f, 4.0f));
            enduranceStats.Add(StatNames.BlueBossesInLevel, new GameStat(StatNames.BlueBossesInLevel, 6, 1.0f, 2.0f, 1.0f, 4.0f));
            // The table is stored by reference, so later changes to enduranceStats would still
            // show through GameStats.
            GameStats.Add(GameType.Endurance, enduranceStats);

            // Fish Hook
            Dictionary<StatNames, GameStat> fishHookStats = new Dictionary<StatNames, GameStat>();
            fishHookStats.Add(StatNames.NumberActiveLanes, new GameStat(StatNames.NumberActiveLanes, 3.0f, 1.0f, 1f, 5.0f));	
            fishHookStats.Add(StatNames.NumberFishPerLane, new GameStat(StatNames.NumberFishPerLane, 2.0f, 1.0f, 1f, 7.0f));	
            fishHookStats.Add(StatNames.NumberBubblesRequired, new GameStat(StatNames.NumberBubblesRequired, 3.0f, 2.0f, 1f, 8.0f));	
            fishHookStats.Add(StatNames.LaneSpeedMultiplier, new GameStat(StatNames.LaneSpeedMultiplier, 2.0f, 2.0f, 0.125f, 2.0f));	
            fishHookStats.Add(StatNames.MaxUpDownFish, new GameStat(StatNames.MaxUpDownFish, 5, 1.0f, 2.0f, 1.0f, 8.0f));	
            fishHookStats.Add(StatNames.MaxOnOffFish, new GameStat(StatNames.MaxOnOffFish, 8, 1.0f, 2.0f, 1.0f, 8.0f));	
            fishHookStats.Add(StatNames.HookBubbleHitCount, new GameStat(StatNames.HookBubbleHitCount, 1, 4.0f, 2.0f, -1.0f, 2.0f));	
            fishHookStats.Add(StatNames.BubbleCollectionTime, new GameStat(StatNames.BubbleCollectionTime, 1, 24.0f, 1.0f, -1.0f, 8f));	
            fishHookStats.Add(StatNames.NumberWasteCanBubbles, new GameStat(StatNames.NumberWasteCanBubbles, 1, 1.0f, 3.0f, 1.0f, 3.0f));	
            fishHookStats.Add(StatNames.WasteCanSpeedMultiplier, new GameStat(StatNames.WasteCanSpeedMultiplier, 3, 0.5f, 3.0f, 0.25f, 1.25f));
            // Only Endurance and FishHook get tables here, so indexing GameStats with TimeAttack,
            // FishHunt or FishTank after this setup throws KeyNotFoundException.
            GameStats.Add(GameType.FishHook, fishHookStats);
        }

        /// <summary>
        /// Collects, in enumeration order, the key of every definition whose IsSpecial is false;
        /// with the built-in data that gives the six coloured fish. A fresh list is made on each
        /// call, so repeated calls do not duplicate names.
        /// </summary>
        private void SetupStandardIDS()
        {
            StandardFishIDS = new List<string>();
            foreach (KeyValuePair<string, FishDefinition> pair in FishDefinitions)
            {
                if (!pair.Value.IsSpecial)
                    StandardFishIDS.Add(pair.Key);
            }
        }


        /// <summary>
        /// Places the ten SceneryLevels names into SceneryNames in random order: for each name in
        /// turn it picks the n-th slot that is still empty.
        /// </summary>
        public void ShuffleScenery()
        {
            SceneryNames = new string[SceneryLevels.Length];
            int freeSlots = SceneryNames.Length;
            int i = 0;
            while (i < SceneryNames.Length)
            {
                // randomSlot counts from 1 among the empty slots; if NextInt returns 0 the name
                // goes into the first empty slot.
                int randomSlot = RandomHelper.NextInt(0, freeSlots) + 1;
                int count = 0;
                // Scans left to right counting null or empty entries, skipping filled slots, which
                // hold non-empty names. Example: after Coral1, Coral2 and Shipwreck1 fill slots 0,
                // 4 and 5, a randomSlot of 2 puts Shipwreck2 into slot 2, the second empty one.
                for (int j = 0; j < SceneryNames.Length; j++)
                {
                    if (string.IsNullOrEmpty(SceneryNames[j]))
                        count++;

                    if (count == randomSlot)
                    {
                        SceneryNames[j] = SceneryLevels[i];
                        i++;
                        freeSlots--;
                        // Ends the scan once a slot is filled. If randomSlot exceeds the empty
                        // count, nothing matches, i stays unchanged and the while loop simply
                        // draws again.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Installs an externally built instance and then derives its state, so FishDefinitions
        /// must already be set because SetupStandardIDS reads it. A null argument is stored first
        /// and then fails at the first setup call.
        /// </summary>
        public static void SetInstance(GameData newInstance)
        {
            instance = newInstance;
            instance.SetupStandardIDS();
            instance.ShuffleScenery();
        }

        /// <summary>
        /// Serialises this object with XNA's IntermediateSerializer into an in-memory, indented
        /// UTF-8 XML document and returns it as a string; StandardFishIDS and SceneryNames are left
        /// out because of ContentSerializerIgnore.
        /// </summary>
        public string ToXnaXml()
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            XmlTextWriter xmlWriter = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
            xmlWriter.Formatting = Formatting.Indented;

            IntermediateSerializer.Serialize(xmlWriter, this, "simple");
            // Pushes the writer's buffered output into the stream; without it the text read back
            // could be cut short.
            xmlWriter.Flush();

            // Writing left the position at the end, so rewind or ReadToEnd would return an empty
            // string.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            System.IO.TextReader reader = new System.IO.StreamReader(stream);
            return reader.ReadToEnd();
        }
    }
}
