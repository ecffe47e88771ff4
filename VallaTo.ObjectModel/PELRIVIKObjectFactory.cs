using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using VallaTo.ResourceComponent;

namespace VallaTo.ObjectModel
{
    public static class PELRIVIKObjectFactory
    {
        /// <summary>
        /// Creates a 2D sprite which cuts off and clamps the primitive drawn to the specified destination.
        /// Source should be the region you wish to crop and bind to the sprite, destination should be the 
        /// destination cropping region. This must be 2D.
        /// </summary>
        public static PELRIVIKObject Create2DClampedSprite(string id, TextureResource resource, string regionKey, Vector2 position, Rectangle source, Rectangle destination)
        {
            PELRIVIKObject obj = new PELRIVIKObject(position, 0.0f);
            obj.ID = id;

            Sprite2D sprite = new Sprite2D(obj);
            sprite.SetTextureResource(resource, regionKey);

            sprite.SourceRectangle = source;
            sprite.DestinationRectangle = destination;

            obj.SetSprite2DComponent(sprite);

            return obj;
        }

        /// <summary>
        /// Creates a 2D sprite which is sampled from the Region selected, the sampled region is applied to
        /// the destination primitive determined by the screen position and the Region width and height 
        /// (enlarged to the specified sizes where those are larger).
        /// </summary>
        public static PELRIVIKObject Create2DSampledSprite(string id, TextureResource resource, string regionKey, Vector2 position, float orientation, bool createSourceRectangle, int useWidth, int useHeight)
        {
            PELRIVIKObject obj = new PELRIVIKObject(position, orientation);
            obj.ID = id;

            Sprite2D sprite = new Sprite2D(obj);
            sprite.SetTextureResource(resource, regionKey);

            // A requested size only ever enlarges the region: useWidth 64 on a 128 wide region
            // keeps 128, and zero or less uses the region size.
            int width = useWidth > 0 ? Math.Max(useWidth, sprite.DrawRegion.Region.Width) : sprite.DrawRegion.Region.Width;
            int height = useHeight > 0 ? Math.Max(useHeight, sprite.DrawRegion.Region.Height) : sprite.DrawRegion.Region.Height;

            if (createSourceRectangle)
            {
                // The source keeps the region height even when the destination is taller, so only
                // the width is widened in the source.
                sprite.SourceRectangle = new Rectangle(0, 0, width, sprite.DrawRegion.Region.Height);
            }

            sprite.DestinationRectangle = new Rectangle((int)position.X, (int)position.Y, width, height);
            obj.SetSprite2DComponent(sprite);

            return obj;
        }

        /// <summary>
        /// Creates a 2D sprite.
        /// </summary>
        public static PELRIVIKObject Create2DSprite(string id, TextureResource resource, string regionKey,
            Vector2 position, float orientation, Vector2 scale)
        {
            return Create2DSprite(id, resource, regionKey, position, orientation, scale, Vector4.One);
        }

        /// <summary>
        /// Creates a 2D sprite.
        /// </summary>
        public static PELRIVIKObject Create2DSprite(string id, TextureResource resource, string regionKey,
            Vector2 position, float orientation, Vector2 scale, Vector4 componentColor)
        {
            return Create2DSprite(id, resource, regionKey, position, orientation, scale, componentColor, BoundingShapeType.Rectangle);
        }

