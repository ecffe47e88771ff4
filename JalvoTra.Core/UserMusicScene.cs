/*
 * Shows a yes/no prompt about the player's music through a message box scene and listens on the
 * shared message-box event. The reply either stops the media player or records that game music is
 * not allowed, then queues a slow MFLoadingScene that loads a SplashScene.
 */
namespace JalvoTra.Core {
    using System;
    using VallaTo.Common;
    using VallaTo.SceneManagement;
    using Microsoft.Xna.Framework.Media;

    /// <summary>
    /// Asks whether to stop the player's own music, records the answer in PELRIVIKGlobal.NoMusicAllowed,
    /// then hands over to the loading scene that brings in the splash screen.
    /// </summary>
    public class UserMusicScene : Scene {
        public UserMusicScene(SceneManager manager) : base(manager,
                                                            0.0f,
                                                            0.0f,
                                                            TransitionStyle.NoTransition) {
        }

        private void EventManager_MessageBoxSceneEvent(object sender, MessageBoxSceneEventArgs e) {
            if (e.MessageBoxID == 0) {
                // Option 0 stops the media player and leaves game music allowed; any other option
                // sets NoMusicAllowed, which MFLoadingScene checks before playing loading audio.
                if (e.OptionSelected == 0) {
                    MediaPlayer.Stop();
                    PELRIVIKGlobal.NoMusicAllowed = false;
                }
                else {
                    PELRIVIKGlobal.NoMusicAllowed = true;
                }
                // MFLoadingScene turns empty text into "Loading...", and 0.15 overrides its 0.1
                // multiplier, so the plate slides in over 0.3 seconds and out over 0.225.
                MFLoadingScene.Load(Manager, true, string.Empty,
                    string.Empty, false, 0.15f, new SplashScene(Manager));
            }
        }

        public override void UnhookEvents() {
            EventManager.Instance.MessageBoxSceneEvent -= new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
        }

        public override void Initialise() {
            base.Initialise();
            EventManager.Instance.MessageBoxSceneEvent += new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
            MessageBoxScene mbs = new MessageBoxScene(Manager, "Res_MessageBoxLarge",
                                        0, 3, "MenuFont",
                                        0, Strings.Misc_UserMusicPrompt, false, Strings.Option_Yes,
                                        Strings.Option_No);
            Manager.AddScene(mbs);
        }

        public override void LoadContent() {
            base.LoadContent();
        }
    }
}
