/*
 * Runs two crosshair control bubbles taken from the HUD bubble pool, one on each inner third of
 * the screen. SetTracking assigns each one a fish and stores that fish's Y in TrackY. Update moves
 * each bubble to its tracked Y along an outward arc, with a bob. A tap near a control bubble
 * bursts a fresh pool bubble there, leaves the control bubble in place and increments
 * TotalBubblesUsed. Assemble must run first because it creates every per-slot array.
 */
using System;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using JalvoTra.Core;

namespace JalvoTra.Core {
	public class FishHuntBubbleController : ISceneObjectComponent {
		#region Fields

		private HUDInterface _HUD;
		private readonly Vector2 _BubbleSize = new Vector2(0.2f, 0.2f);
		private float[] _BaseX;

		private float[] _TrackY;
		/// <summary>
		/// Holds an index into the fishes passed to SetTracking, or -1 when the slot is free.
		/// </summary>
		private int[] _TrackIndexes;
		private int[] _BubbleDirection;
		private int[] _ControlBubbleIndexes;
		private float _BubbleHeight;
		private float _Angle;
		private int _TotalBubblesUsed;

		#endregion

		#region Construction

		public FishHuntBubbleController(HUDInterface hud) {
			_HUD = hud;
			_TotalBubblesUsed = 0;
		}

		#endregion

		#region Methods

		private bool TestBubbleTap(Bubble bub, Vector2 position, bool useLastPos) {
			// The hit radius is 2.8 times the bounds' far edge (Width + X). It is squared to
			// compare against squared distance.
			float radius = (bub.PELRIVIKBubble.BoundingShape.Bounds.Width + bub.PELRIVIKBubble.BoundingShape.Bounds.X) * 2.8f;
			radius *= radius;

			Vector2 distance = Vector2.Zero;
			if(!useLastPos) {
				distance = bub.PELRIVIKBubble.Transform2D.Position - position;
			}
			else {
				distance = bub.PELRIVIKBubble.Transform2D.LastPosition - position;
			}

			if(distance.LengthSquared() <= radius) {
				int bubbleIndex = _HUD.Bubbles.GetAvailableBubbleIndex();
				Bubble poolBubble = _HUD.Bubbles.Bubbles[bubbleIndex];
				poolBubble.Reset();
				poolBubble.PELRIVIKBubble.Transform2D.Position = bub.PELRIVIKBubble.Transform2D.Position;
				poolBubble.Activate(Vector2.Zero);
				poolBubble.Expand(_BubbleSize);
				_HUD.Bubbles.ExplodeBubble(poolBubble, false);

				_TotalBubblesUsed++;
				return true;
			}

			return false;
		}

		public void SetTracking(Fish[] fishes) {
			// Distances reset each call. Because the comparison uses <=, a later fish at equal
			// distance wins.
			float[] distances = new float[_TrackY.Length];
			for(int n = 0; n < distances.Length; n++) {
				distances[n] = Single.MaxValue;
			}

			for(int i = 0; i < fishes.Length; i++) {
				if(fishes[i] != null && fishes[i].PELRIVIKFish.Enabled && fishes[i].UnitHealth == fishes[i].Definition.InitialHealthUnit) {
					Vector2 fishPos = fishes[i].PELRIVIKFish.Transform2D.Position;
					for(int z = 0; z < distances.Length; z++) {
						Vector2 bubblePos = _HUD.Bubbles.Bubbles[_ControlBubbleIndexes[z]].PELRIVIKBubble.Transform2D.Position;

						int currentDir = Math.Sign(fishPos.X - bubblePos.X);
						int fishDir = Math.Sign(fishes[i].PELRIVIKFish.PhysicsObject2D.Velocity.X);
						// currentDir is the fish's side of the bubble and fishDir is its heading.
						// A tracked fish heading toward its own side is moving away, so it loses
						// the slot. A stationary fish has a fishDir of 0 and counts as
						// approaching.
						if(_TrackIndexes[z] == i && fishDir == currentDir) {
							_TrackIndexes[z] = -1;
						}

						// A slot held by another fish is never taken over, so a fish keeps its
						// slot until it moves away or becomes ineligible.
						if(_TrackIndexes[z] == i || _TrackIndexes[z] == -1) {
							if(fishDir != currentDir) {
								float dist = Math.Abs(fishPos.X - bubblePos.X);
								if(dist <= distances[z]) {
									distances[z] = dist;
									_TrackY[z] = fishPos.Y;
									_TrackIndexes[z] = i;
								}
							}
						}
					}
				}
				else {
					// Missing, disabled or damaged fish release any slot they hold.
					for(int z = 0; z < _TrackIndexes.Length; z++) {
						if(_TrackIndexes[z] == i) {
							_TrackIndexes[z] = -1;
						}
					}
				}
			}
		}

