using VallaTo.ResourceComponent;

namespace VallaTo.SceneManagement
{
    /// <summary>
    /// A composite part of a scene that builds its own layers from the resource managers it was
    /// given. Scene.AddSceneObject assembles it and adds its layers, then forwards input and
    /// updates to it.
    /// </summary>
    public abstract class SceneObject
    {
        #region Fields

        protected Scene _Scene;
        protected ResourceManager[] _ResourceManagers;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialises a new instance of the SceneObject class.
        /// </summary>
        /// <param name="scene">The scene the object belongs to.</param>
        /// <param name="resources">The resource managers the object builds from.</param>
        public SceneObject(Scene scene, params ResourceManager[] resources)
        {
            _Scene = scene;
            _ResourceManagers = resources;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The layers built by Assemble.
        /// </summary>
        public SceneLayer[] Layers
        {
            get;
            protected set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the object's layers and their contents.
        /// </summary>
        public abstract void Assemble();

        /// <summary>
        /// Handles input.
        /// </summary>
        /// <param name="input">InputState object retrieved from the SceneManager.</param>
        public virtual void HandleInput(InputState input)
        {
        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        /// <param name="dt">The amount of time passed since the last update call.</param>
        public virtual void Update(float dt)
        {
        }

        #endregion
    }
}
