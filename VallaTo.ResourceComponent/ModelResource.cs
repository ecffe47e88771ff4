/*
 * Pairs a resource ID and texture file names, serialized as data-contract members, with a Model
 * that is held at run time and not serialized; GetTypeName returns the label Model3D.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace VallaTo.ResourceComponent
{
    [DataContract]
    public class ModelResource
    {
        [DataMember]
        public string ResourceID;
        [DataMember]
        public string TextureFilenameWithPath;
        [DataMember]
        public string TextureFilename;

        Model _Model;

        public static string GetTypeName
        {
            get { return "Model3D"; }
        }

        public ModelResource()
        {
        }


        public Model Model
        {
            get { return _Model; }
            set { _Model = value; }
        }
    }
}
