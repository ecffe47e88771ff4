using System.IO;
using Microsoft.Xna.Framework;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using Xunit;

namespace JalvoTra.Tests
{
    public class EngineTests
    {
        [Fact]
        public void SavedResourcesLoadBackWithTexturesRegionsAnimationsAndAudio()
        {
            ResourceManager.ContentRootFolder = Directory.CreateTempSubdirectory().FullName;
            ResourceManager saved = new ResourceManager("Test", false);
            saved.Rename("Test");
            TextureResource texture = new TextureResource { ResourceID = "Meter", TextureWidth = 64, TextureHeight = 32 };
            texture.AddRegion("Meter", new Rectangle(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
            texture.Regions["Meter"].AddCustomParam("PositionX", 700);
            texture.Regions["Meter"].AddAnimation("Explode", new Animation2DDefinition { CellWidth = 16, CellHeight = 16, Columns = 2, Frames = 2, FPS = 10, LoopBehaviour = LoopBehaviour.NotLooping, RaiseStatusEvent = true });
            saved.AddTextureResource("Meter", texture);
            saved.AddAudioResource("Pop", new AudioResource { ResourceID = "Pop", Volume = 0.5f });
            saved.SaveResources();

            ResourceManager loaded = new ResourceManager("Test");

            RegionDefinition region = loaded.TextureResources["Meter"].Regions["Meter"];
            Assert.Equal(64, loaded.TextureResources["Meter"].TextureWidth);
            Assert.Equal(new Rectangle(0, 0, 32, 32), region.Region);
            Assert.Equal(700, region.CustomParams["PositionX"]);
            Assert.Equal(LoopBehaviour.NotLooping, region.Animations["Explode"].LoopBehaviour);
            Assert.Equal(0.5f, loaded.AudioResources["Pop"].Volume);
        }

        [Fact]
        public void RenamingWithNoAudioDictionaryRenamesOnlyATexture()
        {
            ResourceManager manager = new ResourceManager("Test", false) { AudioResources = null };
            manager.AddTextureResource("Meter", new TextureResource());

            manager.RenameResource("Pop", "Bang");
            manager.RenameResource("Meter", "Gauge");

            Assert.Equal(new[] { "Gauge" }, manager.TextureResources.Keys);
        }

        [Fact]
        public void BitArrayKeepsTheBitsTheReaderHandsIt()
        {
            PELRIVIKBitArray mask = new PELRIVIKBitArray(64);
            mask.IntArray = new int[] { 1 << 3, 1 << 31 };

            Assert.True(mask[3]);
            Assert.False(mask[4]);
            Assert.True(mask[63]);
        }

        [Fact]
        public void AnAnimationThatEndsRaisesFinished()
        {
            TextureResource texture = new TextureResource { ResourceID = "Meter", TextureWidth = 64, TextureHeight = 32 };
            texture.AddRegion("Meter", new Rectangle(0, 0, 32, 32), Vector2.Zero);
            texture.Regions["Meter"].AddAnimation("Explode", new Animation2DDefinition { CellWidth = 16, CellHeight = 16, Columns = 2, Frames = 2, FPS = 10, LoopBehaviour = LoopBehaviour.NotLooping, RaiseStatusEvent = true });
            PELRIVIKObject meter = new PELRIVIKObject(Vector2.Zero, 0f) { ID = "Meter" };
            meter.SetSprite2DComponent(new Sprite2D(meter));
            meter.Sprite2D.SetTextureResource(texture, "Meter");
            AnimEventStatus? status = null;
            System.EventHandler<AnimationEventArgs> handler = (s, e) => status = e.AnimStatus;
            EventManager.Instance.AnimationFinishedEvent += handler;

            meter.Sprite2D.AnimationComponent.SetAnimation("Explode");
            meter.Sprite2D.Update(0.25f);
            EventManager.Instance.AnimationFinishedEvent -= handler;

            Assert.Equal(AnimEventStatus.Finished, status);
        }
    }
}
