using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// The bloom post-process, driven by SceneManager: BeginDraw sends the frame into
    /// RenderTarget, Draw puts it on the back buffer. The bloom shaders are not part of the
    /// content, so Draw copies the frame through unchanged.
    /// </summary>
    public class BloomComponent
    {
        #region Fields

        GraphicsDevice _Device;
        SpriteBatch _Batch;

        #endregion

        #region Properties

        /// <summary>
        /// The settings of the effect.
        /// </summary>
        public BloomSettings Settings { get; set; }

        /// <summary>
        /// Whether the effect is applied.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// The target the scenes draw into, made by LoadContent.
        /// </summary>
        public RenderTarget2D RenderTarget { get; private set; }

        #endregion

        /// <summary>
        /// Initialises a new instance of the BloomComponent class.
        /// </summary>
        public BloomComponent(Game game, GraphicsDevice device)
        {
            _Device = device;
        }

        /// <summary>
        /// Makes the render target, the size and format of the back buffer.
        /// </summary>
        public void LoadContent()
        {
            PresentationParameters pp = _Device.PresentationParameters;

            RenderTarget = new RenderTarget2D(_Device, pp.BackBufferWidth, pp.BackBufferHeight, false, pp.BackBufferFormat, pp.DepthStencilFormat);
            _Batch = new SpriteBatch(_Device);
        }

        /// <summary>
        /// Releases what LoadContent made.
        /// </summary>
        public void UnloadContent()
        {
            RenderTarget.Dispose();
            _Batch.Dispose();
        }

        /// <summary>
        /// Sends the rest of the frame into RenderTarget.
        /// </summary>
        public void BeginDraw()
        {
            if (Visible && RenderTarget != null) _Device.SetRenderTarget(RenderTarget);
        }

        /// <summary>
        /// Draws the frame held in RenderTarget to the back buffer.
        /// </summary>
        public void Draw()
        {
            if (!Visible || RenderTarget == null) return;

            _Device.SetRenderTarget(null);
            _Batch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            _Batch.Draw(RenderTarget, Vector2.Zero, Color.White);
            _Batch.End();
        }
    }
}
