using System;
using Microsoft.Xna.Framework;

namespace VallaTo.Common
{
    public static class PELRIVIKMathHelper
    {
        public static bool RectanglesOverlap(Rectangle rectangleA, Rectangle rectangleB)
        {
            // Touching edges count as overlap on X (<=) but not on Y (<).
            return (rectangleA.X <= rectangleB.X + rectangleB.Width &&
                rectangleB.X <= rectangleA.X + rectangleA.Width &&
                rectangleA.Y < rectangleB.Y + rectangleB.Height &&
                rectangleB.Y < rectangleA.Y + rectangleA.Height);
        }

        public static bool CirclesOverlap(PELRIVIKCircle circleA, PELRIVIKCircle circleB)
        {
            float distanceSquared = Vector2.DistanceSquared(circleA.Position, circleB.Position);
            return distanceSquared <= (circleA.Radius + circleB.Radius) * (circleA.Radius + circleB.Radius);
        }

        /// <summary>
        /// Keeps the direction and limits the length to maxLength.
        /// </summary>
        public static Vector2 Truncate(Vector2 inputVector, float maxLength)
        {
            Vector2 force = inputVector;
            if(force.Length() > maxLength)
            {
                force.Normalize();
                force *= maxLength;
            }
            return force;
        }

        /// <summary>
        /// this function only works on values between 0 and 1, due to the square root of the length instead of the
        /// normal performance loss associated with the Length() function
        /// </summary>
        /// <param name="inputVector"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static Vector2 TruncateSquared(Vector2 inputVector, float maxLength)
        {
            Vector2 force = inputVector;
            // Compares the squared length with maxLength, so maxLength here is itself a squared
            // length. The result is scaled to its square root.
            if(force.LengthSquared() > maxLength)
            {
                force.Normalize();
                force *= (float)Math.Sqrt(maxLength);
            }
            return force;
        }

        /// <summary>
        /// Used for steering behaviors like obstacle avoidance
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="previousAngle"></param>
        /// <returns></returns>
        public static int CircleDirection(float angle, float previousAngle)
        {
            float degAngle = MathHelper.ToDegrees(angle);
            float degPreviousAngle = MathHelper.ToDegrees(previousAngle);

            // test first if we are pasing the start angle
            bool goingUp = (degAngle >= 90 && degAngle <= 180 && degPreviousAngle <= -90 && degPreviousAngle >= -180);
            bool goingDown = (degPreviousAngle >= 90 && degPreviousAngle <= 180 && degAngle <= -90 && degAngle >= -180);

            // circle is not having any movement
            if(degAngle == degPreviousAngle)
                return 0;

            int direction = 0;
            if(goingUp && degAngle > degPreviousAngle)
                direction = -1;
            else if(!goingUp && !goingDown && degAngle < degPreviousAngle)
                direction = -1;
            else if(degAngle > degPreviousAngle)
                direction = 1;
            else if(degAngle < degPreviousAngle)
                direction = 1;

            return direction;
        }

        public static bool LineCircleIntersects(Vector2 vOrginCircle, float r, Vector2 vtLineStart, Vector2 vtLineEnd)
        {
            Vector2 AB = vOrginCircle - vtLineStart;
            Vector2 BP = vtLineEnd - vtLineStart;

            // The direction must be normalized, so BP.LengthSquared below is 1.
            BP.Normalize();

            // Projection of the centre offset onto the line direction. The test is the
            // discriminant f1² + (r² - |AB|²) > 0. It treats the line as infinite, not as a
            // segment.
            float f1 = AB.X * BP.X + BP.Y * AB.Y;
            float f2 = r * r - AB.LengthSquared();
            float fBPLengthsquared = BP.LengthSquared();
            if (f1 * f1 + fBPLengthsquared * f2 <= 0f)
                return false;
            return true;
        }

        /// <summary>
        /// This is a necessary evil, there is a way to do it with trig but I lost interest before I could finish. Source:
        /// http://stackoverflow.com/questions/1467815/manipulating-radians-with-xna
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static float ArcLerp(float angle, float target, float amount)
        {
            // Shifts target by whole turns to within π of angle, so the lerp takes the short way
            // round. Example: from 3.0 toward -3.0, the target becomes about 3.28.
            while (target - angle > Math.PI)
                target -= MathHelper.TwoPi;
            while (target - angle < -Math.PI)
                target += MathHelper.TwoPi;
            return MathHelper.Lerp(angle, target, amount);
        }

        /// <summary>
        /// Turns a screen touch into unzoomed coordinates. The camera position is not applied.
        /// </summary>
        public static Vector2 TranslateTouchPosition(Vector2 position, float zoom)
        {
            return position / zoom;
        }

        /// <summary>
        /// Source (Basic Camera MonoGame Sample Project)
        /// </summary>
        /// <param name="rectangle"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static Rectangle CalculateBoundingRectangle(Rectangle rectangle, Matrix transform)
        {
            // Get all four corners in local space
            var leftTop = new Vector2(rectangle.Left, rectangle.Top);
            var rightTop = new Vector2(rectangle.Right, rectangle.Top);
            var leftBottom = new Vector2(rectangle.Left, rectangle.Bottom);
            var rightBottom = new Vector2(rectangle.Right, rectangle.Bottom);

            // Transform all four corners into work space
            Vector2.Transform(ref leftTop, ref transform, out leftTop);
            Vector2.Transform(ref rightTop, ref transform, out rightTop);
            Vector2.Transform(ref leftBottom, ref transform, out leftBottom);
            Vector2.Transform(ref rightBottom, ref transform, out rightBottom);

            //Find the minimum and maximum extents of the rectangle in world space
            var min = Vector2.Min(Vector2.Min(leftTop, rightTop),
                                  Vector2.Min(leftBottom, rightBottom));
            var max = Vector2.Max(Vector2.Max(leftTop, rightTop),
                                  Vector2.Max(leftBottom, rightBottom));

            // Return that as a rectangle

            return new Rectangle((int)min.X, (int)min.Y,
                                 (int)(max.X - min.X), (int)(max.Y - min.Y));
         }

        /// <summary>
        /// Keeps the top-left corner. Only the size is scaled, and it is truncated to whole pixels.
        /// </summary>
        public static Rectangle ScaleRectangle(Rectangle input, float scaleX, float scaleY)
        {
            return new Rectangle(input.Left, input.Top, (int)(input.Width * scaleX), (int)(input.Height * scaleY));
        }

        public static float TurnToFace(Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
        {
            // consider this diagram:
            //         B
            //        /
            //       / <-- the desired angle is the angle from myself to the target, theta
            //      /  (the dotted line is horizontal)
            //     /
            //    X----theta->
            // We need to rotate by theta to face the target.
            float x = faceThis.X - position.X;
            float y = faceThis.Y - position.Y;
            float desiredAngle = (float)Math.Atan2(y, x);
            // The difference is wrapped to -π..π so the turn goes the shorter way, then limited to
            // ±turnSpeed per call.
            float difference = MathHelper.WrapAngle(desiredAngle - currentAngle);
            difference = MathHelper.Clamp(difference, -turnSpeed, turnSpeed);
            return MathHelper.WrapAngle(currentAngle + difference);
        }
    }
}
