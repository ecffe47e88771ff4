/*
 * Draws the objects of one scene layer through a SpriteBatch. The constructor picks a rasterizer
 * and sampler state once, from the layer's scissor rectangle and sampler mode. Each Draw call asks
 * the parent scene's 2D camera for a view matrix and visible rectangle, opens the batch with those
 * states, and passes every layer object to RenderSprite. RenderSprite recurses into linked
 * objects, culls some objects against the visible rectangle, and draws sprites, particles and text
 * offset by the parent scene's Position. DisposeContent releases the states and the batch, after
 * which Draw returns without drawing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.Particles2D;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// Renders a scene layers objects.
    /// </summary>
    public class SpriteBatchRenderer : IRenderer
    {
        /// <summary>
        /// Supplies the objects to draw, the scissor rectangle, sampler mode, camera clamping and
        /// parallax settings, and the parent scene whose Position and Camera2D are used.
        /// </summary>
        SceneLayer mSceneLayer;

        GraphicsDevice mDevice;
        /// <summary>
        /// Created in Initialise and owned by this renderer; DisposeContent disposes it together
        /// with the two state objects.
        /// </summary>
        SpriteBatch mBatch;
        RasterizerState mRastState;
        SamplerState mSampState;

        /// <summary>
        /// Initialises a new instance of the SpriteBatchRenderer class.
        /// </summary>
        /// <param name="layer">A reference to the scene layer for the renderer.</param>
        /// <param name="device">The parent scene graphics device.</param>
        public SpriteBatchRenderer(SceneLayer layer, GraphicsDevice device)
        {
            this.mSceneLayer = layer;
            this.mDevice = device;

            // The states are built only here, so changing the layer's ScissorRectangle or
            // SamplerMode after construction does not change which states this renderer uses.
            Initialise();
        }

        private void Initialise()
        {
            mBatch = new SpriteBatch(mDevice);

            this.mRastState = null;

            // Scissor clipping in Draw only takes effect because this state enables the scissor
            // test; both branches assign a state, so mRastState is non-null after construction.
            if (this.mSceneLayer.ScissorRectangle != null)
            {
                this.mRastState = new RasterizerState() { ScissorTestEnable = true };
            }
            else
            {
                this.mRastState = new RasterizerState()
                {
                    MultiSampleAntiAlias = false,
                    CullMode = CullMode.None,
                };
            }

            // A sampler mode matched by none of the branches below, such as Default, leaves this
            // null, and SpriteBatch.Begin then falls back to its own default sampler.
            this.mSampState = null;

            if (this.mSceneLayer.SamplerMode == SamplerMode.ReflectLoopLinear)
            {
                // Mirror addressing reflects the texture at each repeat, so a source rectangle
                // larger than the texture tiles without visible seams.
                this.mSampState = new SamplerState()
                {
                    AddressU = TextureAddressMode.Mirror,
                    AddressV = TextureAddressMode.Mirror,
                    AddressW = TextureAddressMode.Mirror,
                    Filter = TextureFilter.Linear
                };
            }
            else if (this.mSceneLayer.SamplerMode == SamplerMode.LinearWrap)
            {
                this.mSampState = new SamplerState()
                {
                    AddressU = TextureAddressMode.Wrap,
                    AddressV = TextureAddressMode.Wrap,
                    AddressW = TextureAddressMode.Wrap,
                    Filter = TextureFilter.Linear
                };
            }
            else if (this.mSceneLayer.SamplerMode == SamplerMode.LinearClamp)
            {
                this.mSampState = new SamplerState()
                {
                    AddressU = TextureAddressMode.Clamp,
                    AddressV = TextureAddressMode.Clamp,
                    AddressW = TextureAddressMode.Clamp,
                    Filter = TextureFilter.Linear
                };
            }
            else if (this.mSceneLayer.SamplerMode == SamplerMode.PointClamp)
            {
                this.mSampState = new SamplerState()
                {
                    AddressU = TextureAddressMode.Clamp,
                    AddressV = TextureAddressMode.Clamp,
                    AddressW = TextureAddressMode.Clamp,
                    Filter = TextureFilter.Point
                };
            }
        }

        /// <summary>
        /// Draws each active particle of each emitter with the sprite's texture and source
        /// rectangle and the draw-region handle as origin, using the particle's own position,
        /// orientation and size; positions get no parent-scene offset.
        /// </summary>
        private void DrawParticleEffect(Sprite2D sprite, ParticleEffect2D effect)
        {
            for (int i = 0; i < effect.Emitters.Count; i++)
            {
                for (int j = 0; j < effect.Emitters[i].Particles.Length; j++)
                {
                    Particle particle = effect.Emitters[i].Particles[j];

                    if (particle.Active)
                    {
                        // Particles are tinted by the layer's ComponentColor, not by masterColor;
                        // for example, particle alpha 0.8 with layer alpha 0.5 gives a drawn alpha
                        // of 0.4.
                        Vector4 finalComponentColour = particle.Color * this.mSceneLayer.ComponentColor;

                        Color componentColour = new Color(finalComponentColour);

                        this.mBatch.Draw(sprite.TextureResource.Texture,
                            particle.Position,
                            sprite.SourceRectangle,
                            componentColour,
                            particle.Orientation,
                            sprite.DrawRegion.Handle,
                            particle.Size,
                            SpriteEffects.None,
                            0);
                    }
                }
            }
        }

        /// <summary>
        /// masterColor is passed unchanged into every recursive call, so the tint given to Draw
        /// reaches the whole tree of linked objects.
        /// </summary>
        private void RenderSprite(PELRIVIKObject pelrivikObject, Vector4 masterColor, Rectangle viewRegion)
        {
            Vector2 parentScenePosition = this.mSceneLayer.ParentScene.Position;

            if (pelrivikObject.Sprite2D != null)
            {
                Sprite2D currentSprite = pelrivikObject.Sprite2D;

                Vector4 finalComponentColour = masterColor * currentSprite.ComponentColor;

                Color componentColour = new Color(finalComponentColour);

                // With DrawLinkedObjectsFirst set, links are drawn before the sprite and appear
                // beneath it; otherwise the block at the end of this branch draws them on top.
                // IndependentEnablement lets links render while this object is disabled.
                if (pelrivikObject.DrawLinkedObjectsFirst)
                {
                    if (pelrivikObject.Enabled || pelrivikObject.IndependentEnablement)
                    {
                        for (int i = 0; i < pelrivikObject.LinkedObjects.Count; i++)
                        {
                            if (pelrivikObject.LinkedObjects[i].Enabled)
                                RenderSprite(pelrivikObject.LinkedObjects[i], masterColor, viewRegion);
                        }
                    }
                }

                bool renderSprite = pelrivikObject.Enabled;

                // Culling applies only to enabled objects with a physics body and a box bounding
                // shape; other enabled objects are drawn wherever they are.
                if (renderSprite && pelrivikObject.PhysicsObject2D != null
                    && pelrivikObject.BoundingShape.ShapeType == BoundingShapeType.Box)
                {
                    renderSprite = pelrivikObject.BoundingShape.Overlaps(viewRegion);
                }

                if (renderSprite)
                {
                    if (currentSprite.ParticleResource != null)
                    {
                        DrawParticleEffect(currentSprite, currentSprite.ParticleResource.ParticleEffect);
                    }
                    else
                    {
                        // A destination rectangle replaces Transform2D position and scale. The
                        // scene offset is truncated to int, so a scene Position of (12.7, -3.2)
                        // shifts the rectangle by (12, -3).
                        if (currentSprite.DestinationRectangle != null)
                        {
                            Rectangle actualDest = currentSprite.DestinationRectangle.Value;
                            actualDest.X += (int)parentScenePosition.X;
                            actualDest.Y += (int)parentScenePosition.Y;

                            this.mBatch.Draw(currentSprite.TextureResource.Texture,
                                actualDest,
                                currentSprite.SourceRectangle,
                                componentColour,
                                pelrivikObject.Transform2D.Rotation,
                                currentSprite.SpriteHandle,
                                currentSprite.SpriteEffect,
                                0);
                        }
                        else
                        {
                            this.mBatch.Draw(currentSprite.TextureResource.Texture,
                                parentScenePosition + pelrivikObject.Transform2D.Position,
                                currentSprite.SourceRectangle,
                                componentColour,
                                pelrivikObject.Transform2D.Rotation,
                                currentSprite.SpriteHandle,
                                pelrivikObject.Transform2D.Scale,
                                currentSprite.SpriteEffect,
                                0);
                        }
                    }
                }

                if (!pelrivikObject.DrawLinkedObjectsFirst)
                {
                    if (pelrivikObject.Enabled || pelrivikObject.IndependentEnablement)
                    {
                        for (int i = 0; i < pelrivikObject.LinkedObjects.Count; i++)
                        {
                            if (pelrivikObject.LinkedObjects[i].Enabled)
                                RenderSprite(pelrivikObject.LinkedObjects[i], masterColor, viewRegion);
                        }
                    }
                }
            }
            else
            {
                // An object with neither sprite nor text acts as a group: when it is enabled, its
                // links are drawn without checking each link's own Enabled flag.
                if (pelrivikObject.SpriteText == null && pelrivikObject.Enabled)
                {
                    for (int i = 0; i < pelrivikObject.LinkedObjects.Count; i++)
                    {
                        RenderSprite(pelrivikObject.LinkedObjects[i], masterColor, viewRegion);
                    }
                }
            }

            // Text is handled separately from the sprite path, so an object can draw both a sprite
            // and text.
            if (pelrivikObject.SpriteText != null && !String.IsNullOrEmpty(pelrivikObject.SpriteText.Text) && pelrivikObject.Enabled)
            {
                SpriteText spriteText = pelrivikObject.SpriteText;

                Vector4 finalComponentColour = masterColor * spriteText.ComponentColor;

                Color componentColour = new Color(finalComponentColour);

                Vector2 textScale = pelrivikObject.Transform2D.Scale;

                // Text is culled by its PositionBounds against the camera view, except on layers
                // with a non-default sampler mode, where it is always drawn.
                if (PELRIVIKMathHelper.RectanglesOverlap(spriteText.PositionBounds, viewRegion)
                    || this.mSceneLayer.SamplerMode != SamplerMode.Default)
                {
                    // An overriding TextTransform changes only the main text's colour and scale;
                    // the shadow below still uses ComponentColor and textScale.
                    if (spriteText.TextTransform != null && spriteText.TextTransform.OverrideSpriteTextProperties)
                    {
                        componentColour = new Color(masterColor * spriteText.TextTransform.Colour);
                        textScale = spriteText.TextTransform.Scale;
                    }

                    // The shadow is drawn first so the text covers it. Its colour multiplies three
                    // vectors: master alpha 1, shadow alpha 0.5 and component alpha 0.8 give 0.4.
                    if (spriteText.ShadowOffset.X != 0f || spriteText.ShadowOffset.Y != 0f)
                    {
                        Vector4 finalShadowColour = masterColor * spriteText.ShadowColor * spriteText.ComponentColor;

                        Color shadowColour = new Color(finalShadowColour);

                        this.mBatch.DrawString(
                            spriteText.Font,
                            spriteText.Text,
                            parentScenePosition + pelrivikObject.Transform2D.Position + spriteText.ShadowOffset,
                            shadowColour,
                            pelrivikObject.Transform2D.Rotation,
                            spriteText.Handle,
                            textScale,
                            SpriteEffects.None,
                            0);
                    }

                    this.mBatch.DrawString(
                        spriteText.Font,
                        spriteText.Text,
                        parentScenePosition + pelrivikObject.Transform2D.Position,
                        componentColour,
                        pelrivikObject.Transform2D.Rotation,
                        spriteText.Handle,
                        textScale,
                        SpriteEffects.None,
                        0);

                    // TransitionText is drawn over the main text at the same position, with the
                    // TextTransform's colour and scale, whether or not
                    // OverrideSpriteTextProperties is set.
                    if (spriteText.TextTransform != null && !String.IsNullOrEmpty(spriteText.TextTransform.TransitionText))
                    {
                        componentColour = new Color(masterColor * spriteText.TextTransform.Colour);

                        this.mBatch.DrawString(
                            spriteText.Font,
                            spriteText.TextTransform.TransitionText,
                            parentScenePosition + pelrivikObject.Transform2D.Position,
                            componentColour,
                            pelrivikObject.Transform2D.Rotation,
                            spriteText.Handle,
                            spriteText.TextTransform.Scale,
                            SpriteEffects.None,
                            0);
                    }

                    // Objects with a sprite drew their links in the sprite path above.
                    if (pelrivikObject.Enabled && pelrivikObject.Sprite2D == null)
                    {
                        // This loop lies inside the view-overlap test, so the links of a text-only
                        // object are skipped whenever its text falls outside the camera view.
                        for (int i = 0; i < pelrivikObject.LinkedObjects.Count; i++)
                        {
                            // Only links with unlinked transforms are drawn here.
                            if (pelrivikObject.LinkedObjects[i].UnlinkTransform)
                                RenderSprite(pelrivikObject.LinkedObjects[i], masterColor, viewRegion);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispose renderer resources.
        /// </summary>
        public void DisposeContent()
        {
            // Draw checks IsDisposed on these two states, which is what stops drawing once this
            // method has run.
            if (mRastState != null)
                this.mRastState.Dispose();
            if (mSampState != null)
                this.mSampState.Dispose();
            this.mBatch.Dispose();
        }

        /// <summary>
        /// Draws all objects in the scene layer.
        /// </summary>
        /// <param name="dt">
        /// The amount of time passed since the last call to Draw.
        /// </param>
        /// <param name="masterColor">
        /// A colour value applied to the end colour of each Sprite2D object component.
        /// </param>
        public void Draw(float dt, Vector4 masterColor)
        {
            // Uses alpha blending when no blend state is given.
            Draw(dt, masterColor, BlendState.AlphaBlend);
        }

        public void Draw(float dt, Vector4 masterColor, BlendState blendState)
        {
            // Because && binds tighter than ||, this returns when either state exists and is
            // disposed. Returning before Begin keeps Begin and End paired.
            if (mRastState != null && mRastState.IsDisposed || mSampState != null && mSampState.IsDisposed)
                return;

            Camera2D camera2d = this.mSceneLayer.ParentScene.Camera2D;

            if (this.mSceneLayer.ScissorRectangle != null)
            {
                // Set on the device every call, before Begin, so the layer's current rectangle
                // value is used.
                this.mDevice.ScissorRectangle = this.mSceneLayer.ScissorRectangle.Value;
            }

            Rectangle currentCameraView = new Rectangle();

            // Returns the batch transform for this layer's parallax and clamping, and writes the
            // visible rectangle that RenderSprite uses for culling.
            Matrix transformMatrix = camera2d.GetView(this.mSceneLayer.ParallaxScale,
                                                      this.mSceneLayer.ClampCameraX,
                                                      this.mSceneLayer.ClampCameraY,
                                                      this.mSceneLayer.ClampZoom,
                                                      this.mSceneLayer.CameraBoundary,
                                                      out currentCameraView);

            // Deferred sorting draws in call order, so the order of the Objects list and of the
            // recursion decides what appears on top.
            mBatch.Begin(SpriteSortMode.Deferred,
                         blendState,
                         mSampState,
                         null,
                         mRastState,
                         null,
                         transformMatrix);

            List<PELRIVIKObject> objects = this.mSceneLayer.Objects;

            for (int i = 0; i < objects.Count; i++)
            {
                PELRIVIKObject currentObject = objects[i];
                RenderSprite(currentObject, masterColor, currentCameraView);
            }

            mBatch.End();
        }
    }
}
