/*
 * Holds the per-level tuning values for the current game as a lazily created singleton. Reset
 * reads the current level and game type from SaveData and walks every StatNames member. For each
 * member present in that game's GameStats table, it computes a value that rises or falls in steps
 * from a base value and is clamped at a limit. It stores that value in the matching property, or
 * zero when the level is below the stat's first level. It then zeroes the live fish counters and
 * derives SpecialFishTotal from the special-fish counts. Until Reset runs, every property holds
 * its default of zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public sealed class LevelData
    {
        /// <summary>
        /// volatile together with the lock in Instance gives double-checked creation: the lock is
        /// only taken while no instance exists yet.
        /// </summary>
        private static volatile LevelData instance;
        private static object syncRoot = new Object();

        public static LevelData Instance
        {
            get
            {
                if (instance == null)
                {
                    // The second null check inside the lock stops two threads that both saw null
                    // from each creating an instance.
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new LevelData();
                        }
                    }
                }

                return instance;
            }
        }
        // Properties
        public float BubbleRegenTime { get; private set; }
        /// <summary>
        /// These properties, like BubbleRegenTime above, can only be set by Reset.
        /// </summary>
        public float PollutionMultiplier { get; private set; }
        public float HealthMultiplier { get; private set; }
        public int MaxCleanerFish { get; private set; }
        public int MaxFishOnScreen { get; private set; }
        public int InflatersInLevel { get; private set; }
        public int FeedersInLevel { get; private set; }
        public int GrubbersInLevel { get; private set; }
        public int BoomersInLevel { get; private set; }
        public int SwarmersInLevel { get; private set; }
        public int GreenBossesInLevel { get; private set; }
        public int BlueBossesInLevel { get; private set; }
        /// <summary>
        /// From here down the setters are public, so other code can change these values; Reset
        /// overwrites the ones it has stats for.
        /// </summary>
        public int StandardFishTotal { get; set; }
        public int SpecialFishTotal { get; set; }
        /// <summary>
        /// Live counters, set to zero at the end of every Reset.
        /// </summary>
        public int ActiveStandardFishCount { get; set; }
        public int ActiveSpecialFishCount { get; set; }
        public int NumberFishPerLane { get; set; }
        public int NumberActiveLanes { get; set; }
        public int NumberBubblesRequired { get; set; }
        public float LaneSpeedMultiplier { get; set; }
        public int MaxUpDownFish { get; set; }
        public int MaxOnOffFish { get; set; }
        public int HookBubbleHitCount { get; set; }
        public float BubbleCollectionTime { get; set; }
        public int NumberWasteCanBubbles { get; set; }
        public float WasteCanSpeedMultiplier { get; set; }

        public void Reset()
        {
            // The level is read once, so every stat is computed for the same level. Stats missing
            // from the current game's table are skipped, and their properties keep the value left
            // by the previous Reset.
            int currentLvl = SaveData.Instance.GetLevel();

            // Go through data
            List<string> propNames = ReflectionHelper.GetNames(typeof(StatNames));
            for (int i = 0; i < propNames.Count; i++)
            {
                // Each name is parsed back into its StatNames value, ignoring case.
                StatNames name = (StatNames)Enum.Parse(typeof(StatNames), propNames[i], true);

                // The table for the current game type is looked up again on every pass.
                Dictionary<StatNames, GameStat> gameStats = GameData.Instance.GameStats[SaveData.Instance.CurrentGameType];

                if (gameStats.ContainsKey(name))
                {
                    // Get the game stat
                    GameStat gameStat = gameStats[name];
                    float value = 0.0f;

                    // A MaxValue below BaseValue marks a stat that falls with level, so MaxValue
                    // acts as a floor through Math.Max; otherwise it is a ceiling through
                    // Math.Min.
                    if (gameStat.MaxValue < gameStat.BaseValue)
                    {
                        // Steps are (level - MinLevel) / IncrementLevel, each worth
                        // IncrementValue; a negative IncrementValue makes the value fall. Example:
                        // level 9, MinLevel 3, IncrementLevel 2, IncrementValue -0.5, BaseValue 4,
                        // MaxValue 2 gives 6 / 2 = 3 steps, -1.5 + 4 = 2.5, and Max(2.5, 2) = 2.5.
                        float decValue = (currentLvl - gameStat.MinLevel) / (int)gameStat.IncrementLevel * gameStat.IncrementValue;

                        if (currentLvl >= gameStat.MinLevel)
                        {
                            decValue += gameStat.BaseValue;
                        }

                        value = Math.Max(decValue, gameStat.MaxValue);
                    }
                    else
                    {
                        // Rising case. Example: level 7, MinLevel 3, IncrementLevel 2,
                        // IncrementValue 0.5, BaseValue 1, MaxValue 3 gives 4 / 2 = 2 steps, 1 + 1
                        // = 2, and Min(2, 3) = 2; at level 15 it would be 1 + 3 = 4, clamped to 3.
                        float incValue = (currentLvl - gameStat.MinLevel) / (int)gameStat.IncrementLevel * gameStat.IncrementValue;

                        // BaseValue is only added once the stat's level is reached; below that
                        // level the result is replaced by zero further down.
                        if (currentLvl >= gameStat.MinLevel)
                        {
                            incValue += gameStat.BaseValue;
                        }

                        value = Math.Min(incValue, gameStat.MaxValue);
                    }

                    // From MinLevel on, the clamped value is stored; the (int) cast truncates
                    // integer stats toward zero, so 2.9 becomes 2.
                    if (currentLvl >= gameStat.MinLevel)
                    {
                        // Any StatNames value without a case here is computed but not stored.
                        switch (name)
                        {
                            case StatNames.BubbleRegenTime:
                                BubbleRegenTime = value;
                                break;
                            case StatNames.PollutionMultiplier:
                                PollutionMultiplier = value;
                                break;
                            case StatNames.HealthMultiplier:
                                HealthMultiplier = value;
                                break;
                            // FishTotal feeds StandardFishTotal; SpecialFishTotal is derived after
                            // the loop instead.
                            case StatNames.FishTotal:
                                StandardFishTotal = (int)value;
                                break;
                            case StatNames.MaxCleanerFish:
                                MaxCleanerFish = (int)value;
                                break;
                            case StatNames.MaxFishOnScreen:
                                MaxFishOnScreen = (int)value;
                                break;
                            case StatNames.BoomersInLevel:
                                BoomersInLevel = (int)value;
                                break;
                            case StatNames.FeedersInLevel:
                                FeedersInLevel = (int)value;
                                break;
                            case StatNames.GrubbersInLevel:
                                GrubbersInLevel = (int)value;
                                break;
                            case StatNames.InflatersInLevel:
                                InflatersInLevel = (int)value;
                                break;
                            case StatNames.SwarmersInLevel:
                                SwarmersInLevel = (int)value;
                                break;
                            case StatNames.GreenBossesInLevel:
                                GreenBossesInLevel = (int)value;
                                break;
                            case StatNames.BlueBossesInLevel:
                                BlueBossesInLevel = (int)value;
                                break;
                            case StatNames.NumberFishPerLane:
                                NumberFishPerLane = (int)value;
                                break;
                            case StatNames.NumberActiveLanes:
                                NumberActiveLanes = (int)value;
                                break;
                            case StatNames.NumberBubblesRequired:
                                NumberBubblesRequired = (int)value;
                                break;
                            case StatNames.LaneSpeedMultiplier:
                                LaneSpeedMultiplier = value;
                                break;
                            case StatNames.MaxUpDownFish:
                                MaxUpDownFish = (int)value;
                                break;
                            case StatNames.MaxOnOffFish:
                                MaxOnOffFish = (int)value;
                                break;
                            case StatNames.HookBubbleHitCount:
                                HookBubbleHitCount = (int)value;
                                break;
                            case StatNames.BubbleCollectionTime:
                                BubbleCollectionTime = value;
                                break;
                            case StatNames.NumberWasteCanBubbles:
                                NumberWasteCanBubbles = (int)value;
                                break;
                            case StatNames.WasteCanSpeedMultiplier:
                                WasteCanSpeedMultiplier = value;
                                break;
                        }
                    }
                    else
                    {
                        // Below MinLevel, the stat is switched off by storing zero in its
                        // property.
                        switch (name)
                        {
                            case StatNames.BubbleRegenTime:
                                BubbleRegenTime = 0f;
                                break;
                            case StatNames.PollutionMultiplier:
                                PollutionMultiplier = 0f;
                                break;
                            case StatNames.HealthMultiplier:
                                HealthMultiplier = 0f;
                                break;
                            case StatNames.FishTotal:
                                StandardFishTotal = 0;
                                break;
                            case StatNames.MaxCleanerFish:
                                MaxCleanerFish = 0;
                                break;
                            case StatNames.MaxFishOnScreen:
                                MaxFishOnScreen = 0;
                                break;
                            case StatNames.BoomersInLevel:
                                BoomersInLevel = 0;
                                break;
                            case StatNames.FeedersInLevel:
                                FeedersInLevel = 0;
                                break;
                            case StatNames.GrubbersInLevel:
                                GrubbersInLevel = 0;
                                break;
                            case StatNames.InflatersInLevel:
                                InflatersInLevel = 0;
                                break;
                            case StatNames.SwarmersInLevel:
                                SwarmersInLevel = 0;
                                break;
                            case StatNames.GreenBossesInLevel:
                                GreenBossesInLevel = 0;
                                break;
                            case StatNames.BlueBossesInLevel:
                                BlueBossesInLevel = 0;
                                break;
                            case StatNames.NumberFishPerLane:
                                NumberFishPerLane = 0;
                                break;
                            case StatNames.NumberActiveLanes:
                                NumberActiveLanes = 0;
                                break;
                            case StatNames.NumberBubblesRequired:
                                NumberBubblesRequired = 0;
                                break;
                            case StatNames.LaneSpeedMultiplier:
                                LaneSpeedMultiplier = 0f;
                                break;
                            case StatNames.MaxUpDownFish:
                                MaxUpDownFish = 0;
                                break;
                            case StatNames.MaxOnOffFish:
                                MaxOnOffFish = 0;
                                break;
                            case StatNames.HookBubbleHitCount:
                                HookBubbleHitCount = 0;
                                break;
                            case StatNames.BubbleCollectionTime:
                                BubbleCollectionTime = 0f;
                                break;
                            case StatNames.NumberWasteCanBubbles:
                                NumberWasteCanBubbles = 0;
                                break;
                            case StatNames.WasteCanSpeedMultiplier:
                                WasteCanSpeedMultiplier = 0f;
                                break;
                        }
                    }
                }
            }

            // Game Play Data
            ActiveStandardFishCount = 0;
            ActiveSpecialFishCount = 0;
            // Swarmers count three each. For example, 1 inflater, 2 feeders, 1 boomer, 2 swarmers
            // and 1 blue boss give 1 + 2 + 1 + 6 + 1 = 11.
            SpecialFishTotal = InflatersInLevel + FeedersInLevel + GrubbersInLevel + BoomersInLevel + SwarmersInLevel * 3 + GreenBossesInLevel + BlueBossesInLevel;
        }
    }
}
