/*
 * Builds a scene's scenery as three stacked layers. The back layer holds a background sprite. The
 * middle layer holds a container of plants flagged BG. The front layer holds a foreground sprite
 * carrying the remaining plants. Plant spots come from the ObjectPositions list, each taking a
 * random region and a sine sway, and unless showTank is set the three layers also rock as wholes.
 * With UseCloseUp, plants at the very bottom of the screen are left out of the foreground so
 * AddCloseUpPlantsToLayer can place them in a separate layer. SetColours later tints everything.
 * Assemble must run before SetColours or MGLayer is used.
 */
#region Using Statements
using System.Collections.Generic;
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;
using VallaTo.ObjectModel;
using VallaTo.Common;
using Microsoft.Xna.Framework;
using VallaTo.Physics;
#endregion

namespace JalvoTra.Core
{
    /// <summary>
    /// scenery component
    /// </summary>
    public class GameScenery : SceneObject
    {
        #region Variables

        private List<ObjectPositions> _ObjectPositions = null;
        private bool _ShowTank = false;
        private PELRIVIKObject _BG = null;
        private PELRIVIKObject _MG = null;
        private PELRIVIKObject _FG = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Properties Initializer
        /// </summary>
        /// <param name="scene"></param>
        public GameScenery(Scene scene, List<ObjectPositions> objectPositions, params ResourceManager[] resources)
            : this(scene, objectPositions, false, resources)
        {
            _ObjectPositions = objectPositions;
        }

        // 2% of the screen height
        private float CloseUpLevel = PELRIVIKGlobal.Resolution.Y * 0.98f;  

        /// <summary>
        /// With showTank false, Assemble attaches rocking controllers to the background, middle and
        /// foreground; with true, those three stay still.
        /// </summary>
        public GameScenery(Scene scene, List<ObjectPositions> objectPositions, bool showTank, params ResourceManager[] resources)
            : base(scene, resources)
        {
            _ObjectPositions = objectPositions;
            _ShowTank = showTank;
        }

        #endregion

        #region Properties

        public bool BaseColourSet
        {
            get;
            set;
        }

        /// <summary>
        /// Must be set before Assemble and AddCloseUpPlantsToLayer, since both read it to split the
        /// foreground plants.
        /// </summary>
        public bool UseCloseUp
        {
            get;
            set;
        }

