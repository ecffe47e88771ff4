/*
 * Opens the Fish Tank, Achievements and Leaderboards scenes on fresh SceneManagers of the shared
 * game and drives them with synthetic mouse input, timed updates and save data set beforehand.
 * Helpers open a scene and step updates until it is Active, send a press and release straight to a
 * scene's HandleInput, and walk the private layer list by reflection to collect enabled objects
 * and their texts. Each test sets the SaveData singleton before opening. Afterwards it exits the
 * scene or removes every scene, so that its event handlers do not act in later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using JalvoTra.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VallaTo.Audio;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Xunit;

namespace JalvoTra.Tests
{
    /// <summary>
    /// The Fish Tank, Achievements and Leaderboards scenes, opened as MenuScene opens them.
    /// </summary>
    [Collection(TestGame.Collection)]
    public class TankTests
    {
        readonly TestGame _Game;

        public TankTests(TestGame game)
        {
            _Game = game;
        }

        /// <summary>
        /// The scene is created with the new manager and added to it. Up to ten 0.1 s updates then
        /// run until its entry leaves it Active. After ten the helper returns anyway, so a caller
        /// may still see a scene that is entering.
        /// </summary>
        static SceneManager Open<T>(TestGame game, Func<SceneManager, T> create, out T scene) where T : Scene
        {
            SceneManager manager = game.NewSceneManager();
            manager.AddScene(scene = create(manager));
            for (int i = 0; i < 10 && scene.State != SceneState.Active; i++) manager.Update(0.1f);
            return manager;
        }

        /// <summary>
        /// Removes every scene, which unhooks its events.
        /// </summary>
        static void Close(SceneManager manager)
        {
            // ToList copies the stack first, because RemoveScene changes manager.Scenes while it
            // is being walked.
            foreach (Scene scene in manager.Scenes.ToList()) manager.RemoveScene(scene);
        }

        /// <summary>
        /// A tank visit; a null fish list makes it the first.
        /// </summary>
        static SceneManager OpenTank(TestGame game, out FishTankGameScene scene)
        {
            // Pollution and the unlock gauge both start at 0, so each visit begins with a clean
            // tank and a gauge counting up from zero.
            SaveData.Instance.FishTankPollutionLevel = 0;
            SaveData.Instance.TimeUntilNextFishUnlocked = 0;
            return Open(game, m => new FishTankGameScene(m), out scene);
        }

        static TankFishData FirstFish
        {
            // Looked up afresh on each read, so it follows a FishTankFish dictionary that the
            // scene has rebuilt.
            get { return SaveData.Instance.FishTankFish[GameData.Instance.StandardFishIDS[0]]; }
        }

        /// <summary>
        /// A left click at x, y, handed to the scene.
        /// </summary>
        static void Click(Scene scene, InputState input, int x, int y)
        {
            foreach (ButtonState button in new[] { ButtonState.Pressed, ButtonState.Released })
            {
                // Pressed then Released, each sent with a 0.05 s step straight to the scene,
                // without updating the manager.
                input.Update(0.05f, new MouseState(x, y, 0, button, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), new KeyboardState());
                scene.HandleInput(input);
            }
        }

        /// <summary>
        /// Every enabled object in the scene's layers, linked ones included.
        /// </summary>
        static List<PELRIVIKObject> Objects(Scene scene)
        {
            List<SceneLayer> layers = (List<SceneLayer>)typeof(Scene).GetField("_SceneLayers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene);
            List<PELRIVIKObject> objects = new List<PELRIVIKObject>();
            Action<PELRIVIKObject> add = null;
            // The lambda calls itself to recurse into linked objects, so it is declared as null
            // first. A disabled object hides its whole linked subtree.
            add = o => { if (o.Enabled) { objects.Add(o); o.LinkedObjects.ForEach(add); } };
            layers.ForEach(l => l.Objects.ForEach(add));
            return objects;
        }

        static List<string> Texts(Scene scene)
        {
            return Objects(scene).Where(o => o.SpriteText != null).Select(o => o.SpriteText.Text).ToList();
        }

        [Fact]
        public void FirstVisitBuildsTheTankAndAClickedFoodIsEaten()
        {
            _Game.Run(() =>
            {
                SaveData.Instance.FishTankFish = null;
                SceneManager manager = OpenTank(_Game, out FishTankGameScene scene);
                // Opening with FishTankFish null builds the list, with the first fish owned and
                // the second not.
                Assert.Equal(new[] { true, false }, SaveData.Instance.FishTankFish.Values.Take(2).Select(f => f.Owned));

                // Food is dropped every second at the swimming fish's x until it has eaten.
                InputState input = new InputState();
                // Every 20 steps of 0.05 s, which is once a second, a click lands at the fish's x
                // clamped to 20 through 1000, at y 300. The loop stops once EatTimer turns
                // positive, or after 20 s.
                PELRIVIKObject fish = Objects(scene).First(o => o.ID == GameData.Instance.StandardFishIDS[0]);
                for (int i = 0; i < 400 && FirstFish.EatTimer <= 0; i++)
                {
                    if (i % 20 == 0) Click(scene, input, (int)MathHelper.Clamp(fish.Transform2D.Position.X, 20, 1000), 300);
                    manager.Update(0.05f);
                }
                Assert.True(FirstFish.EatTimer > 0);
                scene.ExitScene();
            });
        }

        [Fact]
        public void AFullGaugeUnlocksTheNextFish()
        {
            _Game.Run(() =>
            {
                SaveData.Instance.FishTankFish = null;
                SaveData.Instance.TimeBetweenFishUnlock = 70;
                SceneManager manager = OpenTank(_Game, out FishTankGameScene scene);
                // Set after opening to 0.05 s short of the 70 s gap, so the next 0.1 s update
                // crosses it.
                SaveData.Instance.TimeUntilNextFishUnlocked = 69.95f;
                manager.Update(0.1f);

                Assert.Contains("New Fish Unlocked!", Texts(scene));
                // Each unlock widens the gap by a quarter: 70 x 1.25 = 87.5.
                Assert.Equal(70 * 1.25f, SaveData.Instance.TimeBetweenFishUnlock);
                // Reloading from file shows the unlock was saved, not only held in memory.
                SaveData.LoadFromFile();
                Assert.True(SaveData.Instance.FishTankFish[GameData.Instance.StandardFishIDS[1]].Owned);
                scene.ExitScene();
            });
        }

        [Fact]
        public void TheGaugePausesForPollutionAndSnailsAndTimeAwayIsApplied()
        {
            _Game.Run(() =>
            {
                SaveData.Instance.FishTankFish = null;
                SceneManager manager = OpenTank(_Game, out FishTankGameScene scene);
                InputState input = new InputState();

                // Above the critical level the gauge stands still; a drag cleans the tank.
                scene.SetPollutionLevel(0.9f);
                // 0.9 counts as above the critical level here, so a 0.1 s update must leave the
                // gauge where it was.
                float gauge = SaveData.Instance.TimeUntilNextFishUnlocked;
                manager.Update(0.1f);
                Assert.Equal(gauge, SaveData.Instance.TimeUntilNextFishUnlocked);
                // A held drag from x 100 to 480 along y 300, in 20 px steps of 0.05 s each, has to
                // bring pollution below the critical level.
                for (int x = 100; x < 500; x += 20)
                {
                    input.Update(0.05f, new MouseState(x, 300, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), new KeyboardState());
                    scene.HandleInput(input);
                    manager.Update(0.05f);
                }
                Assert.True(scene.Meter.UnitPollution < Global.PollutionCriticalLevel);

                // A snail comes out within 15 s and stops the gauge until a double click bursts it.
                for (int i = 0; i < 160 && !scene.Snails.SnailsActive; i++) manager.Update(0.1f);
                PELRIVIKObject snail = Objects(scene).First(o => o.ID.StartsWith("Snail"));
                for (int i = 0; i < 20 && snail.Transform2D.Position.Y > 700; i++) manager.Update(0.1f);
                gauge = SaveData.Instance.TimeUntilNextFishUnlocked;
                manager.Update(0.1f);
                Assert.Equal(gauge, SaveData.Instance.TimeUntilNextFishUnlocked);
                Point at = snail.Transform2D.Position.ToPoint();
                // A fresh InputState carries no earlier tap, so the two clicks below pair only
                // with each other as a double click.
                input = new InputState();
                Click(scene, input, at.X, at.Y);
                Click(scene, input, at.X, at.Y);
                for (int i = 0; i < 5; i++) manager.Update(0.1f);
                Assert.False(snail.Enabled);
                Assert.Contains(Objects(scene), o => o.ID.StartsWith("Gloop"));
                // Once the snail has burst, gloop appears and the gauge moves past the value it
                // held.
                Assert.True(SaveData.Instance.TimeUntilNextFishUnlocked > gauge);
                // A second double click on the empty spot bursts nothing.
                int gloops = Objects(scene).Count(o => o.ID.StartsWith("Gloop"));
                Click(scene, input, at.X, at.Y);
                Click(scene, input, at.X, at.Y);
                for (int i = 0; i < 5; i++) manager.Update(0.1f);
                // The count may drop as gloop goes away, but no new burst adds to it.
                Assert.True(Objects(scene).Count(o => o.ID.StartsWith("Gloop")) <= gloops);

                // Leaving saves the tank; coming back three hours later has drained the fish by
                // 3 h / (300 s x FishTankGamePlayMultiplier) = 0.25.
                scene.ExitScene();
                // After the exit saves the tank, the fish is set to 0.75 and the last-update time
                // moved back three hours. Reopening then applies the drain: 0.75 - 0.25 = 0.5,
                // within 0.01.
                FirstFish.UnitState = 0.75f;
                SaveData.Instance.FishTankLastUpdated -= TimeSpan.FromHours(3);
                manager = OpenTank(_Game, out scene);
                Assert.Equal(0.5f, FirstFish.UnitState, 0.01f);
                scene.ExitScene();
            });
        }

        [Fact]
        public void AFishBuiltWithoutIconsSwimsWithThemTurnedOn()
        {
            _Game.Run(() =>
            {
                SceneManager manager = OpenTank(_Game, out FishTankGameScene scene);
                string id = GameData.Instance.StandardFishIDS[0];
                FishDefinition definition = GameData.Instance.FishDefinitions[id];
                // A separate ContentManager loads the fish's resource group, so this fish is built
                // apart from the scene's own loading.
                ResourceManager fishes = new ContentManager(_Game.Game.Services, "Content").Load<ResourceManager>("Res_" + definition.ResourceGroup);
                // The scene's private fish control is passed in by reflection. Icons are switched
                // on only after Enable, and one Update must then run without throwing.
                Fish fish = new Fish(scene, (IFishControl)typeof(FishTankGameScene).GetField("_FishControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene),
                    id, definition, PhysicsIDS.Fish, 0f, fishes, true);
                fish.Enable();
                fish.UseStateIcons = true;
                fish.Update(0.1f);
                scene.ExitScene();
            });
        }

        [Fact]
        public void AnAchievementEarnedInPlayIsListedAsEarned()
        {
            _Game.Run(() =>
            {
                // Awards are cleared and only Loner is given, so exactly one row should show its
                // own picture.
                SaveData.Instance.AchievementsAwarded.Clear();
                SaveData.Instance.AwardAchievement(AchievementNames.Loner);
                SceneManager manager = Open(_Game, m => new AchievementScene(m), out AchievementScene scene);

                // Every achievement has a row: an icon, a title and a description. Locked rows
                // share the padlock; an earned one shows its own picture.
                List<PELRIVIKObject> rows = Objects(scene).Where(o => o.ID.StartsWith("AchievementContainer")).ToList();
                // One row for each value of AchievementNames.
                Assert.Equal(Enum.GetValues<AchievementNames>().Length, rows.Count);
                Func<PELRIVIKObject, Texture2D> icon = row => row.LinkedObjects.First(o => o.ID == "achieve").Sprite2D.TextureResource.Texture;
                // The padlock is taken to be the texture shared by the most rows, since all rows
                // but one are locked.
                Texture2D padlock = rows.GroupBy(icon).OrderByDescending(g => g.Count()).First().Key;
                Assert.NotEqual(padlock, icon(rows.Single(row => row.LinkedObjects.Any(o => o.SpriteText?.Text == "Loner: 0G"))));
                // For example, with only Loner earned the header reads the Achievements string,
                // then 1, a slash and the row total.
                Assert.Contains(Strings.Menu_Achievements + " " + rows.Count(row => icon(row) != padlock) + "/" + rows.Count, Texts(scene));

                // A request that fails (here one the service cannot end) shows the could-not-connect box.
                typeof(AchievementScene).GetMethod("GetAchievementsCallback", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(scene, new object[] { new Task(_ => { }, Gamer.SignedInGamers[PlayerIndex.One]) });
                Assert.IsType<MessageBoxScene>(manager.Scenes.Last());
                Close(manager);
            });
        }

        [Fact]
        public void AGamesFinalScoreIsOnItsLeaderboard()
        {
            _Game.Run(() =>
            {
                // A Time Attack game ends when its pollution meter fills.
                SaveData.Instance.ResetGame(GameType.TimeAttack);
                // The Time Attack mode's save state is reset before the game opens. The score is
                // then added and PollutionMeterFull ends the game.
                SceneManager played = Open(_Game, m => new TimeAttackGameScene(m), out TimeAttackGameScene game);
                SaveData.Instance.AddScore(9876543, true);
                game.PollutionMeterFull();
                Close(played);

                // The leaderboard opens on a fresh manager after the game's manager has been
                // emptied.
                SceneManager manager = Open(_Game, m => new LeaderboardScene(m), out LeaderboardScene scene);
                List<PELRIVIKObject> texts = Objects(scene).Where(o => o.SpriteText != null).ToList();
                Assert.Contains(Strings.Menu_TimeAttack, texts.Select(o => o.SpriteText.Text));
                PELRIVIKObject score = texts.Single(o => o.SpriteText.Text == "9876543");
                // The local gamer's row is yellow.
                Assert.Equal(new Vector4(1f, 1f, 0.2f, 1), score.SpriteText.ComponentColor);
                Close(manager);
            });
        }

        [Fact]
        public void ANewLeaderboardPageShowsItsOwnRows()
        {
            _Game.Run(() =>
            {
                // The player best on the Fish Hook board and seven others below: the player and five
                // of them on the first page, the lowest two on the second.
                LeaderboardIdentity board = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, 1);
                // The signed-in player gets 1000000. Seven more gamers, made through the
                // non-public SignedInGamer constructor with a name, get 999 down to 993, so Rival1
                // ranks second and Rival7 last.
                Gamer.SignedInGamers[PlayerIndex.One].LeaderboardWriter.GetLeaderboard(board).Rating = 1000000;
                ConstructorInfo gamer = typeof(SignedInGamer).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];
                for (int i = 1; i <= 7; i++)
                    ((SignedInGamer)gamer.Invoke(new object[] { "Rival" + i })).LeaderboardWriter.GetLeaderboard(board).Rating = 1000 - i;
                // CurrentGameType is set to Fish Hook, the mode whose board is created above,
                // before the scene opens.
                SaveData.Instance.CurrentGameType = GameType.FishHook;
                SceneManager manager = Open(_Game, m => new LeaderboardScene(m), out LeaderboardScene scene);
                Assert.Contains("Rival1", Texts(scene));
                PELRIVIKObject next = Objects(scene).Single(o => o.ID == "PageNext");
                // A click at the PageNext object's position, followed by five 0.1 s updates for
                // the new page to fill.
                Click(scene, new InputState(), (int)next.Transform2D.Position.X, (int)next.Transform2D.Position.Y);
                for (int i = 0; i < 5; i++) manager.Update(0.1f);

                Assert.Contains("Page 2", Texts(scene));
                Assert.Contains("Rival7", Texts(scene));
                Assert.DoesNotContain("Rival1", Texts(scene));
                Close(manager);
            });
        }

        [Fact]
        public void AShoutIntoTheMicrophoneWakesSleepingFish()
        {
            _Game.Run(() =>
            {
                SceneManager manager = OpenTank(_Game, out FishTankGameScene scene);
                // The first fish is set to 0, the sleeping state it must leave.
                FirstFish.UnitState = 0;

                // A loud tone (half of full scale) played into the sound server; the microphone
                // records the null sink's monitor.
                byte[] tone = new byte[44100 * 2 * 2];
                // 44100 x 2 x 2 bytes hold two seconds of 16-bit mono samples at 44100 Hz. Each
                // sample is 16000 times a sine, about half of the 32767 maximum.
                for (int i = 0; i < tone.Length / 2; i++) BitConverter.GetBytes((short)(16000 * Math.Sin(i * 0.0628))).CopyTo(tone, i * 2);
                using (SoundEffect shout = new SoundEffect(tone, 44100, AudioChannels.Mono))
                {
                    shout.Play();
                    // Up to 40 rounds of 50 ms of real time, so the two-second clip plays across
                    // the wait. The loop stops as soon as the fish's state rises.
                    for (int i = 0; i < 40 && FirstFish.UnitState == 0; i++)
                    {
                        Thread.Sleep(50);
                        // What Game.Tick does before each update: raises the microphone's BufferReady.
                        FrameworkDispatcher.Update();
                        manager.Update(0.05f);
                    }
                }
                Assert.True(FirstFish.UnitState > 0);
                scene.ExitScene();
            });
        }
    }
}
