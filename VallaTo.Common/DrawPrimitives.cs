/*
 * Collects circle and rectangle outlines as white line-list geometry in screen pixel coordinates,
 * then draws them all in one indexed call. Each Add method appends vertices to a shared list and
 * then appends index pairs offset by the vertex count from before it was called, so the vertex
 * list, index list and primitive count stay in step. Draw empties all three, so shapes must be
 * added again before every Draw. View may be set at any time. After DisposeContent the instance
 * cannot draw, because Draw depends on the effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace VallaTo.Common
{
    public class DrawPrimitives
    {
        GraphicsDevice mDevice;
        BasicEffect mEffect;
        List<VertexPositionColor> mVertices;
        List<short> mLineListIndices;
        int mPrimitiveCount = 0;

        public DrawPrimitives(GraphicsDevice device)
        {
            mDevice = device;
            mEffect = new BasicEffect(device);
            mEffect.VertexColorEnabled = true;
            // Left is 0, right is the viewport width, bottom is the height and top is 0, so y
            // grows downward as in pixel space. The size is read once here, so later viewport
            // changes do not reach the projection.
            mEffect.Projection = Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width, device.Viewport.Height, 0, 0, 1);
            mVertices = new List<VertexPositionColor>();
            mLineListIndices = new List<short>();
        }

        public Matrix View { set { mEffect.View = value; } }

        public void DisposeContent()
        {
            mVertices.Clear();
            mLineListIndices.Clear();
            // Releases the effect, so no further Draw calls should follow.
            mEffect.Dispose();
        }

        public void AddCircle(Vector2 position, float radius)
        {
            int segments = 100;
            int startIndex = mVertices.Count;

            for (int i = 0; i < segments; i++)
            {
                VertexPositionColor vert;
                vert = new VertexPositionColor();

                // The angle runs over a full turn in 100 equal steps: i = 25 gives 25/100 of 2π,
                // which is π/2, so that vertex lies at position plus radius on Y.
                float angle = (float)(i / (float)segments * System.Math.PI * 2);
                vert.Position = new Vector3(position.X + (float)System.Math.Cos(angle) * radius,
                                            position.Y + (float)System.Math.Sin(angle) * radius, 0);

                vert.Color = Color.White;
                mVertices.Add(vert);
            }

            // Each segment joins vertex i to vertex i+1.
            for (int i = startIndex; i < (startIndex + segments); i++)
            {
                mLineListIndices.Add((short)i);
                mLineListIndices.Add((short)(i + 1));

                // The last pair would point one past this circle's vertices, so its end is
                // redirected to the first vertex to close the loop: with startIndex 0, the pair
                // (99, 100) becomes (99, 0).
                if (i == (startIndex + (segments - 1)))
                {
                    mLineListIndices[mLineListIndices.Count - 1] = (short)startIndex;
                }
            }

            // One line per segment, so the count grows by 100.
            mPrimitiveCount += segments;
        }

        public void AddRectangle(Rectangle area)
        {
            // Index of the first new corner. The corners go top-left, top-right, bottom-right,
            // bottom-left, and the four index pairs join each corner to the next, with the last
            // joining back to the first.
            int cIndex = mVertices.Count;

            mVertices.Add(new VertexPositionColor(new Vector3(area.Left, area.Top, 0), Color.White));
            mVertices.Add(new VertexPositionColor(new Vector3(area.Right, area.Top, 0), Color.White));
            mVertices.Add(new VertexPositionColor(new Vector3(area.Right, area.Bottom, 0), Color.White));
            mVertices.Add(new VertexPositionColor(new Vector3(area.Left, area.Bottom, 0), Color.White));
            mLineListIndices.Add((short)(cIndex));
            mLineListIndices.Add((short)(cIndex + 1));
            mLineListIndices.Add((short)(cIndex + 1));
            mLineListIndices.Add((short)(cIndex + 2));
            mLineListIndices.Add((short)(cIndex + 2));
            mLineListIndices.Add((short)(cIndex + 3));
            mLineListIndices.Add((short)(cIndex + 3));
            mLineListIndices.Add((short)(cIndex));
            mPrimitiveCount += 4;
        }

        public void AddLine(Vector2 startPosition, Vector2 endPosition)
        {

        }

        public void Draw()
        {
            // With nothing queued there is nothing to submit, and the clear below is not needed.
            if (mVertices.Count == 0)
            {
                return;
            }

            // Applies the effect's first pass, so vertex colouring and the view and projection
            // matrices are active for the draw call.
            mEffect.CurrentTechnique.Passes[0].Apply();
            mDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, mVertices.ToArray(), 0, mVertices.Count, mLineListIndices.ToArray(), 0, mPrimitiveCount);

            mVertices.Clear();
            mLineListIndices.Clear();
            mPrimitiveCount = 0;
        }
    }
}
