/*
 * Declares view, projection and position fields; Update takes a time step and changes nothing.
 */
using Microsoft.Xna.Framework;

namespace VallaTo.Common
{
    public class Camera3D
    {
        private Matrix _View;
        private Matrix _Projection;
        private Vector3 _Position;

        public void Update(float dt)
        {
            
        }
    }
}