        /// <summary>
        /// Creates a 2D sprite.
        /// </summary>
        public static PELRIVIKObject Create2DSprite(string id, TextureResource resource, string regionKey,
            Vector2 position, float orientation, Vector2 scale, Vector4 componentColor, BoundingShapeType boundsType)
        {
            Vector2 objPosition = position;
            // Only an exact (0, 0) position takes the region's PositionX and PositionY, so an
            // object cannot be placed at the origin when those parameters exist.
            if (objPosition.X == 0.0f && objPosition.Y == 0.0f)
            {
                if (resource.Regions[regionKey].CustomParams.ContainsKey("PositionX"))
                {
                    objPosition.X = resource.Regions[regionKey].CustomParams["PositionX"];
                }

                if (resource.Regions[regionKey].CustomParams.ContainsKey("PositionY"))
                {
                    objPosition.Y = resource.Regions[regionKey].CustomParams["PositionY"];
                }
            }

            Vector2 objScale = scale;
            // Region scale parameters always win over the scale argument, unlike position.
            if (resource.Regions[regionKey].CustomParams.ContainsKey("ScaleX"))
            {
                objScale.X = resource.Regions[regionKey].CustomParams["ScaleX"];
            }

            if (resource.Regions[regionKey].CustomParams.ContainsKey("ScaleY"))
            {
                objScale.Y = resource.Regions[regionKey].CustomParams["ScaleY"];
            }

            PELRIVIKObject obj = new PELRIVIKObject(objPosition, orientation);
            obj.ID = id;
            obj.Transform2D.Scale = objScale;

            // A radius of zero is passed when the region gives none.
            float radius = 0.0f;
            if (resource.Regions[regionKey].CustomParams.ContainsKey("Radius"))
            {
                radius = resource.Regions[regionKey].CustomParams["Radius"];
            }

			if (boundsType != BoundingShapeType.None)
			{
				obj.BoundingShape = new BoundingShape(obj, boundsType, radius);
			}

            Sprite2D sprite = new Sprite2D(obj);
            // The sprite is attached before the texture is set.
            obj.SetSprite2DComponent(sprite);
            
            sprite.SetTextureResource(resource, regionKey);
            sprite.ComponentColor = componentColor;

            return obj;
        }

        /// <summary>
        /// Creates a 2D animated sprite which will play the Animation component's "Default" animation
        /// by default.
        /// </summary>
        public static PELRIVIKObject Create2DAnimatedSprite(string id, TextureResource resource, string regionKey,
            Vector2 position, float orientation, Vector2 scale)
        {
            return Create2DAnimatedSprite(id, resource, regionKey, position, orientation, scale, "Default");
        }

        /// <summary>
        /// Creates a 2D animated sprite.
        /// </summary>
        public static PELRIVIKObject Create2DAnimatedSprite(string id, TextureResource resource, string regionKey,
            Vector2 position, float orientation, Vector2 scale, string initialAnim)
        {
            return Create2DAnimatedSprite(id, resource, regionKey, position, orientation, scale, initialAnim, BoundingShapeType.Rectangle);
        }

        /// <summary>
        /// Creates a 2D animated sprite.
        /// </summary>
        public static PELRIVIKObject Create2DAnimatedSprite(string id, TextureResource resource, string regionKey,
            Vector2 position, float orientation, Vector2 scale, string initialAnim, BoundingShapeType boundsType)
        {
            Vector2 objPosition = position;
            // Same position and scale overrides as Create2DSprite.
            if (objPosition.X == 0.0f && objPosition.Y == 0.0f)
            {
                if (resource.Regions[regionKey].CustomParams.ContainsKey("PositionX"))
                {
                    objPosition.X = resource.Regions[regionKey].CustomParams["PositionX"];
                }

                if (resource.Regions[regionKey].CustomParams.ContainsKey("PositionY"))
                {
                    objPosition.Y = resource.Regions[regionKey].CustomParams["PositionY"];
                }
            }

            Vector2 objScale = scale;
            if (resource.Regions[regionKey].CustomParams.ContainsKey("ScaleX"))
            {
                objScale.X = resource.Regions[regionKey].CustomParams["ScaleX"];
            }

            if (resource.Regions[regionKey].CustomParams.ContainsKey("ScaleY"))
            {
                objScale.Y = resource.Regions[regionKey].CustomParams["ScaleY"];
            }

            PELRIVIKObject obj = new PELRIVIKObject(objPosition, orientation);
            obj.ID = id;
            obj.Transform2D.Scale = objScale;

            float radius = 0.0f;
            if (resource.Regions[regionKey].CustomParams.ContainsKey("Radius"))
            {
                radius = resource.Regions[regionKey].CustomParams["Radius"];
            }

			if (boundsType != BoundingShapeType.None)
			{
				obj.BoundingShape = new BoundingShape(obj, boundsType, radius);
			}

            Sprite2D sprite = new Sprite2D(obj);
            obj.SetSprite2DComponent(sprite);
            sprite.SetTextureResource(resource, regionKey);
            // Assumes the region defines an animation with this name.
            sprite.AnimationComponent.SetAnimation(initialAnim);

            return obj;
        }

