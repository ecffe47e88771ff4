/*
 * Holds one pending score with a countdown. Activate stores the score and the time. The Update
 * that brings the timer to zero or below adds the score to the saved total, refreshes the
 * display's score and marks the object inactive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VallaTo.Common;
using VallaTo.SceneManagement;
using VallaTo.ObjectModel;

namespace JalvoTra.Core
{
    public class ScoreObject
    {
        public ScoreObject(ScoreDisplay display)
        {
            _Display = display;
        }

        public bool Active
        {
            get { return _Active; }
        }

        public void Activate(int score, float time)
        {
            _Score = score;
            _Timer = time;
            _Active = true;
        }

        public void Update(float dt)
        {
            // Only a positive timer counts down; with a time of 2 and steps of 0.5, the score is
            // committed on the fourth Update.
            if (_Timer > 0f)
            {
                _Timer -= dt;

                if (_Timer <= 0f)
                {
                    SaveData.Instance.AddScore(_Score);
                    _Display.SetScore();
                    _Active = false;
                }
            }
        }

        ScoreDisplay _Display;
        bool _Active;
        int _Score;
        float _Timer;
    }
}
