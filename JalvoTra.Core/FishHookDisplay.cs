/*
 * Builds the level's heads-up display: a score bubble in the top-right corner with a text counter,
 * and a row of shield sprites along the top-left. The constructor creates and adds every object to
 * the layer once. After that, ShowBubblesLeft rewrites the counter text, and ShowShieldsLeft and
 * CountShieldsLeft only toggle or read the Enabled flags of the shield sprites it created.
 */
using VallaTo.ObjectModel;
using Microsoft.Xna.Framework;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class FishHookDisplay
    {
        public FishHookDisplay(SceneLayer layer, ResourceManager gameRes, SpriteFont font)
        {
            HookBubble bubble = new HookBubble(null, gameRes, FloatingBubbleObjects.BubbleFishScore,
                layer, Vector2.Zero, new Vector2(0.45f, 0.45f));
            // use this to flag fish hit
            bubble.PELRIVIKBubble.PhysicsObject2D.ObjectTypeID = (int)PhysicsIDS.None;

            // Position of the display
            DisplayBubblePos = new Vector2(PELRIVIKGlobal.Resolution.X - bubble.BubbleSize.X, bubble.BubbleSize.Y);

            bubble.PELRIVIKBubble.Transform2D.Position = DisplayBubblePos;

            // The width of a single digit sets the shadow offset below, at 9% of that width.
            Vector2 textSize = font.MeasureString("0");

            // The counter starts at the number of bubbles the level requires.
            PELRIVIKObject text = PELRIVIKObjectFactory.CreateTextSprite("BubblesLeft", font,
                DisplayBubblePos,
                0,
                new Vector2(0.5f, 0.5f),
                new Vector2(1.2f, 1.2f),
                LevelData.Instance.NumberBubblesRequired.ToString());
            // draw offset the shadow text
            text.Transform2D.Offset = textSize * 0.09f;

            _BubblesLeftSpriteText = text.SpriteText;

            // Shield display
            _ShieldsLeft = new PELRIVIKObject[LevelData.Instance.HookBubbleHitCount];
            for (int i = 0; i < _ShieldsLeft.Length; i++)
            {
                TextureResource res = gameRes.GetTextureResource("Colours");
                PELRIVIKObject shield = PELRIVIKObjectFactory.Create2DAnimatedSprite("ShieldDisplay",
                    res, "Corona",
                    Vector2.Zero, 0, Vector2.One);
                // Bounds offset plus size gives the far edge of the sprite's bounds, and that is
                // used as its footprint.
                Vector2 size = new Vector2(shield.BoundingShape.Bounds.Width + shield.BoundingShape.Bounds.X,
                    shield.BoundingShape.Bounds.Height + shield.BoundingShape.Bounds.Y);
                // Shields are spaced at 75% of their width, so they overlap. With a width of 40,
                // the x positions are 40, 70, 100 and so on.
                shield.Transform2D.Position = new Vector2(size.X + i * (size.X * 0.75f),
                    size.Y);
                if (i == 0)
                    ShieldsPos = shield.Transform2D.Position;

                layer.AddObject(shield);

                _ShieldsLeft[i] = shield;
            }

            // add bubble
            layer.AddObjects(bubble.PELRIVIKBubble, text);
        }

        public Vector2 DisplayBubblePos { get; private set; }
        public Vector2 ShieldsPos { get; private set; }
        VallaTo.ObjectModel.SpriteText _BubblesLeftSpriteText;
        VallaTo.ObjectModel.PELRIVIKObject[] _ShieldsLeft;

        /// <summary>
        /// Counts the Enabled flags directly, so the result reflects whatever last set them.
        /// </summary>
        public int CountShieldsLeft()
        {
            int count = 0;

            for (int i = 0; i < _ShieldsLeft.Length; i++)
            {
                if (_ShieldsLeft[i].Enabled)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Enables the first shields slots and disables the rest. With four slots and shields = 2,
        /// slots 0 and 1 show. A value of zero or less hides all of them, and a value at or above
        /// the slot count shows all of them.
        /// </summary>
        public void ShowShieldsLeft(int shields)
        {
            for (int i = 0; i < _ShieldsLeft.Length; i++)
            {
                if (i < shields)
                    _ShieldsLeft[i].Enabled = true;
                else
                    _ShieldsLeft[i].Enabled = false;
            }
        }

        public void ShowBubblesLeft(int bubblesLeft)
        {
            _BubblesLeftSpriteText.Text = bubblesLeft.ToString();
        }
    }
}
