using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Audio;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
    /// <summary>
    /// Process-wide holder of scenery order and a shared random generator, created once through
    /// Instance.
    /// </summary>
    public class GameData
    {
        // Private Members
        private static volatile GameData instance;
        private static object syncRoot = new Object();
        public string[] SceneryNames
        {
            get;
            private set;
        }
        public Random RandGen
        {
            get;
            private set;
        }

        // Constructor
        private GameData()
        {
            // Every SceneryTiles value except None gets a "0" suffix. The position of a name in
            // SceneryNames is what picks the scenery for a level.
            List<string> sceneriesNames = new List<string>(12);
            foreach(SceneryTiles tile in Enum.GetValues( typeof(SceneryTiles) ))
            {
                if(tile != SceneryTiles.None)
                    sceneriesNames.Add( tile.ToString() + 0 );
            }
            SceneryNames = sceneriesNames.ToArray();
            // Seeding with the current millisecond gives only 1000 distinct seeds. That is enough
            // to vary the scenery between sessions.
            RandGen = new Random(DateTime.Now.Millisecond);
        }
        #region Public Methods      
        /// <summary>
        /// Shuffles the scenery
        /// </summary>
        public void ShuffleScenery()
        {
            // Only the first 7 entries take part in this shuffle, whatever the local name says.
            // SceneryNames must hold at least 9 entries, because indexes 7 and 8 are used below.
            string[] firstTenNames = new string[7];
            Array.Copy(SceneryNames, 0, firstTenNames, 0, firstTenNames.Length);
            Random r = new Random(DateTime.Now.Millisecond);
            // first shuffle the first 10 scenery, they can appear anywhere else
            for(int i = 1; i < firstTenNames.Length; ++i )
            {
                // nextIndex falls in 1..6, so entry 0 never moves. The first scenery always stays
                // in place.
                int nextIndex = 1 + r.Next(firstTenNames.Length - 1);
                string temp = firstTenNames[i];
                firstTenNames[i] = firstTenNames[nextIndex];
                firstTenNames[nextIndex] = temp;
            }
            Array.Copy(firstTenNames, 0, SceneryNames, 0, firstTenNames.Length);
            // last two can only appear in the last two
            string[] lastTwoNames = new string[2];
            // Indexes 7 and 8 are only swapped with each other, with a 50% chance. Any entries
            // after index 8 keep their order.
            Array.Copy(SceneryNames, firstTenNames.Length, lastTwoNames, 0, 2);
            if(r.Next(2) == 1)
            {
                string temp = lastTwoNames[0];
                lastTwoNames[0] = lastTwoNames[1];
                lastTwoNames[1] = temp;
            }
            Array.Copy(lastTwoNames, 0, SceneryNames, firstTenNames.Length, 2);
        }

        /// <summary>
        /// Loads the styles and data relevant to the stage
        /// </summary>
        public void SetData(SaveData saveData)
        {
            // Every game type currently leaves this data unchanged.
            switch(saveData.CurrentGameType)
            {
                #region Endurance
                case GameType.Endurance:
                    break;
                #endregion

                #region Time Attack
                case GameType.TimeAttack:
                    break;
                #endregion
                
                #region Fish Hunt
                case GameType.FishHunt:
                    break;
                #endregion
            }
        }
        #endregion

        #region Properties

        public static GameData Instance
        {
            get
            {
                // Double-checked lock. The volatile field lets the unlocked first read see a fully
                // built instance, and the second check stops two threads from each creating one.
                if(instance == null)
                {
                    lock(syncRoot)
                    {
                        if(instance == null)
                            instance = new GameData();                        
                    }
                }
                return instance;
            }
        }
        #endregion

    }
}
