/*
 * Loads the built content through ContentManagers created on the shared TestGame's services, each
 * body running inside _Game.Run. The first fact parses the ResourceMetaData .dat files straight
 * from the source tree and compares them field by field with the built ResourceManagers. The
 * second loads every resource group, font, song and ambience by name. It also checks that the
 * names in dialog and scenery data exist in Strings or in the loaded regions. The third compares
 * loaded GameData with the defaults that GameData builds itself, by their XML text. Each fact
 * unloads the managers it created before it ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using JalvoTra.Core;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using VallaTo.Common;
using VallaTo.ResourceComponent;
using Xunit;

namespace JalvoTra.Tests
{
    /// <summary>
    /// The built content (JalvoTra/Content and JalvoTraDataContent, copied beside the tests) loads
    /// through real ContentManagers.
    /// </summary>
    [Collection(TestGame.Collection)]
    public class ContentTests
    {
        /// <summary>
        /// xUnit supplies the collection's single TestGame, which is shared with the other classes
        /// in TestGame.Collection.
        /// </summary>
        readonly TestGame _Game;

        public ContentTests(TestGame game)
        {
            _Game = game;
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time with this file's path. For
        /// tests/JalvoTra.Tests/ContentTests.cs, the folder is tests/JalvoTra.Tests; going up twice
        /// gives the root, then JalvoTra/Content/ResourceMetaData. So the source tree must be
        /// present where the tests run.
        /// </summary>
        static string SourceFolder([CallerFilePath] string path = "")
        {
            return Path.Combine(Path.GetDirectoryName(path), "..", "..", "JalvoTra", "Content", "ResourceMetaData");
        }

        /// <summary>
        /// Eleven scenery names. They build the Scenery group names and must equal the keys of
        /// SceneryObjectData.
        /// </summary>
        static readonly string[] SceneryNames = { "Coral1", "Coral2", "Shipwreck1", "Shipwreck2", "Ancient1", "Ancient2",
            "Undersea1", "Undersea2", "Industrial1", "Industrial2", "FishTank" };

        [Fact]
        public void BuiltResourceManagerHoldsEveryFieldOfItsSource()
        {
            _Game.Run(() =>
            {
                ContentManager content = new ContentManager(_Game.Game.Services, "Content");
                // Each pair is a source .dat name and a built asset name. The day source is
                // compared with the built night group, so the two must agree in every compared
                // field. Res_Loading is compared with itself.
                foreach (string[] pair in new[] { new[] { "Res_GameObjects", "Res_GameObjects_Night" }, new[] { "Res_Loading", "Res_Loading" } })
                {
                    ResourceManager source = new ResourceManager("Source", false);
                    source.LoadResources(Path.Combine(SourceFolder(), pair[0] + ".dat"));
                    ResourceManager built = content.Load<ResourceManager>(pair[1]);

                    // Assert.Equal on sequences compares element by element, so key order must
                    // match as well as content.
                    Assert.Equal(source.TextureResources.Keys, built.TextureResources.Keys);
                    foreach (TextureResource expected in source.TextureResources.Values)
                    {
                        TextureResource actual = built.TextureResources[expected.ResourceID];
                        Assert.Equal(SurfaceFormat.Color, actual.Texture.Format);
                        // The built texture must have the sizes the metadata declares. The next
                        // check reads the last pixel, at index width × height − 1, which is 16383
                        // for a 256×64 texture.
                        Assert.Equal(new[] { expected.TextureWidth, expected.TextureHeight }, new[] { actual.Texture.Width, actual.Texture.Height });
                        // The mask of the opaque placeholder is solid.
                        Assert.True(actual.PixelData[expected.TextureWidth * expected.TextureHeight - 1]);
                        Assert.Equal(expected.Regions.Keys, actual.Regions.Keys);
                        foreach (RegionDefinition region in expected.Regions.Values)
                        {
                            RegionDefinition read = actual.Regions[region.Name];
                            Assert.Equal(region.Region, read.Region);
                            Assert.Equal(region.Handle, read.Handle);
                            Assert.Equal(region.CustomParams, read.CustomParams);
                            Assert.Equal(region.Animations.Keys, read.Animations.Keys);
                            foreach (KeyValuePair<string, Animation2DDefinition> anim in region.Animations)
                            {
                                Animation2DDefinition a = anim.Value, b = read.Animations[anim.Key];
                                // All nine animation fields are boxed into one array each, so a
                                // failure reports the whole set at once.
                                Assert.Equal(new object[] { a.Offset, a.CellWidth, a.CellHeight, a.Columns, a.Frames, a.FPS, a.LoopBehaviour, a.RaiseStatusEvent, a.KeyFrame },
                                    new object[] { b.Offset, b.CellWidth, b.CellHeight, b.Columns, b.Frames, b.FPS, b.LoopBehaviour, b.RaiseStatusEvent, b.KeyFrame });
                            }
                        }
                    }

                    Assert.Equal(source.AudioResources.Keys, built.AudioResources.Keys);
                    foreach (AudioResource a in source.AudioResources.Values)
                    {
                        AudioResource b = built.AudioResources[a.ResourceID];
                        Assert.Equal(new object[] { a.IsSong, a.Loop, a.Instance, a.Volume, a.Pitch, a.MinPitchVariant, a.MaxPitchVariant, a.MinVolumeVariant, a.MaxVolumeVariant, a.MaxInstances },
                            new object[] { b.IsSong, b.Loop, b.Instance, b.Volume, b.Pitch, b.MinPitchVariant, b.MaxPitchVariant, b.MinVolumeVariant, b.MaxVolumeVariant, b.MaxInstances });
                        // Only the built side's Effect is checked.
                        Assert.NotNull(b.Effect);
                    }
                }
                content.Unload();
            });
        }

        [Fact]
        public void EveryAssetTheGameLoadsIsBuiltAndItsDataNamesExist()
        {
            _Game.Run(() =>
            {
                ContentManager content = new ContentManager(_Game.Game.Services, "Content");
                List<string> groups = new List<string> { "Res_Telvaria", "Res_SplashScreen", "Res_Loading", "Res_Menu", "Res_PauseMenu",
                    "Res_MessageBoxLarge", "Res_MessageBoxSmall", "Res_GameObjects", "Res_GameObjects_Night", "Res_FishTankGameObjects",
                    "Res_FishTankGameObjects_Night", "Res_DayFish", "Res_NightFish", "Res_DaySpecialFish", "Res_NightSpecialFish", "Res_GameAudio" };
                // Every scenery name adds a day and a night group, for example Scenery\Res_Coral1
                // and Scenery\Res_Coral1Night. That gives 22 groups on top of the 16 listed.
                groups.AddRange(SceneryNames.SelectMany(s => new[] { @"Scenery\Res_" + s, @"Scenery\Res_" + s + "Night" }));
                foreach (string group in groups)
                    Assert.NotNull(content.Load<ResourceManager>(group));
                // Every FontIDS member name must exist as a built font under Fonts.
                foreach (string font in System.Enum.GetNames(typeof(FontIDS)))
                    Assert.NotNull(content.Load<SpriteFont>(@"Fonts\" + font));
                foreach (string song in new[] { "Theme", "AmbientMusic1", "AmbientMusic2", "AmbientMusic3" })
                    Assert.NotNull(content.Load<Song>(@"Music\" + song));
                foreach (string ambience in new[] { "Coral", "Shipwreck", "Ancient", "Undersea", "Industrial" })
                    Assert.NotNull(content.Load<Song>(@"Ambient Effects\Ambience " + ambience));

                // Dialog pages name strings and icon regions that exist.
                ContentManager data = new ContentManager(_Game.Game.Services, "JalvoTraDataContent");
                // The Icons regions of Res_MessageBoxLarge are the names that SymbolString parts
                // are checked against.
                TextureResource icons = content.Load<ResourceManager>("Res_MessageBoxLarge").GetTextureResource("Icons");
                foreach (string name in new[] { "DialogData_Endurance", "DialogData_FishHook", "DialogData_FishHunt", "DialogData_TimeAttack",
                    "DialogData_FishTank", "StatData_TimeAttack", "StatData_FishHunt" })
                {
                    DialogData dialogs = data.Load<DialogData>(name);
                    Assert.NotEmpty(dialogs.Dialogs);
                    foreach (DialogPanelDefinition panel in dialogs.Dialogs.Values.SelectMany(d => d.Panels))
                    {
                        // TextID is split on '+'. Only parts containing an underscore are looked
                        // up as string keys, so "X_Y+Z" checks "X_Y" alone.
                        foreach (string key in panel.TextID.Split('+').Where(s => s.Contains("_")))
                            Assert.NotNull(Strings.ResourceManager.GetString(key));
                        // Empty parts are dropped, so an empty SymbolString checks nothing.
                        foreach (string symbol in panel.SymbolString.Split('+').Where(s => s.Length > 0))
                            Assert.Contains(symbol, icons.Regions.Keys);
                    }
                }

                // Every scenery name has a plant layout whose regions exist in every game-objects group.
                SceneryObjectData scenery = data.Load<SceneryObjectData>("SceneryObjectData");
                // Both sides are sorted, so this checks that the two name sets are equal
                // regardless of order.
                Assert.Equal(SceneryNames.OrderBy(s => s), scenery.LevelBGObjectPositions.Keys.OrderBy(s => s));
                foreach (string group in new[] { "Res_GameObjects", "Res_GameObjects_Night", "Res_FishTankGameObjects", "Res_FishTankGameObjects_Night" })
                {
                    TextureResource plants = content.Load<ResourceManager>(group).GetTextureResource("Plants");
                    // The plant lists of all levels are flattened, and every region they name must
                    // exist in the Plants resource of each of the four groups.
                    foreach (ObjectPositions plant in scenery.LevelBGObjectPositions.Values.SelectMany(l => l))
                        Assert.All(plant.ObjectRegions, r => Assert.Contains(r, plants.Regions.Keys));
                }
                data.Unload();
                content.Unload();
            });
        }

        [Fact]
        public void LoadedGameDataEqualsSetupInitialGameData()
        {
            _Game.Run(() =>
            {
                ContentManager data = new ContentManager(_Game.Game.Services, "JalvoTraDataContent");
                GameData expected = new GameData();
                // If the non-public method is renamed or removed, GetMethod returns null and
                // Invoke throws a NullReferenceException.
                typeof(GameData).GetMethod("SetupInitialGameData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(expected, null);

                // Comparing the XML text reports any differing field as a text difference.
                Assert.Equal(expected.ToXnaXml(), data.Load<GameData>("GameData").ToXnaXml());
                data.Unload();
            });
        }
    }
}
