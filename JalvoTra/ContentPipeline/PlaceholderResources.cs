using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using VallaTo.Common;
using VallaTo.ResourceComponent;

namespace JalvoTra.ContentPipeline
{
    /// <summary>
    /// A texture resource with its built placeholder: the processor's output, the writer's input.
    /// </summary>
    public class PlaceholderTextureResource : TextureResource
    {
        public Texture2DContent Content;
        public PELRIVIKBitArray Mask;
    }

    /// <summary>
    /// An audio resource with its built placeholder sound effect.
    /// </summary>
    public class PlaceholderAudioResource : AudioResource
    {
        public SoundEffectContent Content;
    }
}
