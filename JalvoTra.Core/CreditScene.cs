/*
 * Shows a scrolling credits screen. LoadContent lays out each title in a bold font, followed by
 * its credit lines in a regular font, inside one container. It then starts that container moving
 * from just below the screen to above its top. Update leaves the scene once the container is no
 * longer enabled, and the Back button or Escape leaves it early. LoadContent reads _Titles and
 * _Credits, so both must be assigned beforehand, with _Credits at least as long as _Titles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
    public class CreditScene : Scene
    {
        /// <summary>
        /// Paired by index: _Titles[i] heads the block whose text is _Credits[i], which may hold
        /// several lines separated by Environment.NewLine.
        /// </summary>
        protected string[] _Titles, _Credits;
        SpriteFont _Font, _FontBold;
        PELRIVIKObject _Container;

        public CreditScene(SceneManager manager)
            : base(manager, 0, 2, TransitionStyle.CornerCubes)            
        {
            // Takes exclusive updates and turns lower-scene darkening on, but with an amount of 0.
            this.ExclusiveUpdate = true;
            this.DarkenLowerScenes = true;
            this.DarkenLowerScenesAmount = 0f;            
        }

        public override void UnhookEvents()
        {
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || input.EscPressed)
            {
                this.ExitScene();
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            SceneHelper.AddFont(this, FontIDS.CreditFontBold);
            SceneHelper.AddFont(this, FontIDS.CreditFont);
            _FontBold = Fonts[(int)FontIDS.CreditFontBold];
            _Font = Fonts[(int)FontIDS.CreditFont];

            // The height adds each title's measured height to the height of each whole credit
            // string, and it sizes the container before any child is added.
            float totalPixelHeight = 0;
            for (int i = 0; i < _Titles.Length; ++i)
            {
                Vector2 boldSize = _FontBold.MeasureString(_Titles[i]);
                Vector2 size = _Font.MeasureString(_Credits[i]);
                totalPixelHeight += boldSize.Y + size.Y;
            }

            // Starts centred horizontally at 1.05 of the screen height, just past the bottom edge,
            // with origin (0.5, 0) at its top centre. The controller then moves it until its top
            // sits 1.1 container heights above the screen, so the whole block has left the view.
            // Example: on a 720-high screen a 1000-pixel block runs from y 756 to y -1100.
            _Container = PELRIVIKObjectFactory.CreateContainerObject("credits", new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y * 1.05f), new Vector2(0.5f, 0), new Vector2(PELRIVIKGlobal.Resolution.X, totalPixelHeight));
            TransformController2D controller = new TransformController2D(_Container);
            controller.SetPositionTransform(_Container.Transform2D.Position, new Vector2(PELRIVIKGlobal.Resolution.X / 2, -_Container.BoundingShape.Bounds.Height * 1.1f), 25f, true, false);

            // yPos is the running offset inside the container where the next sprite's top goes.
            float yPos = 0;
            for (int i = 0; i < _Titles.Length; ++i)
            {
                PELRIVIKObject title = PELRIVIKObjectFactory.CreateLinkedTextSprite("title" + i.ToString(), _FontBold, new Vector2(0, yPos), 0f, new Vector2(.5f, 0), Vector2.One, Vector4.One, _Titles[i]);
                _Container.AddLinkedObject(title);
                yPos += _FontBold.MeasureString(_Titles[i]).Y;

                string creditText = _Credits[i];
                var lines = creditText.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                for (int l = 0; l < lines.Length; ++l)
                {
                    string line = lines[l];
                    // Blank lines become a single space so they still get a measured height and
                    // still push yPos down by one line.
                    if (string.IsNullOrEmpty(line))
                    {
                        line = " ";
                    }
                    PELRIVIKObject credit = PELRIVIKObjectFactory.CreateLinkedTextSprite("credit" + i.ToString(), _Font, new Vector2(0, yPos), 0f, new Vector2(.5f, 0), Vector2.One, Vector4.One, line);
                    _Container.AddLinkedObject(credit);
                    yPos += _Font.MeasureString(line).Y;
                }
            }

            _SceneLayers.Add(SceneLayerFactory.Create2DBatchLayer(this, SamplerMode.PointClamp, _Container));
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // Exits once the container is no longer Enabled, with OffTime set to 0 before the exit
            // call.
            if (!_Container.Enabled)
            {
                this.OffTime = 0;
                this.ExitScene();
            }
        }
    }
}
