using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace VallaTo.Common
{
    public static class RandomHelper
    {
        /// <summary>
        /// A single shared Random instance. System.Random is not thread-safe, so calls should come
        /// from one thread.
        /// </summary>
        private static Random Random { get; set; } 
        
        static RandomHelper()
        {
            Random = new Random();
        }

        public static int NextInt()
        {
            return Random.Next();
        }

        public static int NextInt(int max)
        {
            // The result runs from zero up to max - 1 and never reaches max.
            return Random.Next(max);
        }

        public static int NextInt(int min, int max)
        {
            // max is exclusive, so NextInt(0, 3) returns 0, 1 or 2.
            return Random.Next(min, max);
        }

        /// <summary>
        /// Get back a random float from 0.0 to 1.0
        /// </summary>
        /// <returns></returns>
        public static float NextFloat()
        {
            return (float)Random.NextDouble();
        }

        /// <summary>
        /// Get back a random float from 0.0 to max
        /// </summary>
        /// <returns></returns>
        public static float NextFloat(float max)
        {
            return  max * NextFloat();
        }

        /// <summary>
        /// Get back a random float that is between the given minimum and maximum
        /// </summary>
        /// <param name="min">The minimum possible value</param>
        /// <param name="max">The maximum possible value</param>
        /// <returns></returns>
        public static float NextFloat(float min, float max)
        {
            // Returns a value from min up to, but not including, max.
            return (max - min) * NextFloat() + min;
        }

        /// <summary>
        /// Get a random bool
        /// </summary>
        /// <returns></returns>
        public static bool NextBool()
        {
            // Each value has equal odds.
            return NextInt(2) == 1;
        }

        /// <summary>
        /// Get a Vector2 of unit length in a random direction 
        /// </summary>
        /// <returns></returns>
        public static Vector2 NextUnitVector()
        {
            // Picks a uniform angle, so the vector always has length 1.
            float angle = NextFloat(-MathHelper.Pi, MathHelper.Pi);
            return new Vector2() {X=(float)Math.Cos(angle), Y=(float)Math.Sin(angle)};
        }

        /// <summary>
        /// Get a random Vector2 with each component between min and max
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static Vector2 NextVector2(float min, float max)
        {
            return new Vector2(NextFloat(min, max), NextFloat(min, max));
        }

        /// <summary>
        /// Get a Vector2 with the same random value between min and max on both axes
        /// </summary>
        /// <param name="max"></param>
        /// <returns></returns>
        public static Vector2 NextSymmetricalVector2(float min, float max)
        {
            float value = NextFloat(min, max);
            return new Vector2(value, value);
        }

        /// <summary>
        /// Take an amount and return it back +/- the variation
        /// </summary>
        /// <param name="value"></param>
        /// <param name="variation"></param>
        /// <returns></returns>
        public static float Variation(float value, float variation)
        {
            // Uniform in value ± variation. Example: Variation(10, 2) returns 8 up to, but not
            // including, 12.
            float min = value - variation;
            float max = value + variation;
            return NextFloat(min, max);
        }

        /// <summary>
        /// Return a random value from an array of values
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static int Choose(params int[] values)
        {
            // An empty array throws, because Random.Next(0) returns 0 and indexing slot 0 then
            // fails.
            int selected = NextInt(values.Length);
            return values[selected];
        }

        /// <summary>
        /// Return a random value from and array of values
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static float Choose(params float[] values)
        {
            int selected = NextInt(values.Length);
            return values[selected];
        }

        /// <summary>
        /// Return a random value from and array of values
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static T Choose<T>(params T[] values)
        {
            int selected = NextInt(values.Length);
            return values[selected];
        }

        /// <summary>
        /// Fisher-Yates Shuffle
        /// </summary>
        /// <param name="list"></param>
        public static void Shuffle<T>(this IList<T> list)
        {
            // Works backward from the end. Each slot swaps with a random slot at or before it, so
            // every ordering is equally likely.
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = Random.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
