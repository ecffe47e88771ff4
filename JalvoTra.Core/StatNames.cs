namespace JalvoTra.Core
{
    /// <summary>
    /// Enumeration that declares all of the statistics values.
    /// </summary>
    public enum StatNames
    {
        #region Endurance

        /// <summary>
        /// Standard game speed (no Speed Boost or Slow)
        /// </summary>
        BubbleRegenTime,

        /// <summary>
        /// Standard pollution meter hit speed.
        /// </summary>
        PollutionMultiplier,

        /// <summary>
        /// Initial Health.
        /// </summary>
        HealthMultiplier,

        /// <summary>
        /// Number of cleaner fish on screen.
        /// </summary>
        MaxCleanerFish,

        /// <summary>
        /// Max number of fish on screen.
        /// </summary>
        MaxFishOnScreen,

        /// <summary>
        /// In Endurance it uses the six-argument GameStat overload.
        /// </summary>
        FishTotal,

        /// <summary>
        /// The number a particular fish type is included in the scene for a given level.
        /// </summary>
        GrubbersInLevel,

        /// <summary>
        /// The number a particular fish type is included in the scene for a given level.
        /// </summary>
        InflatersInLevel,

        /// <summary>
        /// The number a particular fish type is included in the scene for a given level.
        /// </summary>
        FeedersInLevel,

        /// <summary>
        /// The number a particular fish type is included in the scene for a given level.
        /// </summary>
        SwarmersInLevel,

        /// <summary>
        /// The number a particular fish type is included in the scene for a given level.
        /// </summary>
        BoomersInLevel,

        /// <summary>
        /// The number a particular fish type is included in the scene for a given level.
        /// </summary>
        GreenBossesInLevel,

        /// <summary>
        /// The number a particular fish type is included in the scene for a given level.
        /// </summary>
        BlueBossesInLevel,

        #endregion

        #region FishHook

        /// <summary>
        /// The FishHook table adds NumberActiveLanes before this key, so declaration order does not
        /// matter for lookups.
        /// </summary>
        NumberFishPerLane,

        NumberActiveLanes,

        NumberBubblesRequired,

        LaneSpeedMultiplier,

        /// <summary>
        /// Max number of Up/Down fish on screen.
        /// </summary>
        MaxUpDownFish,

        /// <summary>
        /// In the FishHook table it uses the six-argument GameStat overload, like MaxUpDownFish.
        /// </summary>
        MaxOnOffFish,

        HookBubbleHitCount,

        BubbleCollectionTime,

        NumberWasteCanBubbles,

        /// <summary>
        /// The last FishHook stat. New stats appended here do not renumber earlier ones.
        /// </summary>
        WasteCanSpeedMultiplier,

        #endregion
    }
}
