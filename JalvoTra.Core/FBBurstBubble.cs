/*
 * Fish behaviour that chases a bubble handed over by the idle state and bursts it on contact.
 * While the fish has slowed to the definition's threshold, each Update pushes it toward the
 * bubble. The behaviour returns to Idle once the bubble bursts, becomes unstable or goes inactive.
 */
using System;
using VallaTo.Common;
using Microsoft.Xna.Framework;

namespace JalvoTra.Core {
	public class FBBurstBubble : IFishBehaviour {
		#region Fields

		private Fish _Fish;
		private Bubble _ChaseBubble;

		#endregion

		#region Construction

		public FBBurstBubble(Fish fish) {
			_Fish = fish;
		}

		#endregion

		#region IFishBehaviour Members

		public void StateEntered(IFishBehaviour previousBehaviour) {
			// The previous behaviour must be an FBIdle; any other type makes this cast throw
			// InvalidCastException.
			_ChaseBubble = ((FBIdle)previousBehaviour).ChaseBubble;
		}

		public void StateExited() {
		}

		public void FishRedirect(VallaTo.Common.PELRIVIKBorder border) {
		}

		public void Update(float dt) {
			float distanceSqr = (_ChaseBubble.PELRIVIKBubble.Transform2D.Position - _Fish.PELRIVIKFish.Transform2D.Position).LengthSquared();
			if(_Fish.PELRIVIKFish.PhysicsObject2D.VelocityLengthSquared <= _Fish.Definition.MinVelocityImpulse) {
				float difAngle = PELRIVIKMathHelper.TurnToFace(_Fish.PELRIVIKFish.Transform2D.Position, _ChaseBubble.PELRIVIKBubble.Transform2D.Position, _Fish.PELRIVIKFish.Transform2D.Rotation, 1f);

				Vector2 difVector = new Vector2((float)Math.Cos(difAngle), (float)Math.Sin(difAngle));

				float distScale = 90000;
				// The impulse scales with squared distance over 90000 (300 units squared), clamped
				// to 0.4–1. At 150 units, 22500/90000 = 0.25, which is raised to 0.4.
				float impElapsed = Math.Max(0.4f, Math.Min(1, distanceSqr / distScale));
				Vector2 imp = difVector * (_Fish.Definition.VelocityImpulse * impElapsed);
				_Fish.PELRIVIKFish.PhysicsObject2D.ApplyImpulse(imp);
			}

			if(!_ChaseBubble.Unstable) {
				// The contact test compares squared distance with the sum of the squared radii.
				// Radii of 10 and 20 give 500, so the burst fires within about 22.4 units.
				float r = (_ChaseBubble.PELRIVIKBubble.BoundingShape.Radius * _ChaseBubble.PELRIVIKBubble.BoundingShape.Radius) + (_Fish.PELRIVIKFish.BoundingShape.Radius * _Fish.PELRIVIKFish.BoundingShape.Radius);
				if(distanceSqr < r) {
					_Fish.GameScene.BubbleControl.ExplodeBubble(_ChaseBubble, false);
					_Fish.ChangeBehaviour(FishBehaviour.Idle);
				}
			}
			else {
				_Fish.ChangeBehaviour(FishBehaviour.Idle);
			}

			if(!_ChaseBubble.Active) {
				_Fish.ChangeBehaviour(FishBehaviour.Idle);
			}
		}

		#endregion
	}
}
