/*
 * Keeps the game's persistent state in one shared object: per-mode scores and stored scores,
 * levels, lives, fish tank contents, achievements and settings. That object is serialized with
 * DataContractSerializer to Global.SaveDataStorageFile in isolated storage. Instance creates a
 * default object on first use, LoadFromFile replaces it with the file's contents, and SaveToFile
 * rewrites the whole file. Most accessors pick their slot from CurrentGameType, so callers set
 * that field before scoring, counting lives or asking for the level. StoreContinueGameVars and
 * SetContinueVars snapshot and restore a mode's score and lives. AwardAchievement either sends an
 * award at once or queues it for AwardStoredAchievements.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using VallaTo.Common;

namespace JalvoTra.Core
{
    /// <summary>
    /// Data structure that stores the games save data.
    /// </summary>
    [DataContract]
    public class SaveData
    {
        #region Properties and Getters/Setters
        
        /// <summary>
        /// Indexed by (int)GameType and sized GameType.Count; Initialise creates it when it is
        /// absent.
        /// </summary>
        [DataMember]
        public int[] Score;
        /// <summary>
        /// Snapshot of Score taken by StoreContinueGameVars and copied back by SetContinueVars,
        /// using the same per-mode indexing.
        /// </summary>
        [DataMember]
        public int[] StoredLevelScore;
        [DataMember]
        public int EnduranceLevel;
        [DataMember]
        public int FishHookLevel;
        [DataMember]
        public float CurrentGameTime;
        [DataMember]
        public GameType CurrentGameType;

        [DataMember]
        public float PollutionMeterUnit;
        [DataMember]
        public float PhoneStableUnit;
        [DataMember]
        public float PhoneMaxGap;
        
        /// <summary>
        /// UnlockNextFish takes the first unowned entry in this dictionary's enumeration order.
        /// </summary>
        [DataMember]
        public Dictionary<string,TankFishData> FishTankFish;
        /// <summary>
        /// Reference point for UpdateFishTankTimeElapsed; nothing in this class advances it.
        /// </summary>
        [DataMember]
        public DateTime FishTankLastUpdated;
        [DataMember]
        public float TimeUntilNextFishUnlocked;
        [DataMember]
        public float TimeBetweenFishUnlock;
        [DataMember]
        public float FishTankPollutionLevel;
        
        [DataMember]
        public int EnduranceLivesLeft;
        [DataMember]
        public int FishHookLivesLeft;
        [DataMember]
        public int StoredEnduranceLives;
        [DataMember]
        public int StoredFishHookLives;
        [DataMember]
        public int FishHookConsecutivePerfectCount;

        /// <summary>
        /// Achievements that could not be sent yet (no signed-in player one, or trial mode). The 14
        /// is only the list's initial capacity.
        /// </summary>
        [DataMember]
        public List<AchievementNames> StoredAchievements = new List<AchievementNames>(14);
        /// <summary>
        /// Achievements already sent; AwardAchievement returns early for anything in this list, so
        /// each one is sent at most once.
        /// </summary>
        [DataMember]
        public List<AchievementNames> AchievementsAwarded = new List<AchievementNames>(14);
        [DataMember]
        public int FishHunt2_TotalFishHit;
        [DataMember]
        public int FishHunt2_TotalFishMissed;
        [DataMember]
        public int FishHunt2_BonusFishHit;
        [DataMember]
        public int FishHunt2_TotalMisses;

        [DataMember]
        public int MenuWheelIndex;
        [DataMember]
        public bool MuteEffects;
        [DataMember]
        public bool MuteMusic;
        [DataMember]
        public bool DontShowHints;
        [DataMember]
        public bool IsBought;
        #endregion

        #region Private Members
        /// <summary>
        /// Volatile so the double-checked test in Instance sees a fully built object from another
        /// thread.
        /// </summary>
        private static volatile SaveData instance;
        private static object syncRoot = new Object();
        [IgnoreDataMember]
        private StringBuilder _ScoreString;
        /// <summary>
        /// Refreshed by AddTime; it is not written to the save file.
        /// </summary>
        [IgnoreDataMember]
        public string GameTimeString;
        [IgnoreDataMember]
        private StringBuilder _GameTimeString;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor. Instantiates arrays.
        /// </summary>
        public SaveData()
        {
            // Levels start at 0 here; ResetGame is what sets a level mode to 1.
            Initialise();
            PhoneStableUnit = Global.DefaultPhoneStableUnit;
            PhoneMaxGap = Global.DefaultPhoneMaxGap;
            EnduranceLivesLeft = Global.MaxLives;
            FishHookLivesLeft = Global.MaxLives;
        }

        /// <summary>
        /// DataContractSerializer does not run constructors or field initializers, so this hook
        /// recreates the arrays and builder that Initialise guarantees.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext c)
        {
            Initialise();
        }

        /// <summary>
        /// Creates only the members that are missing, so loaded values are kept.
        /// </summary>
        private void Initialise()
        {
            if(Score == null)
            {
                Score = new int[(int)GameType.Count];
            }
            if(StoredLevelScore == null)
            {
                StoredLevelScore = new int[(int)GameType.Count];
            }
            if(_GameTimeString == null)
            {
                // Capacity and maximum of 11 characters. AddTime writes "m:ss" with minutes 0–59,
                // which is at most 5 characters.
                _GameTimeString = new StringBuilder(11, 11);
            }
        }
        #endregion

        #region Achievements
        private static void ProcessAchievementAwarded(IAsyncResult result)
        {
        }

        /// <summary>
        /// Walks backwards and removes each entry before awarding it. If AwardAchievement queues
        /// the achievement again, it is appended at the end, past the current index, so it is not
        /// revisited in this pass.
        /// </summary>
        public void AwardStoredAchievements()
        {
            for(int i = StoredAchievements.Count - 1; i >= 0; i--)
            {
                AchievementNames achName = StoredAchievements[i];
                StoredAchievements.RemoveAt(i);
                AwardAchievement(achName);
            }
        }

        /// <summary>
        /// Awards through player one when signed in and not in trial mode (the rule UpdateLeaderboard
        /// uses; EnduranceGameScene notes that a trial award is saved). Otherwise the award is queued
        /// for AwardStoredAchievements. An achievement is awarded or queued only once.
        /// </summary>
        public void AwardAchievement(AchievementNames achievement)
        {
            if(AchievementsAwarded.Contains(achievement))
            {
                return;
            }
            SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
            if(gamer != null && !Global.IsTrialMode)
            {
                // The achievement is recorded as awarded as soon as the request starts, without
                // waiting for the callback.
                gamer.BeginAwardAchievement(achievement.ToString(), new AsyncCallback(ProcessAchievementAwarded), null);
                AchievementsAwarded.Add(achievement);
            }
            else if(!StoredAchievements.Contains(achievement))
            {
                StoredAchievements.Add(achievement);
            }
        }
        #endregion

        #region Fish Tank
        /// <summary>
        /// Marks and returns the key of the first unowned fish, or String.Empty when every fish is
        /// owned. The singleton is saved in both cases.
        /// </summary>
        public string UnlockNextFish()
        {
            string result = String.Empty;
            foreach(var fishDictionaryItem in FishTankFish)
            {
                if(!fishDictionaryItem.Value.Owned)
                {
                    fishDictionaryItem.Value.Owned = true;
                    result = fishDictionaryItem.Key;
                    break;
                }
            }
            instance.SaveToFile();
            return result;
        }

        public void UpdateFishTankTimeElapsed()
        {
            // Measured against local time; each fish gets the same span to apply.
            TimeSpan span = DateTime.Now - FishTankLastUpdated;
            foreach(KeyValuePair<string, TankFishData> item in FishTankFish)
            {
                item.Value.ResetForElapsedTime(span);
            }
        }
        #endregion

        #region Scenery
        public int GetLevel()
        {
            return GetLevel(CurrentGameType);
        }

        /// <summary>
        /// Only Endurance and FishHook keep a level; every other mode reports level 1.
        /// </summary>
        public int GetLevel(GameType gameType)
        {
            switch(gameType)
            {
                case GameType.Endurance:
                    return EnduranceLevel;
                case GameType.FishHook:
                    return FishHookLevel;
            }

            return 1;
        }

        public int GetLivesLeft()
        {
            return GetLivesLeft(CurrentGameType);
        }

        /// <summary>
        /// Modes without lives report Global.MaxLives.
        /// </summary>
        public int GetLivesLeft(GameType gameType)
        {
            switch(gameType)
            {
                case GameType.Endurance:
                    return EnduranceLivesLeft;
                case GameType.FishHook:
                    return FishHookLivesLeft;
            }
            return Global.MaxLives;
        }

        /// <summary>
        /// No lower bound is applied, and other modes are left unchanged.
        /// </summary>
        public void DecreaseLivesLeft()
        {
            switch(CurrentGameType)
            {
                case GameType.Endurance:
                    EnduranceLivesLeft--;
                    break;
                case GameType.FishHook:
                    FishHookLivesLeft--;
                    break;
            }
        }

        /// <summary>
        /// Determines whether its day or night.
        /// </summary>
        /// <returns></returns>
        public bool IsNight()
        {
            TimeSpan sunriseBeginTime = TimeSpan.FromHours(6);
            TimeSpan sunsetEndtime = TimeSpan.FromHours(18);
            // For TimeAttack, FishHunt and FishTank this level is not used.
            int level = GetLevel();

            switch(CurrentGameType)
            {
                case GameType.Endurance:
                    // Level modes alternate, starting at night: level 1 is night, 2 is day, 3 is
                    // night.
                    return (level - 1) % 2 == 0;
                case GameType.TimeAttack:
                    // Time Attack and Hunt modes are based on actual real time
                    if(DateTime.Now.TimeOfDay >= sunriseBeginTime && DateTime.Now.TimeOfDay < sunsetEndtime)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case GameType.FishHunt:
                    if(DateTime.Now.TimeOfDay >= sunriseBeginTime && DateTime.Now.TimeOfDay < sunsetEndtime)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                case GameType.FishHook:
                    return (level - 1) % 2 == 0;
                case GameType.FishTank:
                    if(DateTime.Now.TimeOfDay >= sunriseBeginTime && DateTime.Now.TimeOfDay < sunsetEndtime)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                default:
                    // Any mode not listed counts as night.
                    return true;
            }
        }

        public string CurrentSceneryName()
        {
            // The level is taken modulo the number of names. For example, level 5 with 4 names
            // gives index 1. Modes without levels always use index 1 when there are two or more
            // names.
            int sceneryIndex = (GetLevel()) % GameData.Instance.SceneryNames.Length;
            return GameData.Instance.SceneryNames[sceneryIndex];
        }
        #endregion

        #region Score
        public void AddScore(int score)
        {
            AddScore(score, false);
        }

        /// <summary>
        /// With set true the mode's score is replaced, otherwise the value is added. Both write the
        /// CurrentGameType slot.
        /// </summary>
        public void AddScore(int score, bool set)
        {
            if(set)
            {
                this.Score[(int)CurrentGameType] = score;
            }
            else
            {
                this.Score[(int)CurrentGameType] += score;
            }
        }

        public void UpdateLeaderboard()
        {
            // The entry is written only when Global.UpdateRequired is false, player one is signed
            // in and the game is not in trial mode.
            if(!Global.UpdateRequired)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
                if(gamer != null && !Global.IsTrialMode)
                {
                    int leaderboardId = 0;
                    // Endurance, and any mode not listed, uses leaderboard 0.
                    switch(CurrentGameType)
                    {
                        case GameType.FishHook:
                            leaderboardId = 1;
                            break;
                        case GameType.FishHunt:
                            leaderboardId = 2;
                            break;
                        case GameType.TimeAttack:
                            leaderboardId = 3;
                            break;
                    }
                    LeaderboardIdentity id = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, leaderboardId);
                    LeaderboardEntry entry = gamer.LeaderboardWriter.GetLeaderboard(id);
                    // The rating is the whole current score for the mode, stamped with local time.
                    entry.Rating = this.Score[(int)CurrentGameType];
                    entry.Columns.SetValue("TimeStamp", DateTime.Now);
                }
            }
        }

        public string GetScoreString()
        {
            int score = GetScore();
            if(_ScoreString == null)
            {
                _ScoreString = new StringBuilder(7,7);
            }
            _ScoreString.Length = 0;
            // Zero-padded to seven digits, so 4520 becomes "0004520". The builder is reused to
            // avoid a new allocation on each call.
            _ScoreString.AppendFormat("{0:0000000}", score);
            return _ScoreString.ToString();
        }

        public int GetScore()
        {
            return Score[(int)CurrentGameType];
        }

        public void StoreContinueGameVars()
        {
            // Stores the score, and the lives for a lives-based mode, then saves the file so a
            // continue survives a restart. The level is not part of the snapshot.
            StoredLevelScore[(int)CurrentGameType] = Score[(int)CurrentGameType];
            if(CurrentGameType == GameType.Endurance)
            {
                StoredEnduranceLives = EnduranceLivesLeft;
            }
            else if(CurrentGameType == GameType.FishHook)
            {
                StoredFishHookLives = FishHookLivesLeft;
            }

            SaveToFile();
        }

        public void SetContinueVars(GameType gameType)
        {
            // Restores the snapshot for the given mode, not for CurrentGameType.
            Score[(int)gameType] = StoredLevelScore[(int)gameType];
            switch(gameType)
            {
                case GameType.Endurance:
                    EnduranceLivesLeft = StoredEnduranceLives;
                    break;
                case GameType.FishHook:
                    FishHookLivesLeft = StoredFishHookLives;
                    break;
            }
        }
        #endregion

        #region Level Time Management
        public void IncrementLevel()
        {
            // Only the two level-based modes advance; any other mode is ignored.
            switch(CurrentGameType)
            {
                case GameType.Endurance:
                    EnduranceLevel++;
                    break;
                case GameType.FishHook:
                    FishHookLevel++;
                    break;
            }
        }

        public void AddTime(float time)
        {
            CurrentGameTime += time;
            // Formats minutes and seconds of the running total. For example, 75.4 seconds shows as
            // "1:15".
            TimeSpan span = TimeSpan.FromSeconds(CurrentGameTime);
            _GameTimeString.Length = 0;
            _GameTimeString.AppendFormat("{0:D1}:{1:D2}", span.Minutes, span.Seconds);
            GameTimeString = _GameTimeString.ToString();
        }
        #endregion

        #region Managment
        public void ResetGame(GameType gameType)
        {
            // Every mode gets a zero score. Level modes also return to level 1 with full lives,
            // and FishHook clears its perfect-run count.
            Score[(int)gameType] = 0;
            switch(gameType)
            {
                case GameType.Endurance:
                    EnduranceLevel = 1;
                    EnduranceLivesLeft = Global.MaxLives;
                    break;
                case GameType.TimeAttack:
                    Score[(int)gameType] = 0;
                    break;
                case GameType.FishHunt:
                    Score[(int)gameType] = 0;
                    break;
                case GameType.FishHook:
                    FishHookLevel = 1;
                    FishHookLivesLeft = Global.MaxLives;
                    FishHookConsecutivePerfectCount = 0;
                    break;
            }
        }

        public static bool SavedGameExists()
        {
            bool result = false;
            using(IsolatedStorageFile gameStorage = IsolatedStorageFile.GetUserStoreForDomain())
            {
                // OpenOrCreate means the check itself leaves an empty file behind when none
                // existed. Only a non-empty file counts as a save.
                using(IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(Global.SaveDataStorageFile, FileMode.OpenOrCreate, gameStorage))
                {
                    if(isfs.Length > 0)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        public static void LoadFromFile()
        {
            SaveData loadedData = null;
            using(IsolatedStorageFile gameStorage = IsolatedStorageFile.GetUserStoreForDomain())
            {
                using(IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(Global.SaveDataStorageFile, FileMode.OpenOrCreate, gameStorage))
                {
                    // An empty file, or a read that does not yield a SaveData, leads to a fresh
                    // default object below.
                    if(isfs.Length > 0)
                    {
                        DataContractSerializer ser = new DataContractSerializer(typeof(SaveData));
                        loadedData = ser.ReadObject(isfs) as SaveData;
                    }
                }
            }
            if(loadedData == null)
            {
                loadedData = new SaveData();
            }
            // Replaces whatever object Instance handed out before, so references held elsewhere go
            // stale.
            instance = loadedData;
        }

        public void SaveToFile()
        {
            // Create save game data
            using(IsolatedStorageFile gameStorage = IsolatedStorageFile.GetUserStoreForDomain())
            {
                // FileMode.Create truncates any existing file, so each save fully replaces the
                // previous one.
                using(IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(Global.SaveDataStorageFile,
                                                            FileMode.Create, gameStorage))
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(SaveData));
                    ser.WriteObject(isfs, this);
                }
            }
        }
        #endregion

        #region Singleton Instance Property
        /// <summary>
        /// Singleton property to returned Singleton SaveData object instance which is used by the game.
        /// </summary>
        public static SaveData Instance
        {
            // Double-checked locking: the outer test avoids the lock once the object exists, and
            // the inner test stops two threads from both creating one.
            get
            {
                // Standard singleton thread safe instantiation model
                if(instance == null)
                {
                    lock(syncRoot)
                    {
                        if(instance == null)
                            instance = new SaveData();
                    }
                }
                return instance;
            }
        }
        #endregion
    }
}
