namespace JalvoTra.Core
{
    using System;
    using VallaTo.Common;
    using VallaTo.ObjectModel;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Fish Behaviour of avoiding Bubbles.
    /// </summary>
    public class FBAvoidBubbles : IFishBehaviour
    {
        /// <summary>
        /// Parent Fish.
        /// </summary>
        private Fish _Fish;

        /// <summary>
        /// Bubble to avoid.
        /// </summary>
        private Bubble _AvoidBubble;

        /// <summary>
        /// Initialises a new instance of the AvoidBubbles class.
        /// </summary>
        /// <param name="fish">Parent Fish.</param>
        public FBAvoidBubbles(Fish fish)
        {
            this._Fish = fish;
        }

        /// <summary>
        /// Fired when the state has been entered.
        /// </summary>
        /// <param name="previousBehaviour">Previous Behaviour.</param>
        public void StateEntered(IFishBehaviour previousBehaviour)
        {
            // This state can only be entered from FBIdle; any other previous behaviour makes the
            // cast throw.
            this._AvoidBubble = ((FBIdle)previousBehaviour).ThreatBubble;
        }

        /// <summary>
        /// Fired when the state is exited.
        /// </summary>
        public void StateExited()
        {
        }

        /// <summary>
        /// Redirects a Fish.
        /// </summary>
        /// <param name="border">Fish Display Area.</param>
        public void FishRedirect(PELRIVIKBorder border)
        {
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="dt">Delta Time.</param>
        public void Update(float dt)
        {
            // A new impulse is applied only once the fish has slowed, which prevents speed
            // building up every frame.
            if (this._Fish.PELRIVIKFish.PhysicsObject2D.VelocityLengthSquared <= (this._Fish.Definition.MinVelocityImpulse * 2f))
            {
                Vector2 threatOffset = this._AvoidBubble.PELRIVIKBubble.Transform2D.Position - this._Fish.PELRIVIKFish.Transform2D.Position;
                float lenSqr = threatOffset.LengthSquared();
                // Global.ThreatBubbleDistance is compared with a squared length, so it holds a
                // squared distance.
                if (lenSqr > Global.ThreatBubbleDistance)
                {
                    this._Fish.ChangeBehaviour(FishBehaviour.Idle);
                    return;
                }

                float fleeAngle = PELRIVIKMathHelper.TurnToFace(this._AvoidBubble.PELRIVIKBubble.Transform2D.Position, this._Fish.PELRIVIKFish.Transform2D.Position, this._Fish.PELRIVIKFish.Transform2D.Rotation, 1f);
                Vector2 dir = new Vector2((float)Math.Cos(fleeAngle), (float)Math.Sin(fleeAngle));
                Vector2 vel = dir * this._Fish.Definition.VelocityImpulse;
                this._Fish.PELRIVIKFish.PhysicsObject2D.ApplyImpulse(vel);
            }

            // Once health is back at the danger threshold or above, the fish returns to idle, even
            // if the bubble is still near.
            if (this._Fish.UnitHealth >= Global.DangerUnitHealth)
            {
                this._Fish.ChangeBehaviour(FishBehaviour.Idle);
            }
        }
    }
}