        /// <summary>
        /// Valid only after Assemble has created the layers; index 1 is the plant container layer.
        /// </summary>
        public SceneLayer MGLayer
        {
            get { return Layers[1]; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add closeup plants separately
        /// </summary>
        /// <param name="layer"></param>
        public void AddCloseUpPlantsToLayer(SceneLayer layer)
        {
            //foreground (plants)
            TextureResource fgTexture = _ResourceManagers[1].GetTextureResource("Plants");

            // Adds only non-BG plants whose Y is at or beyond CloseUpLevel, which is 98% of the
            // screen height, and only when UseCloseUp is set; otherwise it adds nothing. With a
            // height of 480 the level is 470.4, so a plant at Y 475 qualifies. These are the
            // plants Assemble skips in the same mode, so the two sets do not overlap.
            for (int i = 0; i < _ObjectPositions.Count; i++)
            {
                if (!_ObjectPositions[i].BG)
                {
                    Vector2 position = _ObjectPositions[i].Position;

                    bool useCloseUp = false;
                    if (UseCloseUp)
                    {
                        useCloseUp = position.Y >= CloseUpLevel;
                    }
                    // fgs for normal, close ups for game over
                    if (useCloseUp)
                    {
                        int numOfRegions=_ObjectPositions[i].ObjectRegions.Length;
                        int region=RandomHelper.NextInt(numOfRegions);

                        // The raw screen position is used because these sprites are not linked to
                        // a container. The "goFG" names match Assemble's, but the Y split keeps
                        // the two sets apart.
                        PELRIVIKObject fgObject =PELRIVIKObjectFactory.Create2DSprite("goFG" + i.ToString(),fgTexture,_ObjectPositions[i].ObjectRegions[region],position,0f,Vector2.One);

                        float rotation = RandomHelper.NextFloat(3f, 5.5f);
                        // Each close-up plant swings between plus and minus a random angle of 3 to
                        // 5.5, reversing at each end.
                        TransformController2D t = new TransformController2D(fgObject);
                        t.MinRotation = -rotation;
                        t.MaxRotation = rotation;
                        t.RotationTime = RandomHelper.NextFloat(1.25f, 2f);
                        t.RotationWrapBehaviour = WrapBehaviour.SwapDirection;

                        layer.AddObject(fgObject);
                    }
                }
            }
        }

        /// <summary>
        /// Assemble
        /// </summary>
        public override void Assemble()
        {
            // Layers are drawn from index 0 (back) to 2 (front). MGLayer depends on this order.
            Layers = new SceneLayer[3];
            Layers[0] = SceneLayerFactory.Create2DBatchLayer(_Scene, SamplerMode.Wrap, 0.6f, true, true, true, null);
            Layers[1] = SceneLayerFactory.Create2DBatchLayer(_Scene, SamplerMode.Wrap, 0.8f, true, true, true, null);
            Layers[2] = SceneLayerFactory.Create2DBatchLayer(_Scene, SamplerMode.Wrap, 1f, true, true, true, null);
            
            //bg
            string bgObjectName = "Background";
            TextureResource bgTexture = _ResourceManagers[0].GetTextureResource(bgObjectName);

            float colorMod = 1f;
            Vector4 compColor = new Vector4(colorMod,colorMod,colorMod,1);
            
            _BG=PELRIVIKObjectFactory.Create2DSprite("BG", bgTexture, bgObjectName, Vector2.Zero, 0f, Vector2.One,compColor);
            TransformController2D tc=null;

            // Only the non-tank view rocks the whole background.
            if (!_ShowTank)
            {
                tc = new TransformController2D(_BG);
                tc.MinRotation = -0.75f;
                tc.MaxRotation = 0.75f;
                tc.RotationTime = 2.5f;
                tc.RotationWrapBehaviour = WrapBehaviour.SwapDirection;
            }
            
            Layers[0].AddObject(_BG);

            //mg objects
            _MG = PELRIVIKObjectFactory.CreateContainerObject("MGObjects",new Vector2(PELRIVIKGlobal.Resolution.X/2,PELRIVIKGlobal.Resolution.Y));
            string mgTextureKey = "Plants";
            TextureResource mgTexture = _ResourceManagers[1].GetTextureResource(mgTextureKey);

            //bg
            for(int i=0;i<_ObjectPositions.Count;i++)
            {
                if (_ObjectPositions[i].BG)
                {
                    int numOfRegions = _ObjectPositions[i].ObjectRegions.Length;
                    int region = RandomHelper.NextInt(numOfRegions);

                    Vector2 createPosition = _ObjectPositions[i].Position;
                    // Converts a screen position into an offset from the container's bottom-centre
                    // anchor. For example, on an 800×480 screen, (100, 400) becomes (-300, -80).
                    createPosition.X = -(PELRIVIKGlobal.Resolution.X / 2) + createPosition.X;
                    createPosition.Y = -(PELRIVIKGlobal.Resolution.Y - createPosition.Y);

                    PELRIVIKObject plant = PELRIVIKObjectFactory.Create2DLinkedSprite(_MG, "goBG" + i.ToString(), mgTexture, _ObjectPositions[i].ObjectRegions[region], createPosition, 0f, Vector2.One, compColor);
                    float rotation = RandomHelper.NextFloat(3f, 5.5f);
                    tc = new TransformController2D(plant);
                    // Each plant gets its own random sway so neighbouring plants do not move in
                    // step.
                    tc.SetSineRotation(rotation,RandomHelper.NextFloat(3.25f,5f));
                }
            }

            if(!_ShowTank)
            {
                tc = new TransformController2D(_MG);
                tc.MinRotation = -1.25f;
                tc.MaxRotation = 1.25f;
                tc.RotationTime = 2;
                tc.RotationWrapBehaviour = WrapBehaviour.SwapDirection;
            }

            Layers[1].AddObject(_MG);
            
            //foreground (plants)
            string fgObjectName = "Foreground";
            // bgTexture is reused here to hold the foreground texture, which also comes from
            // resource manager 0.
            bgTexture = _ResourceManagers[0].GetTextureResource(fgObjectName);

            _FG = PELRIVIKObjectFactory.Create2DSprite("FG", bgTexture, fgObjectName, Vector2.Zero, 0f, Vector2.One, compColor);

            for (int i = 0; i < _ObjectPositions.Count; i++)
            {
                if (!_ObjectPositions[i].BG)
                {
                    Vector2 createPosition = _ObjectPositions[i].Position;
                    createPosition.X=-(PELRIVIKGlobal.Resolution.X/2) + createPosition.X;
                    createPosition.Y=-(PELRIVIKGlobal.Resolution.Y - createPosition.Y);
                    
                    // By default every non-BG plant goes on the foreground. With UseCloseUp, only
                    // plants above CloseUpLevel stay here, and the rest are left for
                    // AddCloseUpPlantsToLayer.
                    bool useCloseUp = true;
                    if (UseCloseUp)
                    {
                        useCloseUp = _ObjectPositions[i].Position.Y < CloseUpLevel;
                    }
                    if (useCloseUp)
                    {
                        int numOfRegions = _ObjectPositions[i].ObjectRegions.Length;
                        int region = RandomHelper.NextInt(numOfRegions);

                        // Foreground plants use the same "Plants" texture as the middle ones but
                        // are linked to _FG, so they move with it.
                        PELRIVIKObject fgObject = PELRIVIKObjectFactory.Create2DLinkedSprite(_FG, "goFG" + i.ToString(), mgTexture, _ObjectPositions[i].ObjectRegions[region], createPosition, 0f, Vector2.One, compColor);

                        float rotation = RandomHelper.NextFloat(3f, 5.5f);
                        tc = new TransformController2D(fgObject);
                        tc.SetSineRotation(rotation, RandomHelper.NextFloat(3.25f,5f));
                    }
                }
            }

            if(!_ShowTank)
            {
                TransformController2D tcFG = new TransformController2D(_FG);
                tcFG.MinRotation = -1.75f;
                tcFG.MaxRotation = 1.75f;
                tcFG.RotationTime = 1.5f;
                tcFG.RotationWrapBehaviour = WrapBehaviour.SwapDirection;
            }

            Layers[2].AddObject(_FG);
        }

        public void SetColours(float r,float g, float b)
        {
            SetColours(r,g,b,1f);
        }

        public void SetColours(float r, float g, float b, float a)
        {
            // Every tint is written with alpha 1.
            _BG.Sprite2D.ComponentColor = new Vector4(r, g, b, 1f);
            //mg
            if (_MG.LinkedObjects.Count > 0)
            {
                // Only linked objects that have a sprite are tinted; the middle container itself
                // has none.
                for (int i = 0; i < _MG.LinkedObjects.Count; i++)
                {
                    if (_MG.LinkedObjects[i].Sprite2D != null)
                    {
                        _MG.LinkedObjects[i].Sprite2D.ComponentColor = new Vector4(r, g, b, 1f);
                    }
                }
            }
            //fg
            _FG.Sprite2D.ComponentColor = new Vector4(r, g, b, 1f);
            if (_FG.LinkedObjects.Count > 0)
            {
                for (int i = 0; i < _FG.LinkedObjects.Count; i++)
                {
                    if (_FG.LinkedObjects[i].Sprite2D != null)
                    {
                        _FG.LinkedObjects[i].Sprite2D.ComponentColor = new Vector4(r, g, b, 1f);
                    }
                }
            }

            // BaseColourSet is true only when the foreground tint is exactly white.
            // SetColours(1,1,1) sets it, while SetColours(0.8f,1,1) clears it.
            BaseColourSet = false;
            if (_FG.Sprite2D.ComponentColor.X == 1f
                && _FG.Sprite2D.ComponentColor.Y == 1f
                && _FG.Sprite2D.ComponentColor.Z == 1f)
            {
                BaseColourSet = true;
            }
        }
        #endregion

        #region SceneObject Members

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="dt">delta time</param>
        public override void Update(float dt)
        {
        }

        #endregion
    }
}
