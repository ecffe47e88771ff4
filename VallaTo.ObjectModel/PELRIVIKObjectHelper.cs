/*
 * Static readers for per-region custom parameters stored in a TextureResource: offsets, positions,
 * a scissor rectangle, any named attribute, and the region's size. Each method looks up
 * resource.Regions[regionKey] and, apart from GetCustomAttribute, treats an absent parameter as
 * zero.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using VallaTo.ResourceComponent;
using VallaTo.Common;

namespace VallaTo.ObjectModel
{
    public static class PELRIVIKObjectHelper
    {
        #region Public Methods
        /// <summary>
        /// Set a PELRIVIKObjects relative offset according to a predefined position stored for this component
        /// </summary>
        /// <param name="pelrivikObject">Target PELRIVIKObject</param>
        /// <param name="resource">Texture Resource that stores predefined position offsets</param>
        public static void SetObjectRelativeOffset(PELRIVIKObject pelrivikObject, TextureResource resource, string regionKey)
        {
            // Each absent key leaves that axis at 0, so a region with only OffsetX gives (OffsetX,
            // 0).
            Vector2 offset = Vector2.Zero;
            if (resource.Regions[regionKey].CustomParams.ContainsKey("OffsetX"))
                offset.X = resource.Regions[regionKey].CustomParams["OffsetX"];

            if (resource.Regions[regionKey].CustomParams.ContainsKey("OffsetY"))
                offset.Y = resource.Regions[regionKey].CustomParams["OffsetY"];

            // Replaces the whole relative offset, including any axis not stored.
            pelrivikObject.Transform2D.RelativeOffset = offset;
        }
        /// <summary>
        /// Uses the same PositionX and PositionY lookup as GetObjectPosition, then writes the
        /// result to the transform.
        /// </summary>
        public static void SetObjectPosition(PELRIVIKObject pelrivikObject, TextureResource resource, string regionKey)
        {
            Vector2 position = Vector2.Zero;
            if (resource.Regions[regionKey].CustomParams.ContainsKey("PositionX"))
                position.X = resource.Regions[regionKey].CustomParams["PositionX"];

            if (resource.Regions[regionKey].CustomParams.ContainsKey("PositionY"))
                position.Y = resource.Regions[regionKey].CustomParams["PositionY"];

            pelrivikObject.Transform2D.Position = position;
        }

        public static Rectangle GetScissorBounds(TextureResource resource, String regionKey)
        {
            // Starts empty, so a region without ScissorW or ScissorH yields a zero-size rectangle.
            Rectangle rect = new Rectangle();
            RegionDefinition reg = resource.Regions[regionKey];
            
            if (reg.CustomParams.ContainsKey("ScissorX"))
                rect.X = (int)reg.CustomParams["ScissorX"];

            if (reg.CustomParams.ContainsKey("ScissorY"))
                rect.Y = (int)reg.CustomParams["ScissorY"];

            if (reg.CustomParams.ContainsKey("ScissorW"))
                rect.Width = (int)reg.CustomParams["ScissorW"];

            if (reg.CustomParams.ContainsKey("ScissorH"))
                rect.Height =(int)reg.CustomParams["ScissorH"];
            
            return rect;
        }

        /// <summary>
        /// Missing PositionX or PositionY reads as 0 on that axis.
        /// </summary>
        public static Vector2 GetObjectPosition(TextureResource resource, string regionKey)
        {
            Vector2 position = Vector2.Zero;

            if (resource.Regions[regionKey].CustomParams.ContainsKey("PositionX"))
                position.X = resource.Regions[regionKey].CustomParams["PositionX"];

            if (resource.Regions[regionKey].CustomParams.ContainsKey("PositionY"))
                position.Y = resource.Regions[regionKey].CustomParams["PositionY"];

            return position;
        }
        
        public static float GetCustomAttribute(TextureResource resource, string regionKey, string attribute)
        {
            // Unlike the other readers, there is no fallback to zero for an absent attribute.
            return resource.Regions[regionKey].CustomParams[attribute];
        }

        public static Vector2 GetSize(TextureResource resource, string regionKey)
        {
            // Taken from the region rectangle, not from custom parameters.
            return new Vector2(resource.Regions[regionKey].Region.Width, resource.Regions[regionKey].Region.Height);
        }
        #endregion
    }
}
