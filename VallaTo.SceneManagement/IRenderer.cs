#region Using Directives

using Microsoft.Xna.Framework;
using VallaTo.Common;

#endregion // Using Directives

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// An IRenderer instance is used by a scene layer for drawing a scene.
    /// </summary>
    public interface IRenderer
    {
        #region Method Region

        /// <summary>
        /// Disposes all unmanged content.
        /// </summary>
        void DisposeContent();

        /// <summary>
        /// Draws the renderer.
        /// </summary>
        /// <param name="dt">The change in time (milliseconds).</param>
        /// <param name="masterColor">The color of the renderer.</param>
        void Draw(float dt, Vector4 masterColor);

        #endregion // Method Region
    }
}
