/*
 * Defines a fish behaviour state that is entered with its predecessor, exited, redirected at a
 * border and updated with a time step.
 */
using VallaTo.Common;

namespace JalvoTra.Core
{
    public interface IFishBehaviour
    {
        void StateEntered(IFishBehaviour previousBehaviour);

        void StateExited();

        void FishRedirect(PELRIVIKBorder border);

        void Update(float dt);
    }
}
