/*
 * Shows the running score at the top of the screen along with short-lived "floating" scores and a
 * line of sub-text. AddScore either adds to SaveData at once or sends a pooled text sprite flying
 * from the scoring point toward the main score and arms a pooled ScoreObject with the same random
 * rate. Update ticks every ScoreObject and two countdowns. NoScoresLeftToAdd reports whether all
 * of that has finished, refreshing the shown total once nothing is pending.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
    public class ScoreDisplay
    {
        /// <summary>
        /// How long a sub-text counts as showing, in the same time units as the dt passed to
        /// Update.
        /// </summary>
        private const float SubTextTime = 2.5f;
        /// <summary>
        /// Indices into the sub-texts, in the order of EnduranceGameScene.MultiplierStrings.
        /// </summary>
        public const int SubTextSuper = 0, SubTextMega = 1, SubTextHyper = 2, SubTextEpic = 3, SubTextMultiplier = 4,
                         SubTextCleanPollution = 5, SubTextSlowTime = 6, SubTextBomb = 7;
        private PELRIVIKObject _PELRIVIKSubDisplay;

        private PELRIVIKObject _PELRIVIKScoreDisplay;
        private Vector2 _MainScorePosition;
        /// <summary>
        /// Pools of Global.MaxScoreObjects sprites and logic objects. A sprite is free while
        /// disabled, and a ScoreObject while not Active.
        /// </summary>
        private PELRIVIKObject[] _Scores;
        private ScoreObject[] _ScoreObjects;

        private string[] _SubTexts;

        private float _ScoreTimer;
        private float _SubTextTimer;

        public ScoreDisplay(float XPosition, SpriteFont scoreFont, SpriteFont subFont, SceneLayer layer, Vector2 subTextCentre, params string[] subTexts)
        {
            // Create possible score texts.
            _Scores = new PELRIVIKObject[Global.MaxScoreObjects];
            _ScoreObjects = new ScoreObject[Global.MaxScoreObjects];

            for (int i = 0; i < _Scores.Length; i++)
            {
                _Scores[i] = PELRIVIKObjectFactory.CreateTextSprite("IScore", scoreFont, Vector2.Zero, 0, new Vector2(0.5f, 0.5f), Vector2.One);
                _Scores[i].TransformController2D = new TransformController2D(_Scores[i]);
                _Scores[i].Disable();

                _ScoreObjects[i] = new ScoreObject(this);
            }

            layer.AddObjects(_Scores);

            string mainScoreString = SaveData.Instance.GetScoreString();
            Vector2 mainScoreSize = scoreFont.MeasureString(mainScoreString);
            // The Y position is half the measured height of the score string, so with the centred
            // origin the top of the text touches the top edge.
            _MainScorePosition = new Vector2(XPosition, mainScoreSize.Y * 0.5f);

            // Create main score display.
            _PELRIVIKScoreDisplay = PELRIVIKObjectFactory.CreateTextSprite("Score", scoreFont, _MainScorePosition, 0, new Vector2(0.5f, 0.5f), Vector2.One);
            float scoreAlpha = 0.8f;
            // Every colour component, alpha included, is set to 0.8, and MaxColorValue caps the
            // text at that same level.
            _PELRIVIKScoreDisplay.SpriteText.ComponentColor = new Vector4(scoreAlpha, scoreAlpha, scoreAlpha, scoreAlpha);
            _PELRIVIKScoreDisplay.SpriteText.MaxColorValue = scoreAlpha;
            _PELRIVIKScoreDisplay.SpriteText.TextTransform = new TextScaleFadeSwap(_PELRIVIKScoreDisplay.SpriteText, 0.15f);

            SetScore();

            subFont.MeasureString("A");
            _PELRIVIKSubDisplay = PELRIVIKObjectFactory.CreateTextSprite("Multiplier", subFont, subTextCentre, 0, new Vector2(0.5f, 0.5f), Vector2.One);
            _PELRIVIKSubDisplay.SpriteText.TextTransform = new TextFadeAndScaleIn(_PELRIVIKSubDisplay.SpriteText, 0.75f, 1f, true);
            _PELRIVIKSubDisplay.SpriteText.TextTransform.OverrideSpriteTextProperties = true;

            layer.AddObjects(_PELRIVIKScoreDisplay, _PELRIVIKSubDisplay);

            _SubTexts = subTexts;
        }

        public void SetScore()
        {
            _PELRIVIKScoreDisplay.SpriteText.Text = SaveData.Instance.GetScoreString();
            // Restarts the one-unit countdown that NoScoresLeftToAdd waits on after each score
            // change.
            _ScoreTimer = 1f;
        }

        /// <summary>
        /// Returns true only when no ScoreObject is active, the sub-text timer has run out and the
        /// score timer has run out. For example, after SetScore with dt 0.25, four Updates pass
        /// before it can return true.
        /// </summary>
        public bool NoScoresLeftToAdd()
        {
            bool allScoresReadded = true;

            // Check if score objects are still active.
            for (int i = 0; i < _ScoreObjects.Length; i++)
            {
                if (_ScoreObjects[i].Active)
                {
                    allScoresReadded = false;
                    break;
                }
            }

            if (_SubTextTimer > 0)
            {
                allScoresReadded = false;
            }

            if (allScoresReadded)
            {
                // Whenever nothing is pending, the text transform is reset and the saved total is
                // written straight into the display, even while the score timer is still running.
                _PELRIVIKScoreDisplay.SpriteText.TextTransform.Reset();
                _PELRIVIKScoreDisplay.SpriteText.SetText(SaveData.Instance.GetScoreString());
            }

            return allScoresReadded && _ScoreTimer <= 0;
        }

        public void AddScore(int score, Vector2 scorePosition, float delay)
        {
            AddScore(score, scorePosition, true, delay);
        }

        public void AddScore(int score, Vector2 scorePosition, bool showFloatingScore)
        {
            AddScore(score, scorePosition, showFloatingScore, 0f);
        }

        public void AddScore(int score, Vector2 scorePosition, bool showFloatingScore, float delay)
        {
            if (showFloatingScore)
            {
                // Create a 'fake' floating score that will be returned to sender eventually.
                float controllerRate = RandomHelper.NextFloat(0.5f, 1.5f);

                // Find an inactive PELRIVIKObject to set as the floating score.
                for (int i = 0; i < _Scores.Length; i++)
                {
                    // Takes the first disabled sprite. If the pool is full, no floating text
                    // appears, but the search for a ScoreObject below still runs.
                    if (!_Scores[i].Enabled)
                    {
                        _Scores[i].SpriteText.SetText(score.ToString());
                        _Scores[i].Transform2D.Position = scorePosition;
                        // The same controllerRate goes to this move and to the ScoreObject
                        // activated below.
                        _Scores[i].TransformController2D.SetPositionTransform(delay, scorePosition, _MainScorePosition, controllerRate, true);
                        _Scores[i].SpriteText.ComponentColor = new Vector4(1, 1, 1, 0);
                        break;
                    }
                }

                // Find an inactive LogicController to add more logic to.
                for (int i = 0; i < _ScoreObjects.Length; i++)
                {
                    if (!_ScoreObjects[i].Active)
                    {
                        _ScoreObjects[i].Activate(score, controllerRate);
                        break;
                    }
                }
            }
            else
            {
                // Just add the score immediately.
                SaveData.Instance.AddScore(score);
                // The score goes straight into SaveData, and the display updates without any
                // floating text.
                SetScore();
            }
        }

        public void ActivateSubText(int subIndex)
        {
            // Indices outside the array are ignored: with eight sub-texts, -1 or 8 leaves the
            // current text and timer unchanged.
            if (subIndex > -1 && subIndex < _SubTexts.Length)
            {
                _PELRIVIKSubDisplay.SpriteText.Text = _SubTexts[subIndex];
                _SubTextTimer = SubTextTime;
            }
        }

        public void Update(float dt)
        {
            // Update floating scores, since some results will alter the mainscore value.
            for (int i = 0; i < _ScoreObjects.Length; i++)
            {
                // ScoreObjects are updated before the countdowns tick.
                _ScoreObjects[i].Update(dt);
            }

            // Tick down the main score display timer.
            if (_ScoreTimer > 0)
            {
                _ScoreTimer -= dt;
            }

            // Tick down a sub-text display.
            if (_SubTextTimer > 0)
            {
                _SubTextTimer -= dt;
            }
        }
    }
}