        /// <summary>
        /// Creates a 2D sprite which is linked to the supplied parent object so that
        /// it will move with it and with the same orientation.
        /// </summary>
        public static PELRIVIKObject Create2DLinkedSprite(PELRIVIKObject parent, string id, TextureResource resource,
            string regionKey, Vector2 offset, float orientation, Vector2 scale, Vector4 componentColor)
        {
            return Create2DLinkedSprite(parent, id, resource, regionKey, offset, orientation, scale, componentColor, BoundingShapeType.Rectangle);
        }

        /// <summary>
        /// Creates a 2D sprite which is linked to the supplied parent object so that
        /// it will move with it and with the same orientation.
        /// </summary>
        public static PELRIVIKObject Create2DLinkedSprite(PELRIVIKObject parent, string id, TextureResource resource,
            string regionKey, Vector2 offset, float orientation, Vector2 scale, Vector4 componentColor, BoundingShapeType boundsType)
        {
            // Create a new PELRIVIKObject but don't give it a Position yet.
            PELRIVIKObject obj = Create2DSprite(id, resource, regionKey, Vector2.Zero, orientation, scale, componentColor, boundsType);
            obj.ID = id;

            Vector2 objOffset = offset;
            // Only an exact (0, 0) offset takes the region's OffsetX and OffsetY.
            if (objOffset.X == 0.0f && objOffset.Y == 0.0f)
            {
                if (resource.Regions[regionKey].CustomParams.ContainsKey("OffsetX"))
                {
                    objOffset.X = resource.Regions[regionKey].CustomParams["OffsetX"];
                }

                if (resource.Regions[regionKey].CustomParams.ContainsKey("OffsetY"))
                {
                    objOffset.Y = resource.Regions[regionKey].CustomParams["OffsetY"];
                }
            }           
            
            obj.Transform2D.RelativeOffset = objOffset;

            float radius = 0.0f;
            if (resource.Regions[regionKey].CustomParams.ContainsKey("Radius"))
            {
                radius = resource.Regions[regionKey].CustomParams["Radius"];
            }

            // This replaces the shape made by Create2DSprite with one of the same boundsType.
            if (boundsType != BoundingShapeType.None)
            {
                obj.BoundingShape = new BoundingShape(obj, boundsType, radius);
                // Recalculated at once, since the offset was set after the sprite was built.
                obj.RecalculateBoundingShape();
            }

            // The parent's position and orientation drive this object from now on.
            parent.AddLinkedObject(obj);

            return obj;
        }

        /// <summary>
        /// Creates a PELRIVIKObject with a SpriteText component.
        /// </summary>
        public static PELRIVIKObject CreateTextSprite(string id, SpriteFont font, Vector2 position,
            float orientation, Vector2 unitHandle, Vector2 scale)
        {
            return CreateTextSprite(id, font, position, orientation, unitHandle, scale, string.Empty);
        }

