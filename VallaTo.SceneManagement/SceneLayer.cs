#region Using Directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using VallaTo.ObjectModel;

#endregion // Using Directives

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// A <see cref="SceneLayer"/> is a layer of objects in a scene. It can be
    /// manipulated independent of the rest of the scene.
    /// </summary>
    public class SceneLayer
    {
        #region Field Region
        /// <summary>
        /// Only this field is read by Draw, GetCameraView and SetupAlphaMasking; it is never
        /// reassigned after construction.
        /// </summary>
        private Scene mParent;
        private Vector4 mComponentColor;
        private List<PELRIVIKObject> mObjects;
        private Rectangle? mScissorRectangle;
        private SamplerMode mSamplerMode;
        private float mParallaxScale = 1f;
        private Texture2D mAlphaMaskTexture;
        private Vector2 mAlphaMaskPosition;
        private Rectangle mAlphaMaskBounds;
        private RenderTarget2D mRenderTarget;
        private BlendState mAlphaMaskBlendState;
        private SpriteBatch mBatch;
        private bool mClampCameraX;
        private bool mClampCameraY;
        private bool mClampZoom;
        private IRenderer mRenderer;

        #endregion // Field Region

        #region Property Region

        /// <summary>
        /// Gets the parent scene for the layer.
        /// </summary>
        public Scene ParentScene
        {
            get { return mParent; }
        }

        /// <summary>
        /// Gets or sets the state of the layer.
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the color value of the layer.
        /// </summary>
        public Vector4 ComponentColor
        {
            get { return mComponentColor; }
            set { mComponentColor = value; }
        }

        /// <summary>
        /// Gets the total list of game objects.
        /// </summary>
        public List<PELRIVIKObject> Objects
        {
            get { return mObjects; }
        }

        /// <summary>
        /// Gets or sets the camera boundary used for this layer.
        /// </summary>
        public Rectangle? CameraBoundary
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the region of the screen that any scene managed
        /// sprite can draw in.
        /// </summary>
        public Rectangle? ScissorRectangle
        {
            get { return mScissorRectangle; }
            set { mScissorRectangle = value; }
        }

        /// <summary>
        /// Gets or sets the sampler mode type.
        /// </summary>
        public SamplerMode SamplerMode
        {
            get { return mSamplerMode; }
            set { mSamplerMode = value; }
        }

        /// <summary>
        /// Gets or sets the parallax scale of the layer.
        /// </summary>
        public float ParallaxScale
        {
            get { return mParallaxScale; }
            set { mParallaxScale = value; }
        }

        /// <summary>
        /// Gets or sets whether the camera boundaries are attached to the x-axis.
        /// </summary>
        public bool ClampCameraX
        {
            get { return mClampCameraX; }
            set { mClampCameraX = value; }
        }

        /// <summary>
        /// Gets or sets whether the camera boundaries are attached to the y-axis.
        /// </summary>
        public bool ClampCameraY
        {
            get { return mClampCameraY; }
            set { mClampCameraY = value; }
        }

        /// <summary>
        /// Gets or sets whether the camera boundaries are attached to zooming.
        /// </summary>
        public bool ClampZoom
        {
            get { return mClampZoom; }
            set { mClampZoom = value; }
        }

        /// <summary>
        /// Gets or sets the renderer to use for drawing the layer.
        /// </summary>
        public IRenderer Renderer
        {
            get { return mRenderer; }
            set { mRenderer = value; }
        }

        #endregion // Property Region

        /// <summary>
        /// Creates a new <see cref="SceneLayer"/> object.
        /// </summary>
        /// <param name="parent">The scene that the layer belongs to.</param>
        public SceneLayer(Scene parent)
        {
            this.mParent = parent;
            // Starts as white (all ones), so the layer leaves the scene colour unchanged until it
            // is set.
            this.mComponentColor = Vector4.One;
            this.mObjects = new List<PELRIVIKObject>();
            this.Enabled = true;
        }

        /// <summary>
        /// Creates an alpha mask texture.
        /// </summary>
        /// <param name="device">The graphics device to use.</param>
        /// <param name="bounds">The region to draw in.</param>
        /// <param name="opaqueY1">The top of the alpha region.</param>
        /// <param name="opaqueY2">The bottom of the alpha region.</param>
        /// <returns>The alpha mask texture.</returns>
        private Texture2D CreateMask(GraphicsDevice device, Rectangle bounds,
                                     int opaqueY1, int opaqueY2)
        {
            Texture2D result = new Texture2D(device, bounds.Width, bounds.Height);
            Color[] colors = new Color[bounds.Width * bounds.Height];

            // Top band, running from rows starting at bounds.Top up to opaqueY1. Alpha rises by
            // 1/diff per row. With diff = 4 the rows get 0, 0.25, 0.5 and 0.75. If diff is zero or
            // negative, the loop is skipped.
            int diff = opaqueY1 - bounds.Top;

            for (int i = 0; i < diff; i++)
            {
                for (int j = 0; j < result.Width; j++)
                {
                    int idx = (i + bounds.Top) * result.Width + j;
                    float alpha = Math.Min(1f, (float)i / diff);
                    // Colour channels equal alpha, so the mask is premultiplied. Only its alpha is
                    // used by the blend state.
                    colors[idx] = new Color(alpha, alpha, alpha, alpha);
                }
            }

            // Rows from opaqueY1 to opaqueY2 are fully opaque and pass the layer through
            // unchanged.
            diff = opaqueY2 - opaqueY1;

            for (int i = 0; i < diff; i++)
            {
                for (int j = 0; j < result.Width; j++)
                {
                    int idx = (i + opaqueY1) * result.Width + j;
                    colors[idx] = new Color(1f, 1f, 1f, 1f);
                }
            }

            // Bottom band from opaqueY2 to the texture height. Alpha falls from 1, so diff = 4
            // gives 1, 0.75, 0.5 and 0.25. Rows no band covers keep Color's zero default and hide
            // the layer.
            diff = result.Height - opaqueY2;

            for (int i = 0; i < diff; i++)
            {
                for (int j = 0; j < result.Width; j++)
                {
                    int idx = (i + opaqueY2) * result.Width + j;
                    float alpha = 1f - Math.Min(1f, (float)i / diff);
                    colors[idx] = new Color(alpha, alpha, alpha, alpha);
                }
            }

            result.SetData<Color>(colors);

            return result;
        }

        /// <summary>
        /// Disposes any unmanaged graphical content.
        /// </summary>
        public void DisposeContent()
        {
            if (mAlphaMaskTexture != null)
            {
                mAlphaMaskTexture.Dispose();
            }

            if (mRenderTarget != null)
            {
                mRenderTarget.Dispose();
            }

            if (mAlphaMaskBlendState != null)
            {
                mAlphaMaskBlendState.Dispose();
            }

            if (mBatch != null)
            {
                mBatch.Dispose();
            }

            if (mRenderer != null)
            {
                mRenderer.DisposeContent();
            }
        }

        /// <summary>
        /// Gets a matrix used for rendering.
        /// </summary>
        /// <returns>The drawing matrix.</returns>
        public Matrix GetCameraView()
        {
            Rectangle viewRect;

            // Applies this layer's parallax scale, clamp flags and camera boundary. The visible
            // rectangle output is discarded.
            return mParent.Camera2D.GetView(mParallaxScale, mClampCameraX,
                mClampCameraY, mClampZoom, CameraBoundary, out viewRect);
        }

        /// <summary>
        /// Sets up the layer for alpha masking.
        /// </summary>
        /// <param name="bounds">The region to draw in.</param>
        /// <param name="maskPosition">Where to draw the mask.</param>
        /// <param name="opaqueY1">The top fading point.</param>
        /// <param name="opaqueY2">The bottom fading point.</param>
        public void SetupAlphaMasking(Rectangle bounds, Vector2 maskPosition,
                                      int opaqueY1, int opaqueY2)
        {
            mAlphaMaskBounds = bounds;
            mAlphaMaskPosition = maskPosition;
            mAlphaMaskTexture = CreateMask(mParent.Manager.GraphicsDevice, bounds, opaqueY1, opaqueY2);
            // DiscardContents means the target's contents are not kept across target switches,
            // which is why Draw clears it before each use.
            mRenderTarget = new RenderTarget2D(mParent.Manager.GraphicsDevice, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y, false, mParent.Manager.Format, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            // Source factors are zero and destination factors are source alpha, so drawing the
            // mask multiplies what is already in the target by the mask alpha. For example, alpha
            // 0.5 halves both colour and alpha.
            mAlphaMaskBlendState = new BlendState()
            {
                ColorSourceBlend = Blend.Zero,
                ColorDestinationBlend = Blend.SourceAlpha,
                AlphaSourceBlend = Blend.Zero,
                AlphaDestinationBlend = Blend.SourceAlpha,
            };
            mBatch = new SpriteBatch(mParent.Manager.GraphicsDevice);
        }

        /// <summary>
        /// Adds an object to the scene for this frame.
        /// </summary>
        /// <param name="pelrivikObject">The game object.</param>
        public void AddObject(PELRIVIKObject pelrivikObject)
        {
            // Nulls and duplicates are both accepted here.
            mObjects.Add(pelrivikObject);
        }

        /// <summary>
        /// Removes an object to the scene for this frame.
        /// </summary>
        /// <param name="pelrivikObject">The game object.</param>
        public void RemoveObject(PELRIVIKObject pelrivikObject)
        {
            // Only the first matching entry is removed. A missing object leaves the list
            // unchanged.
            mObjects.Remove(pelrivikObject);
        }

        /// <summary>
        /// Adds a list of game objects.
        /// </summary>
        /// <param name="pelrivikObjects">The object list.</param>
        public void AddObjects(params PELRIVIKObject[] pelrivikObjects)
        {
            for (int i = 0; i < pelrivikObjects.Length; i++)
            {
                // Null entries are skipped, unlike AddObject.
                if (pelrivikObjects[i] != null)
                {
                    mObjects.Add(pelrivikObjects[i]);
                }
            }
        }

        /// <summary>
        /// Inserts an object into the list.
        /// </summary>
        /// <param name="pelrivikObject">The game object.</param>
        /// <param name="index">The index to insert the object into.</param>
        public void InsertObject(PELRIVIKObject pelrivikObject, int index)
        {
            // List.Insert throws if index is below zero or above Count. An index equal to Count
            // appends.
            mObjects.Insert(index, pelrivikObject);
        }

        /// <summary>
        /// Sets the layer to use the 2D batch renderer.
        /// </summary>
        public void Set2DBatchRenderer()
        {
            mRenderer = new SpriteBatchRenderer(this,
                                                this.mParent.Manager.GraphicsDevice);
        }

        /// <summary>
        /// Scrolls all sampled sprites in the scene.
        /// </summary>
        /// <param name="x">The scroll amount in the horizontal direction.</param>
        /// <param name="y">The scroll amount in the vertical direction.</param>
        public void ScrollSampledSprites(int x, int y)
        {
            for (int i = 0; i < mObjects.Count; i++)
            {
                if (mObjects[i].Sprite2D != null)
                {
                    // Only the Scroll and Cross sampler modes move the source rectangle.
                    if (mSamplerMode == SamplerMode.Scroll ||
                        mSamplerMode == SamplerMode.Cross)
                    {
                        int scrollX = x;
                        int scrollY = y;
                        // int.MinValue is passed on as is rather than scaled. For other values, x
                        // = 100 with scale 0.5 gives 50. The cast truncates toward zero, so -5
                        // gives -2.
                        if (x != int.MinValue)
                        {
                            scrollX = (int)(x * mParallaxScale);
                        }
                        if (y != int.MinValue)
                        {
                            scrollY = (int)(y * mParallaxScale);
                        }
                        mObjects[i].Sprite2D.SetSourceRectangle(scrollX, scrollY);
                    }
                }
            }
        }

        /// <summary>
        /// Allows the layer to perform any logic.
        /// </summary>
        /// <param name="dt">The change in time (milliseconds).</param>
        public void Update(float dt)
        {
            // Count is read on every pass, so objects added by an Update call are updated in the
            // same frame. Update runs even when the layer is disabled.
            for (int i = 0; i < mObjects.Count; i++)
            {
                mObjects[i].Update(dt);
            }
        }

        /// <summary>
        /// Draw the layer.
        /// </summary>
        /// <param name="dt">The change in time (milliseconds).</param>
        public void Draw(float dt)
        {
            if (!this.Enabled)
            {
                return;
            }

            if (mRenderer != null)
            {
                // Component-wise product. Scene (1,1,1,0.5) times layer (1,0.5,1,1) gives
                // (1,0.5,1,0.5).
                Vector4 color = mParent.ComponentColor * mComponentColor;

                // mAlphaMaskTexture and mBatch are both created in SetupAlphaMasking, so testing
                // the texture here covers the batch too.
                if (mAlphaMaskTexture != null)
                {
                    this.mParent.Manager.GraphicsDevice.SetRenderTarget(mRenderTarget);
                    // The target is cleared to transparent so that pixels the renderer leaves
                    // untouched stay invisible after compositing.
                    this.mParent.Manager.GraphicsDevice.Clear(Color.Transparent);
                }

                mRenderer.Draw(dt, color);

                if (mAlphaMaskTexture != null)
                {
                    // The mask must be drawn after the renderer, since it scales whatever the
                    // target already holds.
                    mBatch.Begin(SpriteSortMode.Texture, mAlphaMaskBlendState);
                    mBatch.Draw(mAlphaMaskTexture, mAlphaMaskPosition, Color.White);
                    mBatch.End();
                    // Switches back to the back buffer before the target is drawn, because a
                    // render target cannot be sampled while it is still bound.
                    this.mParent.Manager.GraphicsDevice.SetRenderTarget(null);

                    mBatch.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend);
                    mBatch.Draw(mRenderTarget, Vector2.Zero, Color.White);
                    mBatch.End();
                }
            }
        }
    }
}
