/*
 * Exercises the VallaTo engine pieces one at a time: resource save, load and rename, the bit
 * array, camera shake, glide and tracking, sprite animation events, linked transforms, factory
 * bounds, the point emitter, the attract/repel and spring components, and the text swap effect.
 * Most tests build their objects directly. Only the text test goes through _Game.Run, because it
 * loads a font through the game's services.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.Particles2D;
using VallaTo.Physics;
using VallaTo.ResourceComponent;
using Xunit;

namespace JalvoTra.Tests
{
    /// <summary>
    /// Tests in one xUnit collection share its TestGame fixture and do not run in parallel with
    /// each other.
    /// </summary>
    [Collection(TestGame.Collection)]
    public class EngineTests
    {
        readonly TestGame _Game;

        public EngineTests(TestGame game)
        {
            _Game = game;
        }

        [Fact]
        public void SavedResourcesLoadBackWithTexturesRegionsAnimationsAndAudio()
        {
            // ContentRootFolder is static, so pointing it at a fresh temp folder sends this save
            // there, and it stays set for the rest of the process.
            ResourceManager.ContentRootFolder = Directory.CreateTempSubdirectory().FullName;
            ResourceManager saved = new ResourceManager("Test", false);
            saved.Rename("Test");
            TextureResource texture = new TextureResource { ResourceID = "Meter", TextureWidth = 64, TextureHeight = 32 };
            texture.AddRegion("Meter", new Rectangle(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
            texture.Regions["Meter"].AddCustomParam("PositionX", 700);
            texture.Regions["Meter"].AddAnimation("Explode", new Animation2DDefinition { CellWidth = 16, CellHeight = 16, Columns = 2, Frames = 2, FPS = 10, LoopBehaviour = LoopBehaviour.NotLooping, RaiseStatusEvent = true });
            saved.AddTextureResource("Meter", texture);
            saved.AddAudioResource("Pop", new AudioResource { ResourceID = "Pop", Volume = 0.5f });
            // SaveResources writes under the temp root, and a new manager of the same name then
            // reads it back. The asserts cover texture size, region rectangle, custom parameter,
            // loop behaviour and audio volume.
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
            // With AudioResources null, renaming "Pop", which exists in neither dictionary, must
            // change nothing. Renaming "Meter" must leave only "Gauge" among the texture keys.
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
            // 64 bits span two ints. 1 << 3 in word 0 is index 3, and 1 << 31, the sign bit and so
            // a negative int, in word 1 is index 32 + 31 = 63.
            mask.IntArray = new int[] { 1 << 3, 1 << 31 };

            Assert.True(mask[3]);
            Assert.False(mask[4]);
            Assert.True(mask[63]);
        }

        [Fact]
        public void CameraShakeEndsTrackingTakesItsOffsetAndANewGlideStartsWhereTheCameraIs()
        {
            // Viewport 100 x 100, world 1000 x 1000, camera starting at (100, 100).
            Camera2D camera = new Camera2D(new Viewport(0, 0, 100, 100), new Rectangle(0, 0, 1000, 1000), new Vector2(100, 100));
            Matrix still = camera.View;
            // After two 0.2 updates the view must equal the one captured before the shake, so the
            // shake leaves no offset behind.
            camera.Shake(0.1f, 10f);
            camera.Update(0.2f);
            camera.Update(0.2f);
            Assert.Equal(still, camera.View);

            // A glide from (100, 100) to (200, 100) over 1 is run halfway, then stopped by a
            // zero-length movement.
            camera.SetOffsetMovement(new Vector2(100, 100), new Vector2(200, 100), 1f);
            camera.Update(0.5f);
            camera.SetOffsetMovement(Vector2.Zero, Vector2.Zero, 0f);
            Vector2 stood = camera.Position;
            // A new glide starting where the camera stands must stay within 1 unit after 0.01, so
            // it does not jump back to an earlier start.
            camera.SetOffsetMovement(stood, new Vector2(150, 300), 1f);
            camera.Update(0.01f);
            Assert.True(Vector2.Distance(stood, camera.Position) < 1f);
            camera.SetOffsetMovement(Vector2.Zero, Vector2.Zero, 0f);

            stood = camera.Position;
            // Tracking from the current position with (100, 0) must move X forward after one
            // frame.
            camera.TrackObject(stood, new Vector2(100, 0), false);
            camera.Update(0.016f);
            Assert.True(camera.Position.X > stood.X);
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
            // The handler listens on the global EventManager and is removed right after the update
            // so it cannot affect other tests.
            EventManager.Instance.AnimationFinishedEvent += handler;

            meter.Sprite2D.AnimationComponent.SetAnimation("Explode");
            // 2 frames at 10 FPS last 0.2, so one 0.25 update passes the end of this non-looping
            // animation, and with RaiseStatusEvent set it must report Finished.
            meter.Sprite2D.Update(0.25f);
            EventManager.Instance.AnimationFinishedEvent -= handler;

            Assert.Equal(AnimEventStatus.Finished, status);
        }

        [Fact]
        public void TransformsKeepTheirPlacesLinksAndDirections()
        {
            // A 3D object is placed where it was built and takes children.
            PELRIVIKObject model = new PELRIVIKObject(new Vector3(1, 2, 3), Quaternion.Identity);
            model.AddLinkedObject(new PELRIVIKObject(Vector2.Zero, 0f));
            // One child is appended and one inserted at index 0; the model's World must still be a
            // pure translation to (1, 2, 3).
            model.InsertLinkedObject(new PELRIVIKObject(Vector2.Zero, 0f), 0);
            Assert.Equal(Matrix.CreateTranslation(1, 2, 3), model.Transform3D.World);

            // Setting a child's relative offset leaves its parent, offset and all, where it was.
            PELRIVIKObject parent = new PELRIVIKObject(new Vector2(100, 100), 0f);
            PELRIVIKObject child = new PELRIVIKObject(Vector2.Zero, 0f), grandchild = new PELRIVIKObject(Vector2.Zero, 0f);
            parent.Transform2D.Offset = new Vector2(10, 0);
            parent.AddLinkedObject(child);
            child.AddLinkedObject(grandchild);
            child.Transform2D.RelativeOffset = new Vector2(5, 0);
            // Setting the same RelativeOffset twice must not pile up. The parent stays at (100,
            // 100) + (10, 0) = (110, 100), and the child at 110 + 5 = 115, not 120.
            child.Transform2D.RelativeOffset = new Vector2(5, 0);
            Assert.Equal(new Vector2(110, 100), parent.Transform2D.Position);
            Assert.Equal(new Vector2(115, 100), child.Transform2D.Position);

            // A reset that does not enable leaves the whole tree disabled.
            child.Disable();
            grandchild.Disable();
            // Passing false to the reset must leave the already disabled grandchild disabled.
            parent.ResetAllLinkedObjects(false);
            Assert.False(grandchild.Enabled);

            // A wrap from 360 down to 0 degrees spins backwards.
            new TransformController2D(parent).SetRotationTransform(360f, 0f, 1f, WrapBehaviour.Wrap);
            parent.TransformController2D.Update(0.25f);
            Assert.Equal(-MathHelper.PiOver2, parent.Transform2D.Rotation, 4);
        }

        [Fact]
        public void ALinkedSpriteTakesTheBoundsTypeItIsGiven()
        {
            TextureResource texture = new TextureResource { ResourceID = "Meter", TextureWidth = 64, TextureHeight = 32 };
            texture.AddRegion("Meter", new Rectangle(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
            PELRIVIKObject meter = new PELRIVIKObject(Vector2.Zero, 0f);

            // The default bounds type gives a box around the 32 x 32 region centred by its (0.5,
            // 0.5) origin, (-16, -16, 32, 32). BoundingShapeType.None gives Rectangle.Empty.
            PELRIVIKObject boxed = PELRIVIKObjectFactory.Create2DLinkedSprite(meter, "Glass", texture, "Meter", Vector2.Zero, 0f, Vector2.One, Vector4.One);
            PELRIVIKObject plain = PELRIVIKObjectFactory.Create2DLinkedSprite(meter, "Glass", texture, "Meter", Vector2.Zero, 0f, Vector2.One, Vector4.One, BoundingShapeType.None);

            Assert.Equal(new Rectangle(-16, -16, 32, 32), boxed.BoundingShape.Bounds);
            Assert.Equal(Rectangle.Empty, plain.BoundingShape.Bounds);
        }

        [Fact]
        public void ADisabledEmitterReleasesNothing()
        {
            PointEmitter2D emitter = new PointEmitter2D(10, 1f) { ReleaseQuantity = 3 };

            emitter.Enabled = false;
            emitter.Trigger(Vector2.Zero);
            // A trigger while disabled must activate no particle, and an enabled trigger must
            // activate exactly ReleaseQuantity, here 3.
            Assert.DoesNotContain(emitter.Particles, p => p.Active);

            emitter.Enabled = true;
            emitter.Trigger(Vector2.Zero);
            Assert.Equal(3, emitter.Particles.Count(p => p.Active));
        }

        [Fact]
        public void PhysicsForcesStayFiniteAndSpringsAreDamped()
        {
            // Two bubbles on the same spot, as Endurance sets up its attraction.
            PELRIVIKObject a = new PELRIVIKObject(new Vector2(500, 400), 0f), b = new PELRIVIKObject(new Vector2(500, 400), 0f);
            new Physics2DObject(a) { Mass = 1f };
            new Physics2DObject(b) { Mass = 1f };
            // Both bodies sit on one spot, so their distance is zero, and the velocity must come
            // out zero rather than non-finite. The one-entry table is passed as given.
            new AttractRepelComponent(150f, 75f * 75f, new int[,] { { -1 } }).Process(0.016f, new List<PELRIVIKObject> { a, b });
            Assert.Equal(Vector2.Zero, a.PhysicsObject2D.Velocity);

            // A body moving across its spring is slowed, not sped up.
            a.Transform2D.Position = new Vector2(510, 400);
            a.PhysicsObject2D.Velocity = new Vector2(0, 10);
            // The displacement of a from b lies along X, so any drop in its Y speed of 10 must
            // come from damping.
            new SpringComponent(58f, 6f).Process(0.1f, new List<PELRIVIKObject> { a, b });
            Assert.True(a.PhysicsObject2D.Velocity.Y < 10);
        }

        [Fact]
        public void TextSetDuringASwapIsShownAfterIt()
        {
            _Game.Run(() =>
            {
                SpriteFont font = new ContentManager(_Game.Game.Services, "Content").Load<SpriteFont>(@"Fonts\ScoreFont");
                PELRIVIKObject score = PELRIVIKObjectFactory.CreateTextSprite("Score", font, Vector2.Zero, 0, new Vector2(0.5f, 0.5f), Vector2.One);
                // The swap effect is attached to the text, then two texts are set back to back so
                // the second lands during the first swap. After 60 frames of 0.016, the text shown
                // must be the last one set.
                new TextScaleFadeSwap(score.SpriteText, 0.15f);

                score.SpriteText.Text = "10";
                score.SpriteText.Text = "20";
                for (int i = 0; i < 60; i++)
                {
                    score.Update(0.016f);
                }

                Assert.Equal("20", score.SpriteText.Text);
            });
        }
    }
}
