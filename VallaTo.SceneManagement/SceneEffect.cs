using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

using VallaTo.Common;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// Describes an engine effect to be displayed
    /// during scene transitions.
    /// </summary>
    public abstract class SceneEffect
    {
        #region Protected Members

        protected SceneManager _Manager;

        protected RenderTarget2D _RenderTarget;
        protected Color[] _TargetData;

        protected RenderTarget2D _TransitionTarget;
        protected Color[] _TransitionTargetData;

        protected Color[] _TextureBufferData;

        #endregion

        #region Private Members

        private Texture2D _TextureBuffer;

        #endregion

        #region Properties

        public bool IsCompleted
        {
            get;
            protected set;
        }
        public abstract void Update(float dt);

        #endregion

        #region Constructor / Initialisation / Setup

        /// <summary>
        /// Initialises a new instance of the SceneEffect class.
        /// </summary>
        /// <param name="manager">The scene manager that will draw this effect.</param>
        public SceneEffect(SceneManager manager, RenderTarget2D renderTarget, RenderTarget2D transitionTarget)
        {
            this._Manager = manager;

            this._RenderTarget = renderTarget;
            this._TransitionTarget = transitionTarget;

            // The transition target is read back once here; every later frame of a subclass
            // restores from this snapshot rather than from the GPU.
            this._TransitionTargetData = new Color[this._TransitionTarget.Width * this._TransitionTarget.Height];

            this._TransitionTarget.GetData<Color>(this._TransitionTargetData);

            // The buffer is sized from the global resolution, not the render target, so the copies
            // below assume both targets match that resolution.
            this._TextureBuffer = new Texture2D(renderTarget.GraphicsDevice, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y, false, _Manager.Format);

            this._TextureBufferData = new Color[this._TextureBuffer.Width * this._TextureBuffer.Height];

            // The buffer starts as the transition image so the first drawn frame shows the
            // outgoing scene before any effect step runs.
            this._TextureBuffer.SetData<Color>(this._TransitionTargetData);

            this._TransitionTargetData.CopyTo(this._TextureBufferData, 0);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the rendering target output texture.
        /// </summary>
        public Texture2D TextureBuffer
        {
            get { return _TextureBuffer; }
        }

        #endregion

        #region Initialisation Methods

        /// <summary>
        /// Sets the target data for use on effect
        /// rendering.
        /// </summary>
        public void SetTargetData()
        {
            // The render target is read back only once; later calls keep the first snapshot even
            // if the target is redrawn.
            if (_TargetData == null)
            {
                this._TargetData = new Color[this._RenderTarget.Width * this._RenderTarget.Height];

                this._RenderTarget.GetData<Color>(_TargetData);
            }
        }

        #endregion
    }

    /// <summary>
    /// A transition scene effect that fades one scene
    /// into another.
    /// </summary>
    public class CrossfadeTransitionEffect : SceneEffect
    {
        #region Private Members

        private float _FadeTime;
        private float _FadeTimer;

        #endregion

        #region Constructor / Initialisation / Setup

        /// <summary>
        /// Initialises a new instance of the CrossfadeTransitionEffect class.
        /// </summary>
        /// <param name="manager">The scene manager that will draw this effect.</param>
        /// <param name="transitionTarget">The target to transition scenes too and from.</param>
        /// <param name="fadeTime">
        /// The amount of time it will take to transition from one scene to another.
        /// </param>
        public CrossfadeTransitionEffect(SceneManager manager, RenderTarget2D renderTarget, RenderTarget2D transitionTarget, float fadeTime) : base(manager, renderTarget, transitionTarget)
        {
            this._FadeTime = fadeTime;
        }

        #endregion

        #region Draw Methods

        /// <summary>
        /// Updates the scene effect.
        /// </summary>
        /// <param name="dt">The amount of time passed since the last update call.</param>
        public override void Update(float dt)
        {
            // The ratio is taken before the timer advances, so completion is reported one update
            // after the timer reaches the fade time. A zero fade time gives NaN on the first call
            // and never completes.
            float amt = Math.Min(1, this._FadeTimer / this._FadeTime);

            if (amt == 1)
                this.IsCompleted = true;

            this._FadeTimer += dt;
        }

        #endregion
    }

    /// <summary>
    /// A transition scene effect that displays a wave animation
    /// to move one screen on top of the next.
    /// </summary>
    public class WaveTransitionEffect : SceneEffect
    {
        #region Private Members

        float _WaveLength;
        float _WaveAngleInc;

        float _MaxWaveAmplitude;

        float _YStart;
        float _YEnd;
        float _YLine;

        float _TransitionTime;
        float _TransitionTimer;

        float _BaseAngle;
        float _PhasedAngle;
        float _Angle;

        float _BaseMultiplier;

        #endregion

        #region Constructor / Initialisation / Setup

        /// <summary>
        /// Initialises a new instance of the WaveTransitionEffect class.
        /// </summary>
        /// <param name="manager">The scene manager that will draw this effect.</param>
        /// <param name="transitionTarget">The target to transition scenes too and from.</param>
        /// <param name="totalWaves">How many wave the effect will contain at one time.</param>
        /// <param name="maxAmplitude">The maximum vertical height of the wave.</param>
        /// <param name="transitionTime">
        /// The amount of time it will take to transition from one scene to another.
        /// </param>
        public WaveTransitionEffect(SceneManager manager, RenderTarget2D renderTarget, RenderTarget2D transitionTarget, int totalWaves, float maxAmplitude, float transitionTime) : base(manager, renderTarget, transitionTarget)
        {
            // Integer division: with a 480 wide target and 4 waves the length is 120, and a total
            // above the width gives zero and an infinite angle step.
            this._WaveLength = _RenderTarget.Width / totalWaves;
            // One wave length spans half a sine period, so each wave is a single hump.
            this._WaveAngleInc = MathHelper.Pi / _WaveLength;

            this._MaxWaveAmplitude = maxAmplitude;

            // The line starts one amplitude below the bottom edge so no crest is visible on the
            // first frame.
            this._YLine = _RenderTarget.Height + _MaxWaveAmplitude;

            this._YStart = _RenderTarget.Height + _MaxWaveAmplitude;
            // Ending one amplitude above the top guarantees the troughs clear the screen by
            // completion.
            this._YEnd = -_MaxWaveAmplitude;

            this._TransitionTime = transitionTime;

            this._BaseMultiplier = RandomHelper.NextFloat(4.0f, 6.0f);

            // The amplitude is randomised after the start and end lines are set, so a factor above
            // 1 can leave crests visible at the extremes.
            this._MaxWaveAmplitude *= RandomHelper.NextFloat(0.9f, 1.2f);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the buffer Texture2D object from the specified
        /// x and y coordinates to the height of the buffer Texture2D
        /// object.
        /// </summary>
        /// <param name="xPos">The x coordinate.</param>
        /// <param name="yPos">The y coordinate.</param>
        private void FillBufferFromYToHeight(int xPos, int yPos)
        {
            #region Glow Settings

            float amt = 0;
            // The first 90 pixels below the wave edge are tinted toward a cyan glow fading to
            // transparent.
            int glowWidth = 90;

            #endregion

            for (; yPos < _RenderTarget.Height; yPos++)
            {
                int index = (yPos * _RenderTarget.Width) + xPos;

                // Wave heights can put the start row above the top, giving negative indices that
                // are skipped rather than clamped.
                if (index >= 0 && index < this._TargetData.Length)
                {
                    this._TextureBufferData[index] = _TargetData[index];

                    if (amt < glowWidth)
                    {
                        // Alpha runs from 1 at the edge down to 1/90 at the last glow pixel; the
                        // colour is premultiplied by it.
                        float alpha = (1 - MathHelper.Max(0, amt / glowWidth));
                        amt += 1;

                        this._TextureBufferData[index].A = (byte)(255 * alpha);
                        this._TextureBufferData[index].R = (byte)(30 * alpha);
                        this._TextureBufferData[index].G = (byte)(170 * alpha);
                        this._TextureBufferData[index].B = (byte)(190 * alpha);
                    }
                }
            }
        }

        #endregion

        #region Draw Methods

        /// <summary>
        /// Updates the scene effect.
        /// </summary>
        /// <param name="dt">The amount of time passed since the last update call.</param>
        public override void Update(float dt)
        {
            // Nothing is drawn until SetTargetData has captured the incoming scene.
            if (this._TargetData == null)
                return;

            //The output buffer will contain the transition texture map
            _TransitionTargetData.CopyTo(this._TextureBufferData, 0);

            //Update the animation
            float amplitude = (float)Math.Sin(_BaseAngle);
            // The amplitude uses the angle from before this step, so the first frame has zero
            // amplitude and a flat edge.
            _BaseAngle += dt *_BaseMultiplier;

            //Draw wave
            int x, y;
            for (x = 0; x < _RenderTarget.Width; x++)
            {
                // Two sines with a one radian phase offset and 0.75 weight make the edge less
                // regular than a single wave.
                y = (int)(amplitude * _MaxWaveAmplitude * (float)Math.Sin(_Angle));
                y += (int)(amplitude * (_MaxWaveAmplitude * 0.75f) * (float)Math.Sin(_PhasedAngle - 1.0f));

                //Fill buffer texture from the scene target data
                FillBufferFromYToHeight(x, (int)_YLine + y);

                //Update the wave
                _Angle = MathHelper.WrapAngle(_Angle + _WaveAngleInc);
                // The phased angle is not wrapped, so it grows without bound over a long
                // transition.
                _PhasedAngle += _WaveAngleInc;
            }

            //Set the data
            this.TextureBuffer.SetData<Color>(this._TextureBufferData);

            //Update the transition
            this._TransitionTimer += dt;

            // A zero transition time gives infinity clamped to 1, completing on the first update.
            float percentDone = Math.Min(1, _TransitionTimer / _TransitionTime);

            // SmoothStep eases the line from below the screen to above it, revealing the incoming
            // scene from the bottom.
            _YLine = MathHelper.SmoothStep(_YStart, _YEnd, percentDone);

            if (percentDone == 1)
                this.IsCompleted = true;
        }

        #endregion
    }
}
