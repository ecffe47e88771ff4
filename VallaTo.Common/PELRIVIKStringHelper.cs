/*
 * Static helpers that parse strings into XNA vectors and rectangles, into numbers and into
 * booleans. They also format seconds as minutes and seconds, and word-wrap text to a pixel width
 * using a SpriteFont's measurements.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VallaTo.Common
{
    public static class PELRIVIKStringHelper
    {
        public static Vector2 Vector2FromString(string value)
        {
            //Possible vector2 strings to convert:
            //{X:100 Y:100}
            string[] coords = value.Replace("{X:", "").Replace("Y:", "").Replace("}", "").Split(' ');

            return new Vector2(Convert.ToSingle(coords[0]), Convert.ToSingle(coords[1]));
        }

        public static Rectangle RectangleFromString(string value)
        {
            //Possible rect string to convert:
            //{X:0 Y:0 Width:100 Height:100}
            string[] coords = value.Replace("{X:", "").Replace("Y:", "").Replace("Width:", "").Replace("Height:", "").Replace("}", "").Split(' ');

            return new Rectangle(
                Convert.ToInt32(coords[0]), Convert.ToInt32(coords[1]), Convert.ToInt32(coords[2]), Convert.ToInt32(coords[3]));
        }

        public static int IntFromString(string value)
        {
            return Convert.ToInt32(value);
        }

        public static float FloatFromString(string value)
        {
            return Convert.ToSingle(value);
        }

        public static double DoubleFromString(string value)
        {
            return Convert.ToDouble(value);
        }

        public static bool BoolFromString(string value)
        {
            return Boolean.Parse(value); 
        }

        public static string GetShortTimeString(float time)
        {
            TimeSpan ts = TimeSpan.FromSeconds(time);

            // Shows only the Minutes and Seconds components: 65 seconds gives "1:05".
            return string.Format("{0:D1}:{1:D2}", ts.Minutes, ts.Seconds);
        }

        public static string ConstrainWidth(SpriteFont font, string text, int regionWidth)
        {
            return ConstrainWidth(font, text, regionWidth, Vector2.One);
        }

        /// <summary>
        /// Keeps the text's own line breaks and wraps each source line separately. Within a line,
        /// runs of spaces collapse, because empty entries are dropped, and the running width
        /// includes each word's trailing space.
        /// </summary>
        public static string ConstrainWidth(SpriteFont font, string text, int regionWidth, Vector2 scale)
        {
            string[] lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            StringBuilder sb = new StringBuilder();
            StringBuilder outputBuilder = new StringBuilder();

            for (int i = 0; i < lines.Length; i++)
            {
                string[] strings = lines[i].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                float length = 0;

                for (int j = 0; j < strings.Length; j++)
                {
                    float size = font.MeasureString(strings[j]).X * scale.X;

                    // Example with a width of 100: "aa" (40) plus a space (10) gives 50, and then
                    // "bbb" (60) reaches 110, so it starts a new line. A word wider than the
                    // region is never split; it just stands alone on its line.
                    if (length + size >= regionWidth) //newline
                    {
                        // The first word of a source line gets no break before it. Any earlier
                        // word had a space appended after it, so the last character removed here
                        // is always that space.
                        if (outputBuilder.Length > 0)
                        {
                            outputBuilder.Remove(outputBuilder.Length - 1, 1);
                            outputBuilder.Append(Environment.NewLine);
                        }
                        outputBuilder.Append(strings[j]);
                        if (j < strings.Length - 1)
                        {
                            size += font.MeasureString(" ").X * scale.X;
                            outputBuilder.Append(" ");
                        }
                        // The new line starts with this word's width and its trailing space.
                        length = size;
                    }
                    else
                    {
                        outputBuilder.Append(strings[j]);
                        if (j < strings.Length - 1)
                        {
                            size += font.MeasureString(" ").X * scale.X;
                            outputBuilder.Append(" ");
                        }
                        length += size;
                    }
                }

                sb.Append(outputBuilder);

                if (i < lines.Length - 1)
                {
                    sb.Append(Environment.NewLine);
                }

                // Empties the per-line builder so the next source line starts fresh.
                outputBuilder.Length = 0;
            }

            return sb.ToString();
        }
    }
}
