using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using VallaTo.Audio;
using VallaTo.Common;
using VallaTo.SceneManagement;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;

namespace JalvoTra.Core
{
	/// <summary>
	/// Plays the theme and shows a full-screen splash, then goes to the main menu after OnTime
	/// seconds or on a tap.
	/// </summary>
	public class SplashScene : Scene
	{
		/// <summary>
		/// How long, in seconds, the splash stays up when the player does nothing.
		/// </summary>
		private const float OnTime = 5f;
		private float _Timer = 0;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="JalvoTra.Core.SplashScene"/> class.
		/// </summary>
		/// <param name='manager'>
		/// The Scene Manager
		/// </param>
		public SplashScene(SceneManager manager) : base(manager)
		{
		}
		
		public override void UnhookEvents ()
		{
			// Nothing at the moment
		}
		
		/// <summary>
		/// Handles input.
		/// </summary>
		/// <param name='input'>
		/// The input.
		/// </param>
		public override void HandleInput(InputState input)
		{
			base.HandleInput(input);
			
			// A tap skips ahead by filling the timer, so the next Update moves on to the menu.
			if(input.TapSample.HasValue) _Timer = OnTime;
		}
		
		/// <summary>
		/// Loads the content.
		/// </summary>
		public override void LoadContent ()
		{
			base.LoadContent ();
			
			// Kick start the music
			if(!SaveData.Instance.MuteMusic) AudioManager.Instance.PlaySong("Music\\Theme");
			
			// Create the splash screen
			ResourceManager res = _Content.Load<ResourceManager>("Res_SplashScreen");
			TextureResource tex = res.GetTextureResource("SplashScreen");
			PELRIVIKObject splashSprite = PELRIVIKObjectFactory.Create2DSprite("Splash", tex, "Splash", Vector2.Zero, 0, Vector2.One);
			
			// Create the scene layer
			SceneLayer layer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y), splashSprite);
			SceneLayers.Add(layer);
		}
		
		/// <summary>
		/// Update the Scene.
		/// </summary>
		/// <param name="dt">Frame Step</param>
		public override void Update(float dt)
		{
			base.Update(dt);
			
			_Timer += dt;
			// Once the timer passes OnTime, this runs on every later frame until the scene is
			// removed.
			if(_Timer >= OnTime) {
				MFLoadingScene.Load(Manager, true, "", "", new MenuScene(Manager));
			}
		}
	}
}
