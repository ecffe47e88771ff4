/*
 * Runs a two-step tilt calibration for the phone's accelerometer and stores the result in
 * SaveData. LoadContent adds the first message box, and HandleInput keeps copying the latest X
 * reading into _AccelX. The message box handler, hooked in Initialise and removed in UnhookEvents,
 * samples that value at each step. It adds the second box after the first and writes
 * PhoneStableUnit and PhoneMaxGap after the second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using VallaTo.ObjectModel;
using VallaTo.SceneManagement;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class CalibratePhoneScene : Scene
    {
        /// <summary>
        /// Creates a new CalibratePhoneScene object.
        /// </summary>
        /// <param name="manager">The manager that handles all the Scene objects.</param>
        public CalibratePhoneScene( SceneManager manager )
            : base( manager, 0, 0, TransitionStyle.NoTransition )
        {
            // HandleInput must keep running while the message boxes sit on top of this scene,
            // because it is what refreshes _AccelX for the handler to sample.
            AlwaysAllowInput = true;
        }

        #region Event Handlers

        /// <summary>
        /// Option 0 is tested before the box ID, so option 0 from any message box raising this
        /// event writes both defaults and closes the calibration.
        /// </summary>
        private void EventManager_MessageBoxSceneEvent( object sender, MessageBoxSceneEventArgs e )
        {
            //check for default
            if ( e.OptionSelected == 0 )
            {
                SaveData.Instance.PhoneStableUnit = Global.DefaultPhoneStableUnit;
                SaveData.Instance.PhoneMaxGap = Global.DefaultPhoneMaxGap;
                ExitScene();

                return;
            }

            if ( e.MessageBoxID == (int)MessageBoxIDS.Calibrate1 )
            {
                // The upright value is whatever X reading HandleInput last stored before the
                // button was pressed.
                _Upright = _AccelX;
                MessageBoxScene secondStep = new MessageBoxScene( Manager, "Res_MessageBoxLarge",
                    (int)MessageBoxIDS.Calibrate2, 3, "MenuFont", 0, Strings.Misc_Calibrate2, false, Strings.Option_UseDefaults, Strings.Option_Finish );
                secondStep.ButtonScale = new Vector2( 0.75f );
                Manager.AddScene( secondStep );
            }
            else if ( e.MessageBoxID == (int)MessageBoxIDS.Calibrate2 )
            {
                _Down = _AccelX;
                // Stable unit is the midpoint and max gap the span between the two readings:
                // upright 0.2 and down 0.8 give 0.5 and 0.6. Equal readings would give a zero gap,
                // so the default replaces it; a negative span is kept as it is.
                SaveData.Instance.PhoneStableUnit = _Upright + ( _Down - _Upright ) / 2;
                float gap = _Down - _Upright;
                if ( gap == 0 )
                {
                    gap = Global.DefaultPhoneMaxGap;
                }

                SaveData.Instance.PhoneMaxGap = gap;
                ExitScene();
            }
        }

        #endregion

        #region Fields

        private float _Upright;
        private float _Down;
        private float _AccelX;

        private SpriteText _DebugText;

        #endregion

        #region Scene Members

        public override void UnhookEvents()
        {
            EventManager.Instance.MessageBoxSceneEvent -= EventManager_MessageBoxSceneEvent;
        }

        public override void HandleInput( InputState input )
        {
            base.HandleInput( input );

            // Back or Esc leaves without writing anything to SaveData.
            if ( GamePad.GetState( PlayerIndex.One ).Buttons.Back == ButtonState.Pressed ||
                input.EscPressed )
            {
                ExitScene();
                return;
            }

            if ( input.AccelReading.HasValue )
            {
                int xSign = 1;
                // The X sign is flipped when the display is LandscapeLeft, so both landscape
                // orientations are sampled in one consistent sign.
                if ( Manager.Game.Window.CurrentOrientation == DisplayOrientation.LandscapeLeft )
                {
                    xSign = -1;
                }

                Vector3 reading = input.AccelReading.Value * xSign;
                _AccelX = reading.X;
            }
        }

        public override void Initialise()
        {
            base.Initialise();

            EventManager.Instance.MessageBoxSceneEvent += EventManager_MessageBoxSceneEvent;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            MessageBoxScene setup = new MessageBoxScene( Manager, "Res_MessageBoxLarge",
                (int)MessageBoxIDS.Calibrate1, 3, "MenuFont", 0, Strings.Misc_Calibrate1, false, Strings.Option_UseDefaults, Strings.Option_Next );
            setup.ButtonScale = new Vector2( 0.75f );
            Manager.AddScene( setup );
        }

        #endregion
    }
}
