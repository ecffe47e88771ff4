/*
 * Swaps the contents of every texture and sound in an imported ResourceManager for generated
 * placeholders, and keeps all of their metadata. Textures become a bitmap filled with one colour,
 * plus a pixel mask of the same size. Sound effects become a converted silent wave, and songs keep
 * only their metadata. The processed manager is returned as the same object, ready for
 * ResourceManagerWriter, which expects exactly these placeholder types.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Audio;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using VallaTo.Common;
using VallaTo.ResourceComponent;

namespace JalvoTra.ContentPipeline
{
    /// <summary>
    /// Gives every texture resource a blank placeholder, a flat-filled Color texture of its TextureWidth x
    /// TextureHeight with its pixel mask made from it, and every sound effect a short silent placeholder.
    /// </summary>
    [ContentProcessor(DisplayName = "ResourceManager Processor - VallaTo")]
    public class ResourceManagerProcessor : ContentProcessor<ResourceManager, ResourceManager>
    {
        /// <summary>
        /// Opaque fill colours; each texture takes one by its ID, so neighbouring placeholders can be told apart.
        /// </summary>
        static readonly Color[] FillColors =
        {
            new Color(70, 110, 170), new Color(200, 120, 60), new Color(90, 160, 90), new Color(170, 80, 130),
            new Color(200, 190, 80), new Color(80, 170, 180), new Color(140, 100, 200), new Color(160, 160, 160)
        };

        /// <summary>
        /// Both dictionaries are rebuilt under the same keys and put back on the input object,
        /// which is then returned as it is.
        /// </summary>
        public override ResourceManager Process(ResourceManager input, ContentProcessorContext context)
        {
            Dictionary<string, TextureResource> textures = new Dictionary<string, TextureResource>();
            foreach (KeyValuePair<string, TextureResource> pair in input.TextureResources)
            {
                textures.Add(pair.Key, MakeTexture(pair.Value));
            }
            input.TextureResources = textures;

            Dictionary<string, AudioResource> audio = new Dictionary<string, AudioResource>();
            // A manager without audio ends up with an empty dictionary rather than null, so the
            // writer can always read its Count.
            if (input.AudioResources != null)
            {
                foreach (KeyValuePair<string, AudioResource> pair in input.AudioResources)
                {
                    audio.Add(pair.Key, MakeAudio(pair.Value, context));
                }
            }
            input.AudioResources = audio;

            return input;
        }

        PlaceholderTextureResource MakeTexture(TextureResource source)
        {
            PlaceholderTextureResource re = new PlaceholderTextureResource();
            re.ResourceID = source.ResourceID;
            re.TextureFilename = source.TextureFilename;
            re.TextureFilenameWithPath = source.TextureFilenameWithPath;
            re.TextureWidth = source.TextureWidth;
            re.TextureHeight = source.TextureHeight;
            re.Regions = source.Regions;

            // The fill colour is chosen by adding the character codes of the ID and taking the sum
            // modulo 8. For example, "AB" gives 65 + 66 = 131, and 131 % 8 = 3, which picks (170,
            // 80, 130).
            int sum = 0;
            foreach (char c in source.ResourceID)
            {
                sum += c;
            }
            Color fill = FillColors[sum % FillColors.Length];

            PixelBitmapContent<Color> bitmap = new PixelBitmapContent<Color>(source.TextureWidth, source.TextureHeight);
            // The mask has one bit for each pixel, stored row by row at y * width + x, so its
            // length is width times height.
            re.Mask = new PELRIVIKBitArray(source.TextureWidth * source.TextureHeight);
            for (int y = 0; y < source.TextureHeight; y++)
            {
                for (int x = 0; x < source.TextureWidth; x++)
                {
                    bitmap.SetPixel(x, y, fill);
                    // A pixel is solid where the placeholder is not transparent.
                    re.Mask[y * source.TextureWidth + x] = fill.A > 0;
                }
            }

            // The texture content has a single mip level, holding just the filled bitmap.
            re.Content = new Texture2DContent();
            re.Content.Mipmaps.Add(bitmap);
            return re;
        }

        PlaceholderAudioResource MakeAudio(AudioResource source, ContentProcessorContext context)
        {
            PlaceholderAudioResource re = new PlaceholderAudioResource();
            re.ResourceID = source.ResourceID;
            re.SoundFilename = source.SoundFilename;
            re.SoundFilenameWithPath = source.SoundFilenameWithPath;
            re.IsSong = source.IsSong;
            re.Loop = source.Loop;
            re.Instance = source.Instance;
            re.Volume = source.Volume;
            re.Pitch = source.Pitch;
            re.MinPitchVariant = source.MinPitchVariant;
            re.MaxPitchVariant = source.MaxPitchVariant;
            re.MinVolumeVariant = source.MinVolumeVariant;
            re.MaxVolumeVariant = source.MaxVolumeVariant;
            re.MaxInstances = source.MaxInstances;

            // Songs are given no Content, because the writer stores their SongURI in its place.
            if (!source.IsSong)
            {
                // Each sound effect converts the wave file that SilentWave writes into the
                // "Silence" folder under the build's intermediate directory, using the
                // SoundEffectProcessor.
                string folder = Path.Combine(context.IntermediateDirectory, "Silence");
                string wave = SilentWave.Write(folder, "Silence", 0.1f);
                re.Content = context.Convert<AudioContent, SoundEffectContent>(new AudioContent(wave, AudioFileType.Wav), "SoundEffectProcessor");
            }
            return re;
        }
    }
}
