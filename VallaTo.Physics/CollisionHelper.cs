/*
 * Collision tests between two objects, from cheap to costly: circle overlap from bounding radii,
 * axis-aligned rectangle overlap from PositionBounds, and two per-pixel tests that map one
 * sprite's pixels into the other's local space. The pixel tests first reject pairs whose
 * rectangles don't overlap. They then compare bool opacity data from each texture and return true
 * at the first pixel both sprites cover. PhysicsManager2D chooses a test per type pair from its
 * collision matrix.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using VallaTo.ObjectModel;

namespace VallaTo.Physics
{
    public static class CollisionHelper
    {
        #region Circle To Circle Collision

        public static bool CirclesIntersect(PELRIVIKObject colliderA, PELRIVIKObject colliderB)
        {
            float RadiiA = colliderA.BoundingShape.Radius;
            float RadiiB = colliderB.BoundingShape.Radius;

            float DistanceBetweenSquared = (colliderB.Transform2D.Position - colliderA.Transform2D.Position).LengthSquared();

            // The squared comparison avoids a square root. The test is strict, so touching circles
            // don't count: radii 3 and 4 at distance 7 give 49 < 49, which is false.
            if (DistanceBetweenSquared < (RadiiA + RadiiB) * (RadiiA + RadiiB)) // distance between is less than their radii combined
                return true;

            return false;
        }

        #endregion

        #region Rectangle To Rectangle Collision

        public static bool IntersectBounds(PELRIVIKObject colliderA, PELRIVIKObject colliderB)
        {
            Rectangle RectA = colliderA.BoundingShape.PositionBounds;
            Rectangle RectB = colliderB.BoundingShape.PositionBounds;

            return RectA.Intersects(RectB);
        }

        #endregion

        #region Matrix Collision

        public static bool IntersectPixels(PELRIVIKObject colliderA, PELRIVIKObject colliderB)
        {
            Rectangle RectA = colliderA.BoundingShape.PositionBounds;
            Rectangle RectB = colliderB.BoundingShape.PositionBounds;

            if (RectA.Intersects(RectB) == false)
                return false;

            // XNA matrices use row vectors, so this product maps a point from A's local space to
            // world space and then into B's local space.
            Matrix toB = colliderA.Transform2D.World * Matrix.Invert(colliderB.Transform2D.World);

            // One step along A's X or Y axis moves by these vectors in B's space, so the loops
            // walk B's coordinates by addition instead of transforming every pixel.
            Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, toB);
            Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, toB);

            // B-space position of A's pixel (0, 0), where each row walk starts.
            Vector2 yPosInB = Vector2.Transform(Vector2.Zero, toB);

            // Walks the size of A's BoundingShape.Bounds, while the pixel index below is offset by
            // the sprite's SourceRectangle, so both must describe the same texture region.
            for (int yA = 0; yA < colliderA.BoundingShape.Bounds.Height; yA++)
            {
                Vector2 posInB = yPosInB;
                for (int xA = 0; xA < colliderA.BoundingShape.Bounds.Width; xA++)
                {
                    // Rounds to the nearest B pixel; positions outside B's bounds are skipped, not
                    // clamped.
                    int xB = (int)Math.Round(posInB.X);
                    int yB = (int)Math.Round(posInB.Y);

                    if (0 <= xB && xB < colliderB.BoundingShape.Bounds.Width && 0 <= yB && yB < colliderB.BoundingShape.Bounds.Height)
                    {
                        // PixelData is indexed row-major over the whole texture, so a local pixel
                        // is shifted into the source rectangle and the row is multiplied by the
                        // full texture width.
                        int aPixelIndex = ((yA + colliderA.Sprite2D.SourceRectangle.Top) * colliderA.Sprite2D.TextureResource.Texture.Width + (xA + colliderA.Sprite2D.SourceRectangle.Left));
                        int bPixelIndex = ((yB + colliderB.Sprite2D.SourceRectangle.Top) * colliderB.Sprite2D.TextureResource.Texture.Width + (xB + colliderB.Sprite2D.SourceRectangle.Left));

                        bool myPixel = colliderA.Sprite2D.TextureResource.PixelData[aPixelIndex];
                        bool otherPixel = colliderB.Sprite2D.TextureResource.PixelData[bPixelIndex];

                        if (myPixel && otherPixel)
                            return true;
                    }
                    posInB += stepX;
                }
                yPosInB += stepY;
            }
            return false;
        }

        public static bool PixelToPixelCollision(PELRIVIKObject colliderA, PELRIVIKObject colliderB)
        {
            Rectangle RectA = colliderA.BoundingShape.PositionBounds;
            Rectangle RectB = colliderB.BoundingShape.PositionBounds;

            if (RectA.Intersects(RectB) == false)
                return false;

            // Calculate a matrix which transforms from A's local space into world space and then into B's local space            
            //Lets get the matrices for both A and B relative to the world.
            Matrix toB = colliderA.Transform2D.World * Matrix.Invert(colliderB.Transform2D.World);

            // Cached once because the loop reads them for every sampled pixel.
            int sourceRectALeft = colliderA.Sprite2D.SourceRectangle.Left;
            int sourceRectATop = colliderA.Sprite2D.SourceRectangle.Top;
            int sourceRectBLeft = colliderB.Sprite2D.SourceRectangle.Left;
            int sourceRectBTop = colliderB.Sprite2D.SourceRectangle.Top;

            // Samples every second column and row, about a quarter of A's pixels, so features one
            // pixel thin can be stepped over.
            for (int iaX = 0; iaX < (colliderA.Sprite2D.SourceRectangle.Width); iaX += 2)
                for (int iaY = 0; iaY < (colliderA.Sprite2D.SourceRectangle.Height); iaY += 2)
                {
                    Vector2 v = new Vector2(iaX, iaY);
                    Vector2 vB = Vector2.Transform(v, toB);
                    // The int casts truncate toward zero, so a B coordinate of -0.5 lands on
                    // column 0 and counts as inside.
                    int ibX = (int)vB.X;
                    int ibY = (int)vB.Y;

                    if ((0 <= ibX) && (ibX < colliderB.Sprite2D.SourceRectangle.Width) && (0 <= ibY) && (ibY < colliderB.Sprite2D.SourceRectangle.Height))
                    {
                        int aPixelIndex = ((iaY + sourceRectATop) * colliderA.Sprite2D.TextureResource.Texture.Width + (iaX + sourceRectALeft));
                        int bPixelIndex = ((ibY + sourceRectBTop) * colliderB.Sprite2D.TextureResource.Texture.Width + (ibX + sourceRectBLeft));

                        bool PixelA = colliderA.Sprite2D.TextureResource.PixelData[aPixelIndex];
                        bool PixelB = colliderB.Sprite2D.TextureResource.PixelData[bPixelIndex];

                        if (PixelA == true && PixelB == true)
                            return true;

                    }

                }

            return false;
        }

        #endregion
    }
}
