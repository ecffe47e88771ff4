/*
 * Plays a three-ring expanding bomb effect from a fixed pool of sprites that are created once and
 * kept disabled. Activate resets each ring's scale, colour and transforms, enables it and starts a
 * countdown. Update must be called every frame to run that countdown down and then disable all
 * three rings.
 */
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using VallaTo.ResourceComponent;

namespace JalvoTra.Core {
	public class BombRing {
		#region Fields

		private const float BombRingTime = 0.75f;

		private PELRIVIKObject[] _PELRIVIKBombRing;
		private float _BombRingTimer;

		#endregion

		#region Construction

		/// <summary>
		/// Rings start centred on screen. Each gets its own TransformController2D, which Activate
		/// later drives through the object's TransformController2D property.
		/// </summary>
		public BombRing(ResourceManager gameResource, SceneLayer layer) {
			string textureResourceName = @"Bubble";
			TextureResource texture = gameResource.GetTextureResource(textureResourceName);

			_PELRIVIKBombRing = new PELRIVIKObject[3];
			for(int i = 0; i < _PELRIVIKBombRing.Length; i++) {
				_PELRIVIKBombRing[i] = PELRIVIKObjectFactory.Create2DAnimatedSprite("BombRing", texture, "Bomb", new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2), 0, Vector2.One);
				new TransformController2D(_PELRIVIKBombRing[i]);
				_PELRIVIKBombRing[i].Disable();
			}

			layer.AddObjects(_PELRIVIKBombRing);
		}

		#endregion

		#region Methods

		public void Activate(Vector2 position) {
			for(int i = 0; i < _PELRIVIKBombRing.Length; i++) {
				// Ring 0 starts at scale 0.1 and grows over 0.75 s, ring 1 starts at 0.05 over
				// 1.75 s, and ring 2 starts at 0 over 2.75 s, all growing toward 18.
				float scale = 0.1f - 0.05f * i;
				float time = BombRingTime + (i * 1);

				_PELRIVIKBombRing[i].Transform2D.Scale = new Vector2(scale, scale);
				_PELRIVIKBombRing[i].Sprite2D.ComponentColor = Vector4.One;
				_PELRIVIKBombRing[i].TransformController2D.SetScaleTransform(new Vector2(18, 18), time);
				_PELRIVIKBombRing[i].TransformController2D.SetRotationTransform(0, 360, RandomHelper.NextFloat(0.2f, BombRingTime), WrapBehaviour.Loop);
				_PELRIVIKBombRing[i].Enable();
				
			}

			// 3.5 × 0.75 = 2.625 s, so every ring is hidden before ring 2's 2.75 s growth
			// finishes.
			_BombRingTimer = 3.5f * BombRingTime;
		}

		public void Update(float dt) {
			if(_BombRingTimer > 0) {
				_BombRingTimer -= dt;
				if(_BombRingTimer <= 0) {
					for(int i = 0; i < _PELRIVIKBombRing.Length; i++) {
						_PELRIVIKBombRing[i].Disable();
					}
				}
			}
		}

		#endregion
	}
}
