using System;
using Microsoft.Xna.Framework;
using VallaTo.SceneManagement;
using VallaTo.ObjectModel;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using VallaTo.ResourceComponent;
using VallaTo.Common;

namespace JalvoTra.Core
{
    /// <summary>
    /// Credits scene that scrolls the title and name pairs up from just below the screen until they
    /// pass off the top.
    /// </summary>
    public class CreditScene2 : VallaTo.SceneManagement.Scene
    {
        #region Member Variables
        
        string[] _Titles;
        string[] _Credits;

        SpriteFont _Font;
        SpriteFont _FontBold;

        PELRIVIKObject _Container;
        #endregion

        #region Constructor

        public CreditScene2(SceneManager manager)
            : base(manager)
        {

        }

        #endregion

        #region Methods

        private void CreateCredits()
        {
            ResourceManager _ObjRes = _Content.Load<ResourceManager>("Res_GameObjectsNight");

            TextureResource bulletRes = _ObjRes.GetTextureResource("Bubble");
            float totalStringLength = 0;

            // _Titles and _Credits must be the same length, because each title is measured with
            // the credit at the same index.
            for (int i = 0; i < _Titles.Length; i++)
            {
                Vector2 size1 = _FontBold.MeasureString(_Titles[i]);
                Vector2 size2 = _Font.MeasureString(_Credits[i]);

                // Only heights are added. Multi-line credits measure taller, so the container
                // grows with the number of names.
                totalStringLength += size1.Y + size2.Y;
            }

            // Starting at 1.05 times the screen height places the top of the credits just below
            // the visible area.
            _Container = PELRIVIKObjectFactory.CreateContainerObject("credits", new Vector2(PELRIVIKGlobal.Resolution.X / 2, (PELRIVIKGlobal.Resolution.Y * 1.05f)), 
                new Vector2(0.5f,0), new Vector2(PELRIVIKGlobal.Resolution.X, totalStringLength));

            TransformController2D scrollController = new TransformController2D(_Container);
            // The container scrolls to minus 1.1 times its own height, so the bottom has left the
            // screen before the scroll ends.
            scrollController.SetPositionTransform(_Container.Transform2D.Position, new Vector2(PELRIVIKGlobal.Resolution.X / 2, -_Container.BoundingShape.Bounds.Height * 1.1f), 25, true, false);
        }
        #endregion

        #region SceneBase Methods

        public override void UnhookEvents()
        {
            
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            GamePadState state = GamePad.GetState(PlayerIndex.One);
            if (state.Buttons.Back == ButtonState.Pressed || input.EscPressed)
            {
                ExitScene();
            }
        }

        public override void Initialise()
        {
            base.Initialise();

            _Titles = new string[5];
            _Credits = new string[5];

            _Titles[0] = "Developer";
            _Titles[1] = "Producers";
            _Titles[2] = "Graphic Artists";
            _Titles[3] = "Sound Engineering/Music";
            _Titles[4] = "Game Testers";

            _Credits[0] = "Sam Porter";
            _Credits[1] = "Alex Reed" + Environment.NewLine + "Sam Porter" + Environment.NewLine + "Chris Lane";
            _Credits[2] = "Dana Frost" + Environment.NewLine + "Mia Stone";
            _Credits[3] = "Tom Hale - www.sound-studio.example";
            _Credits[4] = "Alex Reed" + Environment.NewLine + "Chris Lane" + Environment.NewLine + "Robin Marsh" + Environment.NewLine + "Lee Grant" + Environment.NewLine + "Erin Brooks" + Environment.NewLine + "Jo Wells";
    
        }

        public override void LoadContent()
        {
            base.LoadContent();

            SceneHelper.AddFont(this, FontIDS.CreditFontBold);
            SceneHelper.AddFont(this, FontIDS.CreditFont);

            // Indexes 4 and 5 rely on the two fonts added just above taking those slots.
            _FontBold = Fonts[4];
            _Font = Fonts[5];

            // Must run after the fonts are set and after Initialise has filled the strings,
            // because it measures them.
            CreateCredits();
        }
        #endregion
    }
}
