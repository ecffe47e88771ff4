/*
 * Wraps one System.Random seeded at construction. The same seed and the same sequence of calls
 * give the same results. Every method draws from that single generator, so one extra call shifts
 * all later values. On top of it sit float ranges, a coin flip, a random unit vector, a spread
 * around a value, and a random pick from arguments.
 */
using System;
using Microsoft.Xna.Framework;

namespace VallaTo.Common
{
    public class SeededRandomHelper
    {
        private Random _random;

        public SeededRandomHelper(int seed)
        {
            _random = new Random(seed);
        }

        public int NextInt()
        {
            return _random.Next();
        }

        public int NextInt(int max)
        {
            return _random.Next(max);
        }

        public int NextInt(int min, int max)
        {
            // min is inclusive and max is exclusive.
            return _random.Next(min, max);
        }

        public float NextFloat()
        {
            return (float)_random.NextDouble();
        }

        public float NextFloat(float max)
        {
            return max * NextFloat();
        }

        public float NextFloat(float min, float max)
        {
            // NextFloat(2, 5) returns 3 * r + 2 with r in [0, 1), so the result lies in [2, 5).
            return ((max - min) * NextFloat() + min);
        }

        public bool NextBool()
        {
            // Next(2) yields 0 or 1, so each outcome has an even chance.
            return NextInt(2) == 1;
        }

        public Vector2 NextUnitVector()
        {
            // An angle over the full circle, whose cosine and sine form a vector of length 1.
            float angle = NextFloat(-MathHelper.Pi, MathHelper.Pi);

            return new Vector2
            {
                X = (float)System.Math.Cos(angle),
                Y = (float)System.Math.Sin(angle)
            };
        }

        /// <summary>
        /// Variation(10, 2) returns a value in [8, 12).
        /// </summary>
        public float Variation(float value, float variation)
        {
            float dmin = value - variation;
            float dmax = value + variation;

            return NextFloat(dmin, dmax);
        }

        public int Choose(params int[] values)
        {
            // With no values, NextInt(0) returns 0 and the indexing throws
            // IndexOutOfRangeException. The same holds for the other overloads.
            int point = NextInt(values.Length);
            return values[point];
        }

        public float Choose(params float[] values)
        {
            int point = NextInt(values.Length);
            return values[point];
        }

        public T Choose<T>(params T[] values)
        {
            int point = NextInt(values.Length);
            return values[point];
        }
    }
}
