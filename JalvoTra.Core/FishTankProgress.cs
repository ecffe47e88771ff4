/*
 * Drives a HUD gauge that fills as time passes toward unlocking the next fish in the fish-tank
 * scene. The elapsed time and the interval live in SaveData, so progress carries across sessions.
 * Update advances the time only while pollution is below the critical level and snails are
 * inactive; otherwise the gauge switches from its green inner sprite to a red one. When the
 * elapsed time reaches the interval, it resets to zero and asks the scene to unlock a fish.
 * Assemble must run before Update or DisableDisplay, because it creates the gauge objects they
 * use.
 */
#region Using Statements
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace JalvoTra.Core
{
    /// <summary>
    /// Fish tank component
    /// </summary>
    public class FishTankProgress : ISceneObjectComponent
    {
        #region Variables

        /// <summary>
        /// The interval in seconds used to seed SaveData when no interval has been stored.
        /// </summary>
        private float InitialTimeBetweenFishUnlock = 70;

        private const int BubbleCount = 12;
        private HUDInterface _HUD = null;
        private PELRIVIKObject _Gauge = null;
        private PELRIVIKObject _InnerRed = null;
        private PELRIVIKObject _InnerGreen = null;
        /// <summary>
        /// Tracks which inner sprite is showing, so the enable/disable swap happens once per change
        /// instead of every frame.
        /// </summary>
        private bool _ProgressStopped = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Properties initializer
        /// </summary>
        /// <param name="hud"></param>
        public FishTankProgress(HUDInterface hud)
        {
            _HUD = hud;
            // Zero is treated as "never set", so the saved interval becomes 70 seconds. A non-zero
            // saved value is left alone.
            if (SaveData.Instance.TimeBetweenFishUnlock == 0)
            {
                SaveData.Instance.TimeBetweenFishUnlock = InitialTimeBetweenFishUnlock;
            }
        }

        #endregion

        #region Properties

        public Vector2 Centre
        {
            get;
            private set;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Show the progress
        /// </summary>
        private void ShowProgress()
        {
            // The fraction of the interval elapsed, capped at 1. For example, 35 of 70 seconds
            // gives 0.5, a rotation of π/2, and a full interval gives a half turn of π.
            float unitProgress = SaveData.Instance.TimeUntilNextFishUnlocked / SaveData.Instance.TimeBetweenFishUnlock;
            //clamp this to 1
            unitProgress = System.Math.Min(1,unitProgress);

            float rotation = MathHelper.Pi * unitProgress;

            // Both inner sprites get the same rotation, so switching between green and red keeps
            // the fill level.
            _InnerGreen.Transform2D.Rotation = rotation;
            _InnerRed.Transform2D.Rotation = rotation;
        }

        /// <summary>
        /// Shows red in place of green to mark that progress is paused.
        /// </summary>
        private void StopProgress()
        {
            _InnerGreen.Disable();
            _InnerRed.Enable();
            _ProgressStopped = true;
        }

        private void StartProgress()
        {
            _InnerRed.Disable();
            _InnerGreen.Enable();
            _ProgressStopped = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disable clock
        /// </summary>
        public void DisableDisplay()
        {
            _Gauge.Disable();
        }

        #endregion

        #region ISceneObjectComponent Members

        /// <summary>
        /// Animation finished
        /// </summary>
        /// <param name="args"></param>
        public void AnimationFinished(AnimationEventArgs args)
        {
        }

        /// <summary>
        /// Assemble
        /// </summary>
        /// <param name="gameResource"></param>
        /// <param name="layer"></param>
        public void Assemble(ResourceManager gameResource, SceneLayer layer)
        {
            TextureResource gaugeTexture = gameResource.GetTextureResource("Gauge");

            _Gauge = PELRIVIKObjectFactory.Create2DSprite("Gauge", gaugeTexture, "Gauge", Vector2.Zero, 0f, Vector2.One);
            _Gauge.DrawLinkedObjectsFirst = true;
            _InnerGreen = PELRIVIKObjectFactory.Create2DLinkedSprite(_Gauge, "InnerGreen", gaugeTexture, "InnerGreen", Vector2.Zero, 0f, Vector2.One, Vector4.One);
            // Unlike InnerGreen, the red sprite is created standalone and then positioned by the
            // helper and linked. It starts disabled to match the running state, _ProgressStopped
            // being false.
            _InnerRed = PELRIVIKObjectFactory.Create2DAnimatedSprite("InnerRed", gaugeTexture, "InnerRed", Vector2.Zero, 0f, Vector2.One);
            PELRIVIKObjectHelper.SetObjectRelativeOffset(_InnerRed, gaugeTexture, "InnerRed");
            _InnerRed.Disable();
            
            // Only the gauge is added to the layer; both inner sprites are drawn through it as
            // linked objects.
            _Gauge.AddLinkedObject(_InnerRed);
            
            layer.AddObject(_Gauge);

            // Centre is read from InnerGreen's position after creation.
            Centre = _InnerGreen.Transform2D.Position;
        }

        /// <summary>
        /// Handle Input
        /// </summary>
        /// <param name="input"></param>
        public void HandleInput(InputState input)
        {
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="dt"></param>
        public void Update(float dt)
        {
            // After DisableDisplay, Update returns early, so the unlock timer stops advancing as
            // well as the display.
            if (!_Gauge.Enabled)
            {
                return;
            }
            // The HUD's scene is cast to FishTankGameScene, so this component only works when that
            // is the scene type.
            if (((FishTankGameScene)_HUD.GameScene).Meter.UnitPollution < Global.PollutionCriticalLevel
                && !((FishTankGameScene)_HUD.GameScene).Snails.SnailsActive)
            {
                if (_ProgressStopped)
                {
                    StartProgress();
                }
                SaveData.Instance.TimeUntilNextFishUnlocked += dt;

                // Resetting to 0 drops any overshoot, so at most one fish is unlocked per frame.
                if (SaveData.Instance.TimeUntilNextFishUnlocked >= SaveData.Instance.TimeBetweenFishUnlock)
                {
                    SaveData.Instance.TimeUntilNextFishUnlocked = 0;
                    ((FishTankGameScene)_HUD.GameScene).UnlockNextFish();
                }
            }
            else
            { 
                if(!_ProgressStopped)
                {
                    StopProgress();
                }
            }

            // The gauge is redrawn in both branches, so a stopped gauge still shows the saved
            // fraction in red.
            ShowProgress();
        }

        #endregion
    }
}