        /// <summary>
        /// Creates a PELRIVIKObject with a SpriteText component.
        /// </summary>
        public static PELRIVIKObject CreateTextSprite(string id, SpriteFont font, Vector2 position,
            float orientation, Vector2 unitHandle, Vector2 scale, string initialText)
        {
            PELRIVIKObject obj = new PELRIVIKObject(position, orientation, scale);
            obj.ID = id;

            SpriteText text = new SpriteText(obj, font, unitHandle, Vector4.One);
            // Goes through the Text setter; no transform is attached yet, so the handle and bounds
            // are set at once.
            text.Text = initialText;

            obj.BoundingShape = new BoundingShape(obj, BoundingShapeType.Rectangle);
            obj.SetSpriteTextComponent(text);

            return obj;
        }

        /// <summary>
        /// Creates a SpriteText PELRIVIKObject positioned by a relative offset.
        /// </summary>
        public static PELRIVIKObject CreateLinkedTextSprite(string id, SpriteFont font, Vector2 offset, float orientation,
            Vector2 unitHandle, Vector2 scale, Vector4 componentColor)
        {
            return CreateLinkedTextSprite(id, font, offset, orientation, unitHandle, scale, componentColor, string.Empty);
        }

        /// <summary>
        /// Creates a SpriteText PELRIVIKObject positioned by a relative offset.
        /// </summary>
        public static PELRIVIKObject CreateLinkedTextSprite(string id, SpriteFont font, Vector2 offset, float orientation,
            Vector2 unitHandle, Vector2 scale, Vector4 componentColor, string initialText)
        {
            PELRIVIKObject obj = new PELRIVIKObject(Vector2.Zero, orientation, scale);
            obj.ID = id;
            // The position stays at zero; the object is placed by the offset from whatever it is
            // linked to.
            obj.Transform2D.RelativeOffset = offset;

            SpriteText text = new SpriteText(obj, font, unitHandle, componentColor);
            text.Text = initialText;

            obj.BoundingShape = new BoundingShape(obj, BoundingShapeType.Rectangle);
            obj.SetSpriteTextComponent(text);

            return obj;
        }

        /// <summary>
        /// Creates a barrier PELRIVIKObject which has a Physics2D component.
        /// </summary>
        public static PELRIVIKObject CreateBarrierObject(string id, int collisionId,
            Vector2 offset, Vector2 size, Vector2 handle)
        {
            PELRIVIKObject obj = new PELRIVIKObject(Vector2.Zero, 0.0f);
            obj.ID = id;
            obj.Transform2D.RelativeOffset = offset;
            // Setup the bounding shape.
            obj.BoundingShape = new BoundingShape(obj, BoundingShapeType.Rectangle);
            // Bounds come from the given size and handle and not from a sprite, since a barrier
            // has none.
            obj.BoundingShape.Recalculate(size, handle);

            // Create the Physics2DObject.
            Physics2DObject physicsObject = new Physics2DObject(obj, collisionId);
            obj.SetPhysics2DObject(physicsObject);

            return obj;
        }

        /// <summary>
        /// Creates a container PELRIVIKObject.
        /// </summary>
        public static PELRIVIKObject CreateContainerObject(string id, Vector2 position)
        {
            return CreateContainerObject(id, position, Vector2.Zero, Vector2.Zero);
        }

        /// <summary>
        /// Creates a container PELRIVIKObject.
        /// </summary>
        public static PELRIVIKObject CreateContainerObject(string id, Vector2 position, Vector2 unitHandle, Vector2 size)
        {
            PELRIVIKObject obj = new PELRIVIKObject(position, 0.0f);
            obj.ID = id;
            obj.BoundingShape = new BoundingShape(obj, BoundingShapeType.Rectangle);

            // With no positive size, neither origin nor bounds are set.
            if ((size.X > 0.0f) || (size.Y > 0.0f))
            {
                // Origin from size times unit handle: size (200, 100) with handle (0.5, 0.5) gives
                // origin (100, 50).
                obj.Transform2D.Origin = new Vector2(size.X * unitHandle.X, size.Y * unitHandle.Y);
                obj.BoundingShape.Recalculate(size, unitHandle);
            }

            return obj;
        }
    }
}
