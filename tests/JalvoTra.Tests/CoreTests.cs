/*
 * Checks three things in the core save and string code. An achievement awarded while no gamer is
 * signed in is queued once and later granted once. A Time Attack score pushed by UpdateLeaderboard
 * reads back from its board. A string property returns its text.
 */
using JalvoTra.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace JalvoTra.Tests
{
    public class CoreTests
    {
        [Fact]
        public void AchievementAwardedWithNoGamerIsQueuedAndLaterAwardedOnce()
        {
            SaveData save = new SaveData();
            // The signed-in gamer is kept so the finally block can restore it, and clearing slot
            // One makes both awards happen with no gamer.
            SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
            Gamer.SignedInGamers[PlayerIndex.One] = null;
            try
            {
                save.AwardAchievement(AchievementNames.CaptainHook);
                // Awarding the same name twice checks that the queue holds it once, since the
                // assert expects a single entry.
                save.AwardAchievement(AchievementNames.CaptainHook);
            }
            finally
            {
                // Restoring inside finally puts the gamer back for later steps even if an award
                // throws.
                Gamer.SignedInGamers[PlayerIndex.One] = gamer;
            }
            Assert.Equal(new[] { AchievementNames.CaptainHook }, save.StoredAchievements);

            save.AwardStoredAchievements();
            // The second flush runs on an already empty queue and must not grant the achievement
            // again.
            save.AwardStoredAchievements();

            Assert.Empty(save.StoredAchievements);
            Assert.Equal(new[] { AchievementNames.CaptainHook }, save.AchievementsAwarded);
            // The gamer's achievements are read back at once by ending the begin call straight
            // away.
            Assert.Single(gamer.EndGetAchievements(gamer.BeginGetAchievements(null, null)), a => a.Name == "CaptainHook" && a.IsEarned);
        }

        [Fact]
        public void ScoreWrittenByUpdateLeaderboardIsReadBack()
        {
            SaveData save = new SaveData();
            save.CurrentGameType = GameType.TimeAttack;
            save.AddScore(4321);
            save.UpdateLeaderboard();

            // Board 3 is Time Attack, as LeaderboardScene numbers its boards.
            LeaderboardReader reader = LeaderboardReader.EndRead(LeaderboardReader.BeginRead(
                LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, 3), Gamer.SignedInGamers[PlayerIndex.One], 6, null, null));
            Assert.Equal(4321, reader.Entries[0].Columns.GetValueInt32("BestScore"));
        }

        [Fact]
        public void StringsPropertyReturnsItsText()
        {
            Assert.Equal("Fish Harvest O'Lantern", Strings.Menu_FishHook);
        }
    }
}
