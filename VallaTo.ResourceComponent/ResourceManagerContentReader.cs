/*
 * Builds a ResourceManager from compiled content: a start folder, then a counted list of textures
 * with pixel data, regions, custom parameters and animations, then a counted list of sounds. Each
 * value comes from a fixed position in the stream, so these reads must follow the written order
 * exactly, or every later value shifts. The results go into new dictionaries that replace the
 * manager's texture and audio collections at the end.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using VallaTo.Common;

namespace VallaTo.ResourceComponent
{
    public class ResourceManagerContentReader : ContentTypeReader<ResourceManager>     
    {         
        /// <summary>
        /// Maps each int to true only when it equals 1, so 0, 2 or -1 all become false; the result
        /// has the same length as the input.
        /// </summary>
        private bool[] ConvertFromPixelBytes(ref int[] pixels)
        {
            bool[] result = new bool[pixels.Length];

            for (int i = 0; i < pixels.Length; i++)
            {
                result[i] = pixels[i] == 1 ? true : false;
            }

            return result;
        }

        protected override ResourceManager Read(ContentReader input, ResourceManager existingInstance)
         {
             // The folder string is read even when an existing manager is reused, because the
             // stream must advance past it.
             string startfolder = input.ReadString();
             ResourceManager manager = existingInstance;

             if (manager == null)
             {
                 manager = new ResourceManager(startfolder, false);
             }

             Dictionary<string, TextureResource> textures = new Dictionary<string, TextureResource>();

             // Gives the number of texture records that follow; zero leaves the texture dictionary
             // empty.
             int count = input.ReadInt32();

             for (int i = 0; i < count; i++)
             {
                 //read pixels
                 int pixelcount = input.ReadInt32();
                 PELRIVIKBitArray pixels = new PELRIVIKBitArray(pixelcount);

                 pixels.IntArray = input.ReadObject<int[]>();
                 
                 //read texture
                 TextureResource tex = new TextureResource();

                 tex.ResourceID = input.ReadString();
                 // Assigning Texture also sets TextureWidth, TextureHeight and DefaultRegion from
                 // the texture's size, so a 64x32 texture gets a Default region of (0,0,64,32).
                 tex.Texture = input.ReadObject<Microsoft.Xna.Framework.Graphics.Texture2D>();
                 tex.PixelData = pixels;
                 //end read texture
                 //setup regions

                 int regioncount = input.ReadInt32();

                 for(int rg = 0; rg < regioncount; rg++)
                 {
                     string name = input.ReadString();

                     // A region record is its name, its rectangle and its handle vector, followed
                     // by counted custom parameters and then counted animations.
                     RegionDefinition region = new RegionDefinition(name,
                         input.ReadObject<Microsoft.Xna.Framework.Rectangle>(), input.ReadVector2());

                     int paramcount = input.ReadInt32();

                     for (int param = 0; param < paramcount; param++)
                     {
                         string key = input.ReadString();
                         float value = input.ReadSingle();

                         region.AddCustomParam(key, value);
                     }

                     int animcount = input.ReadInt32();

                     for(int anim = 0; anim < animcount; anim++)
                     {
                         string animationName = input.ReadString();


                         // Object initializers run in the written order, so these nine fields are
                         // read in this exact sequence; reordering the properties would change
                         // which stream value each one receives.
                         Animation2DDefinition animdef = new Animation2DDefinition()
                         {
                             Offset = input.ReadVector2(),
                             CellWidth = input.ReadInt32(),
                             CellHeight = input.ReadInt32(),
                             Columns = input.ReadInt32(),
                             Frames = input.ReadInt32(),
                             FPS = input.ReadInt32(),
                             LoopBehaviour = input.ReadObject<LoopBehaviour>(),
                             RaiseStatusEvent = input.ReadBoolean(),
                             KeyFrame = input.ReadInt32()
                         };

                         region.AddAnimation(animationName, animdef);


                     }

                     // Add throws ArgumentException when one texture has two regions with the same
                     // name.
                     tex.Regions.Add(name, region);
                 }//end setup regions

                 // A ResourceID that repeats among textures throws here in the same way.
                 textures.Add(tex.ResourceID, tex);
             }


             Dictionary<string, AudioResource> audioResources = new Dictionary<string, AudioResource>();

             count = input.ReadInt32();

             for (int i = 0; i < count; i++)
             {
                 AudioResource audio = new AudioResource
                 {
                     ResourceID = input.ReadString(),
                     IsSong = input.ReadBoolean(),
                     Loop = input.ReadBoolean(),
                     Instance = input.ReadBoolean(),
                     Volume = input.ReadSingle(),
                     Pitch = input.ReadSingle(),
                     MinPitchVariant = input.ReadSingle(),
                     MaxPitchVariant = input.ReadSingle(),
                     MinVolumeVariant = input.ReadSingle(),
                     MaxVolumeVariant = input.ReadSingle(),
                     MaxInstances = input.ReadInt32(),
                 };
                 
                 // IsSong selects the payload that follows: a URI string for a song, and a
                 // serialized SoundEffect otherwise; the Song property is not filled here.
                 if (audio.IsSong)
                     audio.SongURI = input.ReadString();
                 else
                     audio.Effect = input.ReadObject<Microsoft.Xna.Framework.Audio.SoundEffect>();
                 
                 audioResources.Add(audio.ResourceID, audio);
             }

             // The new dictionaries replace whatever the existing manager held, with no merge.
             manager.TextureResources = textures;
             manager.AudioResources = audioResources;

             return manager;
         }     
     }
}
