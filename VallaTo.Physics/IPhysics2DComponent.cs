/*
 * Contract for one physics step: Process gets the step length and the manager's body list and
 * updates the bodies in place.
 */
using System.Collections.Generic;
using VallaTo.ObjectModel;

namespace VallaTo.Physics
{
    public interface IPhysics2DComponent
    {
        void Process(float dt, List<PELRIVIKObject> physicsObjects);
    }
}
