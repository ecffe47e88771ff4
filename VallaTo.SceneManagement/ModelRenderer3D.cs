#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using VallaTo.ObjectModel;
using System.Collections.Generic;

#endregion // Using Directives

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// A <see cref="ModelRenderer3D"/> instance is used to render all 3D objects
    /// in a <see cref="Scene"/> instance.
    /// </summary>
    public class ModelRenderer3D : IRenderer
    {
        #region Field Region

        /// <summary>
        /// Stores the layer rather than a copy of its list, so Draw reads the current Objects each
        /// call.
        /// </summary>
        private SceneLayer _Layer;
        /// <summary>
        /// The device comes from the caller, and DisposeContent leaves it untouched.
        /// </summary>
        private GraphicsDevice _Device;

        #endregion // Field Region

        #region Constructor Region

        /// <summary>
        /// Creates a new <see cref="ModelRenderer3D"/> object.
        /// </summary>
        /// <param name="layer">The layer that will use the renderer.</param>
        /// <param name="device">The graphics device to use for rendering.</param>
        public ModelRenderer3D(SceneLayer layer, GraphicsDevice device)
        {
            _Layer = layer;
            _Device = device;
        }

        #endregion // Constructor Region

        #region IRenderer Members

        /// <summary>
        /// Disposes all unmanaged content.
        /// </summary>
        public void DisposeContent()
        {
        }

        /// <summary>
        /// Draws the renderer.
        /// </summary>
        /// <param name="dt">The change in time (milliseconds).</param>
        /// <param name="masterColor">The color of the renderer.</param>
        public void Draw(float dt, Vector4 masterColor)
        {
            List<PELRIVIKObject> objects = _Layer.Objects;

            for (int i = 0; i < objects.Count; i++)
            {
            }
        }

        #endregion // IRenderer Members
    }
}