		#endregion

		#region Properties

		public float[] TrackY {
			get { return _TrackY; }
			set { _TrackY = value; }
		}

		public int TotalBubblesUsed {
			get { return _TotalBubblesUsed; }
		}

		#endregion

		#region ISceneObjectComponent Members

		public void AnimationFinished(AnimationEventArgs args) {
		}

		public void Assemble(ResourceManager gameResource, SceneLayer layer) {
			TextureResource texture = gameResource.GetTextureResource("Bubble");


			int n = 2;
			float xOffset = 40;
			_ControlBubbleIndexes = new int[n];
			_TrackY = new float[n];
			_TrackIndexes = new int[n];
			_BaseX = new float[n];
			_BubbleDirection = new int[n];
			_BubbleDirection[0] = -1;
			_BubbleDirection[1] = 1;

			float thirdWidth = PELRIVIKGlobal.Resolution.X / 3;

			for(int i = 0; i < _ControlBubbleIndexes.Length; i++) {
				_TrackIndexes[i] = -1;

				_ControlBubbleIndexes[i] = _HUD.Bubbles.GetAvailableBubbleIndex();
				Bubble bubble = _HUD.Bubbles.Bubbles[_ControlBubbleIndexes[i]];

				float basePos = i % 2 == 0 ? thirdWidth : thirdWidth * 2;
				// Directions of -1 and 1 shift the two bases 40 units toward the centre.
				_BaseX[i] = basePos + (xOffset * -_BubbleDirection[i]);
				bubble.PELRIVIKBubble.Transform2D.Position = new Vector2(_BaseX[i], PELRIVIKGlobal.Resolution.Y);

				PELRIVIKObjectFactory.Create2DLinkedSprite(bubble.PELRIVIKBubble, "Crosshair" + i.ToString(), texture, "Crosshair", Vector2.Zero, 0, Vector2.One, Vector4.One);

				bubble.Reset();
				bubble.Expand(_BubbleSize);
				bubble.Activate(Vector2.Zero);
				_BubbleHeight = bubble.PELRIVIKBubble.BoundingShape.Bounds.Height + bubble.PELRIVIKBubble.BoundingShape.Bounds.Y;

				_TrackY[i] = PELRIVIKGlobal.Resolution.Y;
			}

		}

		public void HandleInput(InputState input) {
			if(input.TapSample != null) {
				Vector2 pos = input.TapSample.Value.Position;
				for(int i = 0; i < _ControlBubbleIndexes.Length; i++) {
					Bubble bub = _HUD.Bubbles.Bubbles[_ControlBubbleIndexes[i]];
					// Each control bubble is tested separately, so one tap can burst at both.
					if(!TestBubbleTap(bub, pos, false)) {
						TestBubbleTap(bub, pos, true);
					}
				}
			}
		}

		public void Update(float dt) {
			_Angle += MathHelper.TwoPi * dt;
			for(int i = 0; i < _ControlBubbleIndexes.Length; i++) {
				Bubble bubble = _HUD.Bubbles.Bubbles[_ControlBubbleIndexes[i]];
				
				// Keeps the tracked Y within one bubble height of the screen edges.
				if(_TrackY[i] + _BubbleHeight < 0) {
					_TrackY[i] = _BubbleHeight;
				}
				else if(_TrackY[i] - _BubbleHeight > PELRIVIKGlobal.Resolution.Y) {
					_TrackY[i] = PELRIVIKGlobal.Resolution.Y - _BubbleHeight;
				}

				// At Y = ResY − h, percent is 0, angle is 90 and x = base. Halfway up, angle is 0
				// and x = base + 50 × direction. At Y = 0, angle is −90 and x returns to base. The
				// bubble therefore bulges 50 units outward at mid-screen.
				float percent = 1 - Math.Min(1, (_TrackY[i] / (PELRIVIKGlobal.Resolution.Y - _BubbleHeight)));
				float angle = 90 - (180 * percent);

				float bubbleX = _BaseX[i] + (float)Math.Cos(MathHelper.ToRadians(angle)) * (50 * _BubbleDirection[i]);

				bubble.PELRIVIKBubble.Transform2D.Position = new Vector2(bubbleX, _TrackY[i]);
				// _Angle advances one full turn per second, so the bubble bobs ±8 units once a
				// second.
				bubble.PELRIVIKBubble.Transform2D.Offset = new Vector2(0, ((float)Math.Sin(_Angle) * 8));
			}
		}

		#endregion

	}
}
