/*
 * Drops fish food from a fixed pool of 30 sprites. Assemble must run first: it builds the pool,
 * registers each piece with the scene's physics and adds it to the layer. Each tap then drops one
 * piece from the top of the screen at the tap's X. Update reports each enabled piece that has
 * passed the bottom edge to the fish-tank scene.
 */
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using JalvoTra.Core;

namespace JalvoTra.Core {
	public class FishFoodController : ISceneObjectComponent {
		#region Fields

		private const int MaxFood = 30;

		private HUDInterface _HUD;
		private PELRIVIKObject[] _Food;

		private string[] FoodNames = new string[]{ "Food1", "Food2", "Food3", "Food4" };

		#endregion

		#region Construction

		public FishFoodController(HUDInterface hud) {
			_HUD = hud;
		}

		#endregion

		#region Methods

		private void AddFood(Vector2 position) {
			// Takes the first disabled piece; when all 30 are enabled, the tap is ignored.
			int availFoodIndex = -1;
			for(int i = 0; i < _Food.Length; i++) {
				if(_Food[i].Enabled == false) {
					availFoodIndex = i;
					break;
				}
			}

			if(availFoodIndex > -1) {
				_Food[availFoodIndex].Sprite2D.ComponentColor = Vector4.One;
				_Food[availFoodIndex].Transform2D.Scale = Vector2.One;
				_Food[availFoodIndex].Transform2D.Position = position;

				int n = RandomHelper.NextInt(0, FoodNames.Length);
				string foodName = FoodNames[n];
				_Food[availFoodIndex].Sprite2D.SetTextureRegion(foodName);
				// Each piece falls to 1.5 times the screen height over 4 to 8 seconds (8 × 0.5–1).
				// The texture region is reset on every reuse.
				_Food[availFoodIndex].TransformController2D.SetPositionTransform(position, new Vector2(position.X, PELRIVIKGlobal.Resolution.Y * 1.5f), 8f * RandomHelper.NextFloat(0.5f, 1), true);

				_Food[availFoodIndex].Enable();
			}

		}

		#endregion

		#region ISceneObjectComponent Members

		public void AnimationFinished(AnimationEventArgs args) {
		}

		public void Assemble(ResourceManager gameResource, SceneLayer layer) {
			TextureResource texture = gameResource.GetTextureResource("FishFood");

			_Food = new PELRIVIKObject[MaxFood];
			for(int i = 0; i < MaxFood; i++) {
				_Food[i] = PELRIVIKObjectFactory.Create2DAnimatedSprite("Food" + i.ToString(), texture, "Food1", Vector2.Zero, 0, Vector2.One);
				new TransformController2D(_Food[i]);
				// The value 7 is the physics ID given to food pieces.
				new Physics2DObject(_Food[i], 7);

				_Food[i].Disable();
				_HUD.GameScene.Physics.AddCollider(_Food[i]);
				layer.AddObject(_Food[i]);
			}
		}

		public void HandleInput(InputState input) {
			if(input.TapSample != null) {
				AddFood(new Vector2(input.TapSample.Value.Position.X, 0));
			}
		}

		public void Update(float dt) {
			for(int i = 0; i < _Food.Length; i++) {
				// The cast requires the HUD's game scene to be a FishTankGameScene.
				if(_Food[i].Enabled && _Food[i].Transform2D.Position.Y > PELRIVIKGlobal.Resolution.Y) {
					((FishTankGameScene)_HUD.GameScene).FoodRemoved(_Food[i]);
				}
			}
		}

		#endregion

		#region Properties

		public PELRIVIKObject[] Food {
			get { return _Food; }
		}

		#endregion
	}
}
