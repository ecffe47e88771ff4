using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using VallaTo.Common;
using VallaTo.SceneManagement;
using System.Runtime.Serialization;

namespace JalvoTra.Core
{
    /// <summary>
    /// Represents a game stat.
    /// </summary>
    /// <remarks>
    /// The stats are designed to vary with each game level. Stats are essentially variables that affect gameplay.
    /// </remarks>
    [DataContract]
    public struct GameStat
    {
        #region Properties

        /// <summary>
        /// Name of the stat to affect.
        /// </summary>
        /// <remarks>
        /// The stats are retrieved by an enum and as such are strongly typed.
        /// </remarks>
        [DataMember]
        public StatNames StatName;

        /// <summary>
        /// Lowest level for which the stat applies.
        /// </summary>
        [DataMember]
        public int MinLevel;

        /// <summary>
        /// Base value of the stat, i.e. the starting value.
        /// </summary>
        [DataMember]
        public float BaseValue;

        /// <summary>
        /// Increment the level of the stat by the specifed value.
        /// </summary>
        [DataMember]
        public float IncrementLevel;

        /// <summary>
        /// Increment/decrement the value at each increment level by the specified value.
        /// </summary>
        [DataMember]
        public float IncrementValue;

        /// <summary>
        /// Maximum value at which to cap the stat.
        /// </summary>
        [DataMember]
        public float MaxValue;

        #endregion

        #region CTOR

        /// <summary>
        /// Initialise a new instance of a GameStat.
        /// </summary>
        /// <param name="statName">Name of the stat to affect.</param>
        /// <param name="baseValue">Starting base value.</param>
        /// <param name="incrementLevel">Amount to increment the level by.</param>
        /// <param name="incrementValue">Amount to increment the value by.</param>
        /// <param name="maxValue">Maximum allowed value.</param>
        public GameStat(StatNames statName,
                        float baseValue,
                        float incrementLevel,
                        float incrementValue,
                        float maxValue)
        {
            // The shorter constructor makes the stat apply from level 1 onwards.
            this.MinLevel = 1;
            this.StatName = statName;
            this.BaseValue = baseValue;
            this.IncrementLevel = incrementLevel;
            this.IncrementValue = incrementValue;
            this.MaxValue = maxValue;
        }

        /// <summary>
        /// Initialise a new instance of a GameStat.
        /// </summary>
        /// <param name="statName">Name of the stat to affect.</param>
        /// <param name="minLevel">Level to start applying stat at.</param>
        /// <param name="baseValue">Starting base value.</param>
        /// <param name="incrementLevel">Amount to increment the level by.</param>
        /// <param name="incrementValue">Amount to increment the value by.</param>
        /// <param name="maxValue">Maximum allowed value.</param>
        public GameStat(StatNames statName,
                        int minLevel,                        
                        float baseValue,
                        float incrementLevel,
                        float incrementValue,
                        float maxValue) :
                        this(statName, 
                        baseValue,
                        incrementLevel,
                        incrementValue,
                        maxValue)
        {
            // The chained constructor sets MinLevel to 1 first, then this line replaces it with
            // the given value.
            this.MinLevel = minLevel;
        }

        #endregion
    }   
}
