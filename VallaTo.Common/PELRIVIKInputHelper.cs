/*
 * Turns two points, each given as its current position and its movement since the last sample,
 * into a scale change. The result is the change in the distance between the points, multiplied by
 * a damping factor that defaults to 0.005.
 */
using Microsoft.Xna.Framework;

namespace VallaTo.Common
{
    public static class PELRIVIKInputHelper
    {
        public static float GetPinchSampleScaleFactor(Vector2 position, Vector2 delta, Vector2 position2, Vector2 delta2)
        {
            return GetPinchSampleScaleFactor(position, delta, position2, delta2, 0.005f);
        }
        
        public static float GetPinchSampleScaleFactor(Vector2 position, Vector2 delta,Vector2 position2, Vector2 delta2, float damping)
        {
            Vector2 pos0 = position;
            Vector2 pos1 = position - delta;

            Vector2 pos0_2 = position2;
            Vector2 pos1_2 = position2 - delta2;

            float currDist = Vector2.Distance(pos0, pos0_2);
            float prevDist = Vector2.Distance(pos1, pos1_2);

            // Example: a distance of 100 before and 140 now gives 40 * 0.005 = 0.2. Points moving
            // closer give a negative value.
            return (currDist - prevDist) * damping;
        }
    }
}
