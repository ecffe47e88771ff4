/*
 * Holds a 3D position, quaternion rotation and scale for a PELRIVIKObject and combines them into
 * one World matrix. Unlike the 2D transform it has no origin, offset, rotation limits or linked
 * objects.
 */
namespace VallaTo.ObjectModel
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// A 3D transform. World is built on construction and again whenever a property is set.
    /// </summary>
    public class Transform3D
    {
        private PELRIVIKObject _PELRIVIKObject;
        private Vector3 _Position;
        private Quaternion _Rotation;
        private Vector3 _Scale;
        private Matrix _World;

        public Transform3D(PELRIVIKObject pelrivikObject, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            _PELRIVIKObject = pelrivikObject;
            _Position = position;
            _Rotation = rotation;
            _Scale = scale;
            SetMatrices();
        }

        public Vector3 Position
        {
            get { return _Position; }
            set
            {
                _Position = value;
                SetMatrices();
            }
        }

        public Quaternion Rotation
        {
            get { return _Rotation; }
            set
            {
                _Rotation = value;
                SetMatrices();
            }
        }

        public Vector3 Scale
        {
            get { return _Scale; }
            set
            {
                _Scale = value;
                SetMatrices();
            }
        }

        public Matrix World { get { return _World; } }

        /// <summary>
        /// In XNA's row-vector order the product scales first, then rotates, then translates, so
        /// scaling happens along the object's local axes before the rotation.
        /// </summary>
        private void SetMatrices()
        {
            _World = Matrix.CreateScale(_Scale) * 
                     Matrix.CreateFromQuaternion(_Rotation) * 
                     Matrix.CreateTranslation(_Position);
        }
    }
}
