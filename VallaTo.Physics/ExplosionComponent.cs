/*
 * Declares an Explosion type holding an active flag, centre, radius and power, and an
 * ExplosionComponent that fits the physics manager's component list through IPhysics2DComponent.
 * Activate and both Process methods have empty bodies, so calling them changes no state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;

namespace VallaTo.Physics
{
    class Explosion
    {
        private bool _Active;
        private Vector2 _Centre;
        private float _Radius;
        private float _Power;

        public bool Active
        {
            get { return _Active; }
        }

        public void Activate(Vector2 centre, float radius, float power)
        {
        }

        public void Process(PELRIVIKObject physicsObject)
        {
        }
    }

    public class ExplosionComponent : IPhysics2DComponent
    {
        #region IPhysics2DComponent Members

        public void Process(float dt, List<PELRIVIKObject> physicsObjects)
        {
        }

        #endregion
    }
}
