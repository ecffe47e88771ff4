/*
 * A hook bubble that carries a disabled corona light and an inner sprite named after a
 * FloatingBubbleObjects value. Setting HitCount to zero or below pops it once and starts it
 * falling. Update then accelerates it downward. Once the inner sprite drops a bubble height below
 * the screen, Update calls the controller's BubbleDestroyed and disables both sprites.
 */
using System;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.Physics;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;

namespace JalvoTra.Core {
	public class HookBubble {
		#region Fields

		private FishHookRopeAndBubbles _Controller;

		private PELRIVIKObject _PELRIVIKBubble;
		private PELRIVIKObject _PELRIVIKLight;
		private PELRIVIKObject _PELRIVIKInnerObject;

		private Vector2 _BubbleSize;

		private int _HitCount;

		private bool _Falling;

		#endregion

		#region Construction

		public HookBubble(FishHookRopeAndBubbles controller, ResourceManager gameRes, FloatingBubbleObjects innerObjectType, SceneLayer layer, Vector2 initialPosition) : this(controller, gameRes, innerObjectType, layer, initialPosition, new Vector2(0.3f, 0.3f)) {}

		public HookBubble(FishHookRopeAndBubbles controller, ResourceManager gameRes, FloatingBubbleObjects innerObjectType, SceneLayer layer, Vector2 initialPosition, Vector2 scale) {
			// The enum value's name also serves as the texture region for the inner sprite.
			string innerObject = Enum.GetName(typeof(FloatingBubbleObjects), innerObjectType);

			_Controller = controller;

			TextureResource texture = gameRes.GetTextureResource("Bubble");
			TextureResource colourTexture = gameRes.GetTextureResource("Colours");
			_PELRIVIKBubble = PELRIVIKObjectFactory.Create2DAnimatedSprite("HookBubble", texture, "Bubble", Vector2.Zero, 0, scale);
			_PELRIVIKBubble.DrawLinkedObjectsFirst = true;
			_PELRIVIKBubble.IndependentEnablement = true;
			new TransformController2D(_PELRIVIKBubble);
			new Physics2DObject(_PELRIVIKBubble, (int)PhysicsIDS.Bubble);
			// The bounds' far edges (Width + X, Height + Y) give the size that Update uses for its
			// off-screen test.
			_BubbleSize = new Vector2(_PELRIVIKBubble.BoundingShape.Bounds.Width + _PELRIVIKBubble.BoundingShape.Bounds.X, _PELRIVIKBubble.BoundingShape.Bounds.Height + _PELRIVIKBubble.BoundingShape.Bounds.Y);

			_PELRIVIKBubble.Transform2D.Position = initialPosition;

			_PELRIVIKLight = PELRIVIKObjectFactory.Create2DAnimatedSprite("Corona", colourTexture, "Corona", Vector2.Zero, 0, Global.CoronaColorScale * scale);
			_PELRIVIKLight.Disable();
			_PELRIVIKBubble.AddLinkedObject(_PELRIVIKLight);

			_PELRIVIKInnerObject = PELRIVIKObjectFactory.Create2DLinkedSprite(_PELRIVIKBubble, "InnerObject", texture, innerObject, Vector2.Zero, 0, new Vector2(0.75f, 0.75f), Vector4.One);
			new TransformController2D(_PELRIVIKInnerObject);


			// With a null layer, the bubble is built but not added to any layer.
			if(layer != null) {
				layer.AddObject(_PELRIVIKBubble);
			}

			// The starting hit count comes from the current level data.
			_HitCount = LevelData.Instance.HookBubbleHitCount;
			Active = true;
		}

		#endregion

		#region Methods

		private void Explode() {
			// This is the sprite's Active flag, which is separate from this class's Active
			// property.
			_PELRIVIKBubble.Active = false;
			_PELRIVIKBubble.Sprite2D.SetTextureRegion("BubblePop");
			_PELRIVIKBubble.Sprite2D.AnimationComponent.SetAnimation("Explode");
			_PELRIVIKBubble.TransformController2D.SetScaleTransform(new Vector2(1.2f, 1.2f), 0.25f, true);

			_Falling = true;
		}

		public void Update(float dt) {
			// The inner sprite is disabled below, which ends this branch, so BubbleDestroyed is
			// reported only once.
			if(_Falling && _PELRIVIKInnerObject.Enabled) {
				// Adds one screen height per second of downward velocity every second, which acts
				// as constant gravity.
				_PELRIVIKBubble.PhysicsObject2D.Velocity += new Vector2(0, PELRIVIKGlobal.Resolution.Y * dt);
				if(_PELRIVIKInnerObject.BoundingShape.PositionBounds.Top > PELRIVIKGlobal.Resolution.Y + _BubbleSize.Y) {
					_Controller.BubbleDestroyed();

					_PELRIVIKBubble.Disable();
					_PELRIVIKInnerObject.Disable();

					Active = false;
				}
			}
		}

		#endregion

		#region Properties

		public bool Active {
			get; set;
		}

		public PELRIVIKObject PELRIVIKBubble {
			get { return _PELRIVIKBubble; }
		}

		public PELRIVIKObject PELRIVIKLight {
			get { return _PELRIVIKLight; }
		}

		public Vector2 BubbleSize {
			get { return _BubbleSize; }
		}

		public int HitCount {
			get { return _HitCount; }
			set {
				_HitCount = value;
				// The !_Falling guard stops a later hit on a popped bubble from running Explode
				// again.
				if(_HitCount <= 0 && !_Falling) {
					Explode();
				}
			}
		}

		public bool Falling {
			get { return _Falling; }
		}

		#endregion
	}
}
