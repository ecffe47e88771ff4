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
    /// pass off the top. CreditScene draws and scrolls them; this fills its list.
    /// </summary>
    public class CreditScene2 : CreditScene
    {
        #region Constructor

        public CreditScene2(SceneManager manager)
            : base(manager)
        {

        }

        #endregion

        #region SceneBase Methods

        public override void UnhookEvents()
        {
            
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
        #endregion
    }
}
