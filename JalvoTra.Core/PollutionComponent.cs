/*
 * Keeps a fixed pool of Global.MaxPollutionObjects animated sprites, each with a physics body,
 * created disabled in Assemble. Assemble must run before ActivatePollution. ActivatePollution
 * reuses the first disabled sprite: it sets position and scale, starts the Explode animation,
 * applies an impulse if one is given, and enables the sprite. When every sprite is enabled, the
 * request is dropped without error.
 */
using Microsoft.Xna.Framework;
using VallaTo.SceneManagement;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class PollutionComponent : ISceneObjectComponent
    {
        #region Member Variables
        HUDInterface _HUD;
        PELRIVIKObject[] _Pollution;
        #endregion

        #region Constructor
        public PollutionComponent(HUDInterface hud)
        {
            _HUD = hud;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the lowest disabled index, or -1 when all are in use. For example, with 0 and 1
        /// enabled and 2 disabled, it returns 2.
        /// </summary>
        private int GetAvailablePollutionIndex()
        {
            int availableIndex = -1;

            for (int i = 0; i < _Pollution.Length; i++)
            {
                if (!_Pollution[i].Enabled)
                    return i;
            }

            return availableIndex;
        }

        #endregion

        #region ISceneObjectComponent Methods

        public void AnimationFinished(AnimationEventArgs args)
        {

        }

        public void Assemble(ResourceManager gameResource, SceneLayer layer)
        {
            _Pollution = new PELRIVIKObject[Global.MaxPollutionObjects];
            TextureResource texRes = gameResource.GetTextureResource("Bubble");
            for (int i = 0; i < _Pollution.Length; i++)
            {
                _Pollution[i] = PELRIVIKObjectFactory.Create2DAnimatedSprite("Pollution" + i, texRes, "Pollution", Vector2.Zero, 0, Vector2.One);
                Physics2DObject pollutionPhy = new Physics2DObject(_Pollution[i], 0);
                _Pollution[i].Disable();
            }

            layer.AddObjects(_Pollution);
        }

        public void HandleInput(InputState input)
        {

        }

        public void ActivatePollution(Vector2 position, Vector2 scale)
        {
            ActivatePollution(position, scale, Vector2.Zero);
        }

        public void ActivatePollution(Vector2 position, Vector2 scale, Vector2 impulse)
        {
            int index = GetAvailablePollutionIndex();
            if (index > -1)
            {
                _Pollution[index].Transform2D.Position = position;
                _Pollution[index].Transform2D.Scale = scale;
                _Pollution[index].Sprite2D.AnimationComponent.SetAnimation("Explode");
                // A zero impulse, as the two-argument overload passes, skips the physics call.
                if (impulse.X != 0 || impulse.Y != 0)
                {
                    _Pollution[index].PhysicsObject2D.ApplyImpulse(impulse);
                }
                _Pollution[index].Enable();
            }
        }

        public void Update(float dt)
        {
            
        }

        #endregion
    }
}
