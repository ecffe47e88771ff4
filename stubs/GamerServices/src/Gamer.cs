// Stand-in for the online gamer service (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. There is one local gamer, signed in as player one; awards and scores are kept in
// memory for as long as the program runs.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A player known to the service.
    /// </summary>
    public class Gamer
    {
        private static SignedInGamerCollection _SignedInGamers = new SignedInGamerCollection();

        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; private set; }

        /// <summary>
        /// The local gamers, by player slot.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return _SignedInGamers; }
        }
    }

    /// <summary>
    /// The signed-in local gamers. Player one starts signed in; the other slots are empty.
    /// </summary>
    public class SignedInGamerCollection
    {
        private Dictionary<PlayerIndex, SignedInGamer> _Gamers = new Dictionary<PlayerIndex, SignedInGamer>();

        internal SignedInGamerCollection()
        {
            _Gamers[PlayerIndex.One] = new SignedInGamer("Player");
        }

        /// <summary>
        /// The gamer signed in at the slot, or null. Setting a slot signs a gamer in, or out with
        /// null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                SignedInGamer gamer;
                _Gamers.TryGetValue(index, out gamer);
                return gamer;
            }
            set { _Gamers[index] = value; }
        }
    }

    /// <summary>
    /// A local gamer: writes leaderboard entries, and earns and lists achievements.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        /// <summary>
        /// Keys of the achievements awarded, in the order they were awarded.
        /// </summary>
        private List<string> _Awarded = new List<string>();

        internal SignedInGamer(string gamertag) : base(gamertag)
        {
            LeaderboardWriter = new LeaderboardWriter(this);
        }

        public LeaderboardWriter LeaderboardWriter { get; private set; }

        /// <summary>
        /// Awards the achievement; awarding one already earned changes nothing.
        /// </summary>
        public IAsyncResult BeginAwardAchievement(string achievementKey, AsyncCallback callback, object state)
        {
            if(!_Awarded.Contains(achievementKey))
            {
                _Awarded.Add(achievementKey);
            }
            return CompletedAsyncResult.Complete(null, callback, state);
        }

        /// <summary>
        /// Lists the game's achievements, the ones awarded to this gamer as earned.
        /// </summary>
        public IAsyncResult BeginGetAchievements(AsyncCallback callback, object state)
        {
            List<Achievement> achievements = new List<Achievement>();
            for(int i = 0; i < Achievement.Configured.GetLength(0); i++)
            {
                string key = Achievement.Configured[i, 0];
                achievements.Add(new Achievement(key, Achievement.Configured[i, 1], _Awarded.Contains(key)));
            }
            return CompletedAsyncResult.Complete(new AchievementCollection(achievements), callback, state);
        }

        public AchievementCollection EndGetAchievements(IAsyncResult result)
        {
            return (AchievementCollection)((CompletedAsyncResult)result).Value;
        }
    }
}
