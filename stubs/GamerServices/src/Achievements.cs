// Stand-in for the online gamer service (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. Only the achievements awarded through the local gamer are known here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The achievements a gamer's request returned.
    /// </summary>
    public class AchievementCollection : IEnumerable<Achievement>
    {
        private List<Achievement> _Achievements;

        internal AchievementCollection(List<Achievement> achievements)
        {
            _Achievements = achievements;
        }

        public int Count
        {
            get { return _Achievements.Count; }
        }

        public IEnumerator<Achievement> GetEnumerator()
        {
            return _Achievements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Achievements.GetEnumerator();
        }
    }

    /// <summary>
    /// An earned achievement. The stand-in knows only the key it was awarded under: the name is the
    /// key, and it has no description, no gamerscore and a blank picture.
    /// </summary>
    public class Achievement
    {
        /// <summary>
        /// Side of the square picture, in pixels.
        /// </summary>
        private const int PictureSize = 64;

        internal Achievement(string key)
        {
            Name = key;
            Description = String.Empty;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public int GamerScore { get; private set; }

        public bool IsEarned
        {
            get { return true; }
        }

        /// <summary>
        /// A blank white picture, as an uncompressed 24-bit bitmap file.
        /// </summary>
        public Stream GetPicture()
        {
            int rowSize = PictureSize * 3;
            int dataSize = rowSize * PictureSize;
            MemoryStream stream = new MemoryStream(54 + dataSize);
            BinaryWriter writer = new BinaryWriter(stream);
            // BITMAPFILEHEADER
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            writer.Write(54 + dataSize);
            writer.Write(0);
            writer.Write(54);
            // BITMAPINFOHEADER
            writer.Write(40);
            writer.Write(PictureSize);
            writer.Write(PictureSize);
            writer.Write((short)1);
            writer.Write((short)24);
            writer.Write(0);
            writer.Write(dataSize);
            writer.Write(2835);
            writer.Write(2835);
            writer.Write(0);
            writer.Write(0);
            for(int i = 0; i < dataSize; i++)
            {
                writer.Write((byte)0xFF);
            }
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
