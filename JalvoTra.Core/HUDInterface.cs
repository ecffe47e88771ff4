/*
 * A HUD scene object that owns one full-screen UI layer and passes scene callbacks on to
 * registered components. Components are registered with AddComponent. Assemble then builds the
 * layer and has each component assemble into it with the first resource manager. Input, updates
 * and animation-finished events then go to each component in registration order.
 */
using System;
using System.Collections.Generic;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace JalvoTra.Core
{
    public class HUDInterface : SceneObject
    {
        IGameScene _GameScene;
        InteractiveBubbles _Bubbles;
        /// <summary>
        /// Created lazily by AddComponent. Assemble, HandleInput, Update and AnimationFinished loop
        /// over it directly, so at least one component must be added before any of them runs.
        /// </summary>
        List<ISceneObjectComponent> _Components  = null;
        

        public HUDInterface(IGameScene scene, InteractiveBubbles bubbles, ResourceManager resource, SpriteFont font) :
                base(scene as VallaTo.SceneManagement.Scene, new ResourceManager[] { resource })
        {
            _GameScene = scene;
            _Bubbles = bubbles;
            this.Font = font;
        }
        
        public IGameScene GameScene
        {
            get { return _GameScene; }
        }
        
        public InteractiveBubbles Bubbles
        {
            get { return _Bubbles; }
        }
        
        public SpriteFont Font
        {
            get; private set;
        }
        
        public void AddComponent(ISceneObjectComponent component)
        {
            if (_Components == null)
            {
                _Components = new List<ISceneObjectComponent>();
            }
            // Adding the same component twice is ignored, so no component is driven twice per
            // call.
            if (!_Components.Contains(component))
            {
                _Components.Add(component);
            }
        }
        
        public void AnimationFinished(AnimationEventArgs animArgs)
        {
            for (int i = 0; i < _Components.Count; i++)
            {
                _Components[i].AnimationFinished(animArgs);
            }
        }
        
        public override void Assemble()
        {
            Layers = new SceneLayer[1];
            Layers[0] = SceneLayerFactory.Create2DUIBatchLayer(_Scene, new Microsoft.Xna.Framework.Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y), null);

            for (int i = 0; i < _Components.Count; i++)
            {
                _Components[i].Assemble(_ResourceManagers[0], Layers[0]);
            }
        }
        
        public override void HandleInput(VallaTo.SceneManagement.InputState input)
        {
            base.HandleInput(input);
            for (int i = 0; i < _Components.Count; i++)
            {
                _Components[i].HandleInput(input);
            }
        }
        
        public override void Update(float dt)
        {
            for (int i = 0; i < _Components.Count; i++)
            {
                _Components[i].Update(dt);
            }
        }
    }
}
