// Stand-in for the online gamer service (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. The game's achievements are the service's configuration; the ones awarded through
// the local gamer are earned.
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
    /// One of the game's achievements. The name is its key; the configuration gives no gamerscore,
    /// and the picture is blank.
    /// </summary>
    public class Achievement
    {
        /// <summary>
        /// Side of the square picture, in pixels.
        /// </summary>
        private const int PictureSize = 64;

        /// <summary>
        /// The service's configuration of the game: each achievement's key and description, in the
        /// game's order (the AchievementNames members and their comments).
        /// </summary>
        internal static readonly string[,] Configured =
        {
            { "AbsoluteBeginner", "You made it through your very first level (the highest level if you've already played) on Normal Difficulty!" },
            { "Committed", "You played a 60 minute session of JalvoTra!" },
            { "RockTheSeaFloor", "You reached 180 minutes of play-time in total!" },
            { "MonstaSkills", "You made it through 9 levels (the highest level if you've already played) on Normal Difficulty!" },
            { "GoldfishRescue", "You saved the goldfish 5 times!" },
            { "Loner", "You played JalvoTra for 10 minutes without the herd!" },
            { "Terminator", "You used a boomer to reach a multiplier of 90 or more!" },
            { "Sharpshooter", "You shot a 30 multiplier in Fish Hunt mode!" },
            { "Survivor", "You collected 20 crosshairs in Fish Hunt mode!" },
            { "PointBreak", "You reached a multiplier of 100 or more with one bubble!" },
            { "CaptainHook", "You hooked a shield in Fish Hook mode!" },
            { "ControlFreak", "You cleared your first level in Fish Hook mode!" },
            { "HappyBirthday", "You played JalvoTra on a sweet day!" },
            { "PureGold", "You earned 20 bonus bubbles in any mode!" },
        };

        internal Achievement(string key, string description, bool isEarned)
        {
            Name = key;
            Description = description;
            IsEarned = isEarned;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public int GamerScore { get; private set; }

        public bool IsEarned { get; private set; }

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
