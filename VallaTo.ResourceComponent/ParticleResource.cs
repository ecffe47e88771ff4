/*
 * A serializable record that pairs a resource ID with a two-dimensional particle effect, both as
 * data-contract members.
 */
using VallaTo.Particles2D;
using System.Runtime.Serialization;

namespace VallaTo.ResourceComponent
{
    [DataContract]
    public class ParticleResource
    {
        [DataMember]
        public string ResourceID;
        [DataMember]
        public ParticleEffect2D ParticleEffect;

        public ParticleResource()
        {
        }
    }
}
