using Microsoft.Xna.Framework;
using System.Runtime.Serialization;

namespace JalvoTra.Core
{
    /// <summary>
    /// Class to represent an object positioning data contract
    /// </summary>
    [DataContract]
    public sealed class ObjectPositions
    {
        #region Serializable members

        /// <summary>
        /// Use background objects instead of object positions
        /// </summary>
        [DataMember]
        public bool BG;

        /// <summary>
        /// Default position
        /// </summary>
        [DataMember]
        public Vector2 Position;

        /// <summary>
        /// Use object region IDs instead of default values
        /// </summary>
        [DataMember]
        public string[] ObjectRegions;

        #endregion

        #region Constructors

        /// <summary>
        /// Public constructor
        /// </summary>
        public ObjectPositions()
        {
        }

        #endregion
    }
}
