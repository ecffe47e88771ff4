/*
 * Shows the running game time as a text sprite near the top of a scene layer, centred on
 * centrePosX. SaveData holds the actual running total. The constructor adds initialGameLength to
 * that total before building the sprite, and AddTime is then called with elapsed time to advance
 * the total and refresh the text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class GameTimeDisplay
    {
        #region Attributes

        SpriteText _TimeText;

        #endregion

        #region Constructors

        public GameTimeDisplay(float centrePosX, SceneLayer layer, SpriteFont font, float initialGameLength)
        {
            // Adding the initial length before reading GameTimeString makes the first text, and
            // the height measured from it, include that length.
            SaveData.Instance.AddTime(initialGameLength);

            string startingTime = SaveData.Instance.GameTimeString;
            Vector2 textDimensions = font.MeasureString(startingTime);
            Vector2 position = new Vector2(centrePosX, textDimensions.Y / 2);

            PELRIVIKObject textObject = PELRIVIKObjectFactory.CreateTextSprite("Time", font, position, 0, new Vector2(0.5f, 0.5f), Vector2.One, startingTime);
            float color = 0.8f;
            textObject.SpriteText.ComponentColor = new Vector4(color, color, color, color);
            textObject.SpriteText.MaxColorValue = color;
            _TimeText = textObject.SpriteText;

            layer.AddObject(textObject);
        }

        #endregion

        #region Methods

        public void AddTime(float dt)
        {
            SaveData.Instance.AddTime(dt);
            _TimeText.Text = SaveData.Instance.GameTimeString;
        }

        #endregion
    }
}
