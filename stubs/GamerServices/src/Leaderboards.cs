// Stand-in for the online gamer service (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. The boards live in memory: the entries the game writes are read back, best
// rating first, a page at a time.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The kind of leaderboard.
    /// </summary>
    public enum LeaderboardKey
    {
        BestScoreLifeTime,
    }

    /// <summary>
    /// Names one leaderboard: its kind and the game mode it belongs to.
    /// </summary>
    public struct LeaderboardIdentity
    {
        private LeaderboardKey _Key;
        private int _GameMode;

        public static LeaderboardIdentity Create(LeaderboardKey key, int gameMode)
        {
            LeaderboardIdentity identity = new LeaderboardIdentity();
            identity._Key = key;
            identity._GameMode = gameMode;
            return identity;
        }
    }

    /// <summary>
    /// Named values of a leaderboard entry.
    /// </summary>
    public class PropertyDictionary
    {
        private Dictionary<string, object> _Values = new Dictionary<string, object>();

        public int GetValueInt32(string key)
        {
            return (int)_Values[key];
        }

        public DateTime GetValueDateTime(string key)
        {
            return (DateTime)_Values[key];
        }

        public void SetValue(string key, DateTime value)
        {
            _Values[key] = value;
        }

        internal void SetValue(string key, int value)
        {
            _Values[key] = value;
        }
    }

    /// <summary>
    /// One gamer's row on one leaderboard.
    /// </summary>
    public class LeaderboardEntry
    {
        private long _Rating;

        internal LeaderboardEntry(Gamer gamer)
        {
            Gamer = gamer;
            Columns = new PropertyDictionary();
        }

        public Gamer Gamer { get; private set; }

        public PropertyDictionary Columns { get; private set; }

        /// <summary>
        /// The entry's score. As on the service's best-score boards, a write counts one game played,
        /// stamps the date, and keeps the better of the old and new scores as the rating and the
        /// "BestScore" column.
        /// </summary>
        public long Rating
        {
            get { return _Rating; }
            set
            {
                GamesPlayed++;
                if(GamesPlayed == 1 || value > _Rating)
                {
                    _Rating = value;
                }
                Columns.SetValue("BestScore", (int)_Rating);
                Columns.SetValue("GamesPlayed", GamesPlayed);
                Columns.SetValue("LastPlayedDateTime", DateTime.Now);
            }
        }

        internal int GamesPlayed { get; private set; }
    }

    /// <summary>
    /// Writes a signed-in gamer's entries.
    /// </summary>
    public class LeaderboardWriter
    {
        /// <summary>
        /// Every board's entries, by board.
        /// </summary>
        internal static Dictionary<LeaderboardIdentity, List<LeaderboardEntry>> Boards = new Dictionary<LeaderboardIdentity, List<LeaderboardEntry>>();

        private Gamer _Gamer;

        internal LeaderboardWriter(Gamer gamer)
        {
            _Gamer = gamer;
        }

        /// <summary>
        /// The gamer's entry on the board, added to the board the first time it is asked for.
        /// </summary>
        public LeaderboardEntry GetLeaderboard(LeaderboardIdentity identity)
        {
            List<LeaderboardEntry> board = GetBoard(identity);
            foreach(LeaderboardEntry entry in board)
            {
                if(entry.Gamer == _Gamer)
                {
                    return entry;
                }
            }
            LeaderboardEntry newEntry = new LeaderboardEntry(_Gamer);
            board.Add(newEntry);
            return newEntry;
        }

        internal static List<LeaderboardEntry> GetBoard(LeaderboardIdentity identity)
        {
            List<LeaderboardEntry> board;
            if(!Boards.TryGetValue(identity, out board))
            {
                board = new List<LeaderboardEntry>();
                Boards[identity] = board;
            }
            return board;
        }
    }

    /// <summary>
    /// Reads one board a page at a time, best rating first. Entries that were never rated are left
    /// out.
    /// </summary>
    public class LeaderboardReader
    {
        private List<LeaderboardEntry> _Ranked;
        private int _PageSize;
        private int _PageStart;

        private LeaderboardReader(LeaderboardIdentity identity, Gamer pivotGamer, int pageSize)
        {
            _Ranked = new List<LeaderboardEntry>();
            foreach(LeaderboardEntry entry in LeaderboardWriter.GetBoard(identity))
            {
                if(entry.GamesPlayed > 0)
                {
                    _Ranked.Add(entry);
                }
            }
            _Ranked.Sort((a, b) => b.Rating.CompareTo(a.Rating));
            _PageSize = pageSize;

            // The first page is the one that holds the pivot gamer.
            int pivot = _Ranked.FindIndex(e => e.Gamer == pivotGamer);
            _PageStart = pivot < 0 ? 0 : pivot / pageSize * pageSize;
            SetEntries();
        }

        public ReadOnlyCollection<LeaderboardEntry> Entries { get; private set; }

        public bool CanPageUp
        {
            get { return _PageStart > 0; }
        }

        public bool CanPageDown
        {
            get { return _PageStart + _PageSize < _Ranked.Count; }
        }

        public static IAsyncResult BeginRead(LeaderboardIdentity identity, Gamer pivotGamer, int pageSize, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new LeaderboardReader(identity, pivotGamer, pageSize), callback, state);
        }

        public static LeaderboardReader EndRead(IAsyncResult result)
        {
            return (LeaderboardReader)((CompletedAsyncResult)result).Value;
        }

        public IAsyncResult BeginPageUp(AsyncCallback callback, object state)
        {
            if(CanPageUp)
            {
                _PageStart -= _PageSize;
                SetEntries();
            }
            return CompletedAsyncResult.Complete(null, callback, state);
        }

        public void EndPageUp(IAsyncResult result)
        {
        }

        public IAsyncResult BeginPageDown(AsyncCallback callback, object state)
        {
            if(CanPageDown)
            {
                _PageStart += _PageSize;
                SetEntries();
            }
            return CompletedAsyncResult.Complete(null, callback, state);
        }

        public void EndPageDown(IAsyncResult result)
        {
        }

        private void SetEntries()
        {
            int count = Math.Max(0, Math.Min(_PageSize, _Ranked.Count - _PageStart));
            Entries = new ReadOnlyCollection<LeaderboardEntry>(_Ranked.GetRange(_PageStart, count));
        }
    }
}
