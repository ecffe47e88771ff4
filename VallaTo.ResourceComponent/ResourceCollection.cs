/*
 * Groups texture, particle, audio and model resources into four string-keyed dictionaries, each
 * created empty at construction and serialized as a data-contract member; adding an existing key
 * with Add throws.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaTo.ResourceComponent
{
    [DataContract]
    public class ResourceCollection
    {
        [DataMember]
        public Dictionary<string, TextureResource> TextureResources = new Dictionary<string,TextureResource>();
        [DataMember]
        public Dictionary<string, ParticleResource> ParticleResources = new Dictionary<string, ParticleResource>();
        [DataMember]
        public Dictionary<string, AudioResource> AudioResources = new Dictionary<string, AudioResource>();
        [DataMember]
        public Dictionary<string, ModelResource> ModelResources = new Dictionary<string, ModelResource>();
    }
}
