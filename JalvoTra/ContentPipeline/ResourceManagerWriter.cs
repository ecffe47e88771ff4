/*
 * Serialises a processed ResourceManager into the compiled content file. The order is: the group
 * name, then each texture with its mask, ID, pixel content and regions (each region with its
 * custom parameters and animations), then each audio resource with its settings and either a song
 * URI or sound effect content. The reading side has to read fields in exactly this order and with
 * these types, so any change here must be matched there. The two runtime methods name the
 * VallaTo.ResourceComponent types used to load the data.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using VallaTo.Common;
using VallaTo.ResourceComponent;

namespace JalvoTra.ContentPipeline
{
    /// <summary>
    /// Writes a processed ResourceManager in exactly the order ResourceManagerContentReader.Read reads it.
    /// </summary>
    [ContentTypeWriter]
    public class ResourceManagerWriter : ContentTypeWriter<ResourceManager>
    {
        protected override void Write(ContentWriter output, ResourceManager value)
        {
            output.Write(value.GroupName);

            output.Write(value.TextureResources.Count);
            foreach (TextureResource resource in value.TextureResources.Values)
            {
                // The cast works only on output from ResourceManagerProcessor. A plain
                // TextureResource would throw an InvalidCastException here.
                PlaceholderTextureResource texture = (PlaceholderTextureResource)resource;

                // The bit count comes before the packed integers of the mask, because the integer
                // array alone does not tell the exact number of pixels.
                output.Write(texture.TextureWidth * texture.TextureHeight);
                output.WriteObject(texture.Mask.IntArray);
                output.Write(texture.ResourceID);
                output.WriteObject(texture.Content);

                output.Write(texture.Regions.Count);
                foreach (KeyValuePair<string, RegionDefinition> region in texture.Regions)
                {
                    output.Write(region.Key);
                    output.WriteObject(region.Value.Region);
                    output.Write(region.Value.Handle);

                    // A null parameter or animation dictionary is written as a count of 0, so
                    // every region always has both counts.
                    Dictionary<string, float> customParams = region.Value.CustomParams ?? new Dictionary<string, float>();
                    output.Write(customParams.Count);
                    foreach (KeyValuePair<string, float> param in customParams)
                    {
                        output.Write(param.Key);
                        output.Write(param.Value);
                    }

                    Dictionary<string, Animation2DDefinition> animations = region.Value.Animations ?? new Dictionary<string, Animation2DDefinition>();
                    output.Write(animations.Count);
                    foreach (KeyValuePair<string, Animation2DDefinition> anim in animations)
                    {
                        output.Write(anim.Key);
                        output.Write(anim.Value.Offset);
                        output.Write(anim.Value.CellWidth);
                        output.Write(anim.Value.CellHeight);
                        output.Write(anim.Value.Columns);
                        output.Write(anim.Value.Frames);
                        output.Write(anim.Value.FPS);
                        // The loop behaviour goes through WriteObject and the content type
                        // writers, unlike the other animation fields, which are written as plain
                        // values.
                        output.WriteObject(anim.Value.LoopBehaviour);
                        output.Write(anim.Value.RaiseStatusEvent);
                        output.Write(anim.Value.KeyFrame);
                    }
                }
            }

            // After the processor, AudioResources is never null, so Count is safe to read here.
            output.Write(value.AudioResources.Count);
            foreach (AudioResource resource in value.AudioResources.Values)
            {
                PlaceholderAudioResource audio = (PlaceholderAudioResource)resource;

                output.Write(audio.ResourceID);
                output.Write(audio.IsSong);
                output.Write(audio.Loop);
                output.Write(audio.Instance);
                output.Write(audio.Volume);
                output.Write(audio.Pitch);
                output.Write(audio.MinPitchVariant);
                output.Write(audio.MaxPitchVariant);
                output.Write(audio.MinVolumeVariant);
                output.Write(audio.MaxVolumeVariant);
                output.Write(audio.MaxInstances);

                // A song writes its URI, or an empty string if it has none. A sound effect writes
                // its converted content instead.
                if (audio.IsSong)
                    output.Write(audio.SongURI ?? string.Empty);
                else
                    output.WriteObject(audio.Content);
            }
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            // These assembly-qualified names must match the runtime types exactly, or the content
            // will fail to load.
            return "VallaTo.ResourceComponent.ResourceManager, VallaTo.ResourceComponent";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "VallaTo.ResourceComponent.ResourceManagerContentReader, VallaTo.ResourceComponent";
        }
    }
}
