/*
 * Serializable data-contract record for one 2D animation: offset, cell size, column and frame
 * counts, frame rate, loop mode, key frame and a status-event flag.
 */
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;

namespace VallaTo.Common
{
    [DataContract()]
    public class Animation2DDefinition
    { 
        [DataMember()]
        public Vector2 Offset;
        [DataMember()]
        public int CellWidth;
        [DataMember()]
        public int CellHeight;
        [DataMember()]
        public int Columns;
        [DataMember()]
        public int Frames;
        [DataMember()]
        public int FPS;
        [DataMember()]
        public LoopBehaviour LoopBehaviour;
        /// <summary>
        /// Starts at -1 until assigned.
        /// </summary>
        [DataMember()]
        public int KeyFrame = -1;
        [DataMember()]
        public bool RaiseStatusEvent;
    }
}
