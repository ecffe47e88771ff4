/*
 * Ties the game loop to the engine. LoadContent reads the save, loads the two data assets through
 * their own content manager, then builds the scene manager and applies the saved mute flags to the
 * audio. Each Update and Draw passes the frame's elapsed seconds to the scene manager.
 * SaveData.Instance is the state shared across the run: it is read when content loads and written
 * back on exit.
 */
using JalvoTra.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Audio;
using VallaTo.Common;
using VallaTo.SceneManagement;

namespace JalvoTra
{
    /// <summary>
    /// Sets up the back buffer at the engine's resolution, loads the save and the game data, and
    /// hands each frame to the scene manager, which starts with the studio logo.
    /// </summary>
    public class JalvoTraGame : Game
    {
        private GraphicsDeviceManager _Graphics;
        private SceneManager _SceneManager;

        public JalvoTraGame()
        {
            _Graphics = new GraphicsDeviceManager(this);
            _Graphics.PreferredBackBufferWidth = PELRIVIKGlobal.Resolution.X;
            _Graphics.PreferredBackBufferHeight = PELRIVIKGlobal.Resolution.Y;
            Content.RootDirectory = "Content";
            // The pointer is the finger on the PC build.
            IsMouseVisible = true;
        }

        protected override void LoadContent()
        {
            // This must run before the mute calls below, which read SaveData.Instance.
            SaveData.LoadFromFile();

            // A separate content manager, rooted at JalvoTraDataContent rather than at Content's
            // root, loads the two data assets.
            ContentManager dataContent = new ContentManager(Services, "JalvoTraDataContent");
            GameData.SetInstance(dataContent.Load<GameData>("GameData"));
            SceneryObjectData.SetInstance(dataContent.Load<SceneryObjectData>("SceneryObjectData"));

            _SceneManager = new SceneManager(this, _Graphics, Global.GameSurfaceFormat);
            AudioManager.Instance.MuteMusic(SaveData.Instance.MuteMusic);
            AudioManager.Instance.MuteEffects(SaveData.Instance.MuteEffects);

            _SceneManager.AddScene(new TelvariaScene(_SceneManager));
        }

        protected override void Update(GameTime gameTime)
        {
            // This is set before Update so that scenes reading GameTime during this frame see the
            // current value.
            _SceneManager.GameTime = gameTime;
            _SceneManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            _SceneManager.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);

            base.Draw(gameTime);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            // Writes back the save state that was read in LoadContent.
            SaveData.Instance.SaveToFile();

            base.OnExiting(sender, args);
        }
    }
}
