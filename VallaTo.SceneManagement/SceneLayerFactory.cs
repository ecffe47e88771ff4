using Microsoft.Xna.Framework;
using VallaTo.ObjectModel;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// Builds sprite batch layers. The layer is returned, not added; the caller adds it to its
    /// scene.
    /// </summary>
    public static class SceneLayerFactory
    {
        /// <summary>
        /// Creates a game layer that scrolls with the camera.
        /// </summary>
        public static SceneLayer Create2DBatchLayer(Scene scene)
        {
            return Create2DBatchLayer(scene, SamplerMode.Default, 1f, false, false, false, null);
        }

        /// <summary>
        /// Creates a game layer that scrolls with the camera, with a sampler mode and objects.
        /// </summary>
        public static SceneLayer Create2DBatchLayer(Scene scene, SamplerMode samplerMode, params PELRIVIKObject[] objects)
        {
            return Create2DBatchLayer(scene, samplerMode, 1f, false, false, false, objects);
        }

        /// <summary>
        /// Creates a game layer with a parallax scale and camera clamps.
        /// </summary>
        public static SceneLayer Create2DBatchLayer(Scene scene, SamplerMode samplerMode, float parallaxScale,
            bool clampCameraX, bool clampCameraY, bool clampZoom, params PELRIVIKObject[] objects)
        {
            return CreateLayer(scene, null, null, samplerMode, parallaxScale, clampCameraX, clampCameraY, clampZoom, objects);
        }

        /// <summary>
        /// Creates a UI layer that stays put when the camera moves.
        /// </summary>
        public static SceneLayer Create2DUIBatchLayer(Scene scene, Rectangle cameraBoundary, params PELRIVIKObject[] objects)
        {
            return CreateLayer(scene, cameraBoundary, null, SamplerMode.Default, 1f, true, true, true, objects);
        }

        /// <summary>
        /// Creates a UI layer that stays put when the camera moves and draws only inside the
        /// scissor rectangle.
        /// </summary>
        public static SceneLayer Create2DUIBatchLayer(Scene scene, Rectangle cameraBoundary, Rectangle scissorRectangle, SamplerMode samplerMode)
        {
            return CreateLayer(scene, cameraBoundary, scissorRectangle, samplerMode, 1f, true, true, true, null);
        }

        private static SceneLayer CreateLayer(Scene scene, Rectangle? cameraBoundary, Rectangle? scissorRectangle, SamplerMode samplerMode,
            float parallaxScale, bool clampCameraX, bool clampCameraY, bool clampZoom, PELRIVIKObject[] objects)
        {
            SceneLayer layer = new SceneLayer(scene);
            layer.SamplerMode = samplerMode;
            layer.ScissorRectangle = scissorRectangle;
            layer.CameraBoundary = cameraBoundary;
            layer.ParallaxScale = parallaxScale;
            layer.ClampCameraX = clampCameraX;
            layer.ClampCameraY = clampCameraY;
            layer.ClampZoom = clampZoom;

            // Callers pass a literal null when they have no objects yet.
            if (objects != null) layer.AddObjects(objects);

            // Last: the renderer reads the scissor rectangle and sampler mode once, when it is
            // made.
            layer.Set2DBatchRenderer();

            return layer;
        }
    }
}
