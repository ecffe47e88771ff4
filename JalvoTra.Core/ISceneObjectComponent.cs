using VallaTo.Common;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
    /// <summary>
    /// Interface for components that make up drawable scene objects in JalvoTra.
    /// </summary>
    public interface ISceneObjectComponent
    {
        /// <summary>
        /// This method callback allows us to receive events when the seen object has
        /// finished animating.
        /// </summary>
        /// <param name="args">The animation event arguments.</param>
        void AnimationFinished(AnimationEventArgs args);

        /// <summary>
        /// This method is called by the scene object so that the component can request
        /// the drawable animated texture resources that it is made up of.
        /// </summary>
        /// <param name="gameResource">Source resource.</param>
        /// <param name="layer">Layer this component belongs to.</param>
        void Assemble(ResourceManager gameResource, SceneLayer layer);

        /// <summary>
        /// Componentised method for processing input (it's actually regarded as a
        /// trigger)
        /// </summary>
        /// <param name="input">Input State relevant to the scene.</param>
        void HandleInput(InputState input);

        /// <summary>
        /// Method for updating the internal state of the component, ideally it should be
        /// called from the parent scene object. This method would normally update any
        /// attached animations and effects.
        /// </summary>
        /// <param name="dt">Delta Time</param>
        void Update(float dt);
    }
}
