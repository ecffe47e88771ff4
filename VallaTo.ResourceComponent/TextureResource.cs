using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using VallaTo.Common;

namespace VallaTo.ResourceComponent
{
    /// <summary>
    /// Texture data class.
    /// </summary>
    [DataContract]
    public class TextureResource
    {
        /// <summary>
        /// Texture ID.
        /// </summary>
        [DataMember]
        public string ResourceID;
        /// <summary>
        /// Texture filename.
        /// </summary>
        [DataMember]
        public string TextureFilenameWithPath;
        /// <summary>
        /// Texture filename.
        /// </summary>        
        [DataMember]
        public string TextureFilename;


        /// <summary>
        /// The Texture
        /// </summary>        
        Texture2D mTexture;
        /// <summary>
        /// The Texture width.
        /// </summary>
        [DataMember]
        public int TextureWidth;
        /// <summary>
        /// The Texture height.
        /// </summary>
        [DataMember]
        public int TextureHeight;
        /// <summary>
        /// The pixel data.
        /// </summary>        
        PELRIVIKBitArray mPixelData;

        /// <summary>
        /// The default region.
        /// </summary>
        RegionDefinition mDefaultRegion;

        /// <summary>
        /// The texture regions list. You can add, remove texture regions from this dictionary boject.
        /// </summary>
        [DataMember]
        public Dictionary<string, RegionDefinition> Regions;

        /// <summary>
        /// Create Texture data class.
        /// </summary>
        public TextureResource() 
        {
            Regions = new Dictionary<string, RegionDefinition>();
        }

        /// <summary>
        /// Create Texture data class with regions collection.
        /// </summary>
        /// <param name="regions">The regions dictionary.</param>
        public TextureResource(Dictionary<string, RegionDefinition> regions)
        {
            // The given dictionary is stored as is, not copied; passing null leaves Regions null,
            // and AddRegion then throws.
            Regions = regions;
        }

        /// <summary>
        /// Gets string name for declaring type resource raw data.
        /// </summary>
        public static string GetTypeName
        {
            get { return "Texture2D"; }
        }

        /// <summary>
        /// Gets/Sets The Texture.
        /// </summary>
        public Texture2D Texture
        {
            get
            { return mTexture; }
            set
            {
                mTexture = value;

                // Assigning null throws here, because width, height and the default region are
                // read from the new texture.
                TextureWidth = mTexture.Width;
                TextureHeight = mTexture.Height;
                // The default region always spans the whole texture, for example 256 by 128 gives
                // a rectangle from 0,0 sized 256 by 128 with a zero handle, and it is rebuilt on
                // every assignment.
                mDefaultRegion = new RegionDefinition("Default", new Rectangle(0, 0, mTexture.Width, mTexture.Height), Vector2.Zero);
            }
        }
        /// <summary>
        /// Gets The pixel data.
        /// </summary>        
        public PELRIVIKBitArray PixelData
        {
            internal set { mPixelData = value; }
            get { return mPixelData; }
        }

        /// <summary>
        /// Gets the default region of 
        /// the texture rectangle.
        /// </summary>
        public RegionDefinition DefaultRegion
        {
            get { return mDefaultRegion; }
        }
        /// <summary>
        /// add new region to texture regions collection.
        /// </summary>
        /// <param name="key">key of the region.</param>
        /// <param name="region">rectangle of the region.</param>
        /// <param name="handle">relative handle position from region.</param>
        public void AddRegion(string key, Rectangle region, Vector2 handle)
        {
            // An existing key is updated in place, so holders of that RegionDefinition see the new
            // rectangle and handle; other settings on it are kept.
            if (Regions.ContainsKey(key))
            {
                Regions[key].Region = region;
                Regions[key].Handle = handle;
            }
            else
            {
                RegionDefinition newregion = new RegionDefinition(key, region, handle);
                Regions.Add(key, newregion);
            }
        }
        /// <summary>
        /// Remove region from the texture regions collection.
        /// </summary>
        /// <param name="key">key of the region.</param>
        public void RemoveRegion(string key)
        {
            // A missing key is ignored rather than treated as an error.
            if (Regions.ContainsKey(key))
                Regions.Remove(key);
        }

        /// <summary>
        /// Copy texture data class.
        /// </summary>
        /// <param name="source">source of the texture resource data.</param>
        /// <returns>copy of the data resource.</returns>
        public static TextureResource Copy(TextureResource source)
        {
            TextureResource target = new TextureResource();

            // The default region object is shared with the source, not rebuilt, and the copy gets
            // no Texture or PixelData.
            target.mDefaultRegion = source.DefaultRegion;
            target.TextureFilename = source.TextureFilename;
            target.TextureFilenameWithPath = source.TextureFilenameWithPath;
            target.TextureHeight = source.TextureHeight;
            target.TextureWidth = source.TextureWidth;

            // The dictionary is new but its RegionDefinition values are shared, so AddRegion on an
            // existing key of the copy also changes the source's region.
            target.Regions = new Dictionary<string, RegionDefinition>(source.Regions);

            return target;
        }
    }
}
