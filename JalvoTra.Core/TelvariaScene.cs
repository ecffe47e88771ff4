/*
 * Shows an intro logo: it loads the logo and intro sound, plays the sound, and fades the logo in
 * over two seconds. After holding the logo for a second, it hands over to a loading scene. The
 * next scene is UserMusicScene when the game lacks control of the media player, and SplashScene
 * otherwise.
 */
using System;
using VallaTo.Audio;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace JalvoTra.Core
{
	public class TelvariaScene : Scene
	{
		private const float FadeInTime = 2f;
		private const float StartScale = 0.125f;

		private float mSequenceTimer;
		private float mPauseTimer;
		private PELRIVIKObject mLogo;

		public TelvariaScene(SceneManager manager)
			: base(manager, 0f, 0f, TransitionStyle.Fade)
		{
		}

		public override void UnhookEvents()
		{
		}

		public override void LoadContent()
		{
			base.LoadContent();

			ResourceManager resource = _Content.Load<ResourceManager>("Res_Telvaria");
			AudioManager.Instance.AddSound(this, resource.AudioResources["Intro"]);

			TextureResource logoTexture = resource.GetTextureResource("Logo");
			mLogo = PELRIVIKObjectFactory.Create2DSprite("Logo", logoTexture, "Logo",
				Vector2.Zero, 0f, Vector2.One, Vector4.Zero);

			Rectangle viewport = new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y);
			SceneLayer logoLayer = SceneLayerFactory.Create2DUIBatchLayer(this, viewport,
				new PELRIVIKObject[] { mLogo });
			_SceneLayers.Add(logoLayer);

			AudioManager.Instance.PlaySound(this, "Intro");
		}

		public override void Update(float dt)
		{
			base.Update(dt);

			// Timers run only while the scene is fully active, so the fade starts after the
			// scene's own transition.
			if (State != SceneState.Active)
			{
				return;
			}

			mSequenceTimer += dt;
			// Alpha ramps linearly and is clamped, e.g. 0.5 after one second; all four colour
			// channels scale together.
			float alpha = Math.Min(1f, mSequenceTimer / FadeInTime);
			mLogo.Sprite2D.ComponentColor = new Vector4(alpha, alpha, alpha, alpha);

			if (alpha == 1f)
			{
				mPauseTimer += dt;
				if (mPauseTimer >= 1f)
				{
					// GameHasControl is false while the user plays their own music, so that case
					// goes to UserMusicScene; the return stops SplashScene from also being loaded.
					if (!MediaPlayer.GameHasControl)
					{
						MFLoadingScene.Load(Manager, true, "", "", false, 0.15f,
							new Scene[] { new UserMusicScene(Manager) });
						return;
					}

					MFLoadingScene.Load(Manager, true, "", "", false, 0.15f,
						new Scene[] { new SplashScene(Manager) });
				}
			}
		}

		public override void Draw(float dt)
		{
			// The black clear is the backdrop the logo fades in against.
			Manager.GraphicsDevice.Clear(Color.Black);
			base.Draw(dt);
		}
	}
}
