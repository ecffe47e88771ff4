/*
 * Checks the engine pieces the game builds on, each one in isolation: the SceneManager's update,
 * draw and input rules, AudioManager volume, stopping and song ownership, scene transitions, layer
 * camera views, drawing of linked objects, and InputState gesture recognition. Most tests run
 * inside TestGame.Run on the shared game and build their own SceneManager, so scenes left by other
 * tests never sit on their stacks. The InputState test needs no game at all.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using VallaTo.Audio;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Xunit;

namespace JalvoTra.Tests
{
    [Collection(TestGame.Collection)]
    public class SceneManagementTests
    {
        readonly TestGame _Game;

        public SceneManagementTests(TestGame game)
        {
            _Game = game;
        }

        /// <summary>
        /// Counts its Update, HandleInput and Draw calls, each made after the base call, so a test
        /// can see which scenes the manager visited. With RemoveOnInput set, it removes itself from
        /// inside HandleInput, which exercises removal during the manager's input pass.
        /// </summary>
        class ProbeScene : Scene
        {
            public int Updates, Inputs, Draws;
            public bool RemoveOnInput;

            public ProbeScene(SceneManager manager) : base(manager) { }

            public ProbeScene(SceneManager manager, float time, TransitionStyle style) : base(manager, time, time, style) { }

            /// <summary>
            /// Nothing is hooked, so there is nothing to unhook.
            /// </summary>
            public override void UnhookEvents() { }

            public override void Update(float dt) { base.Update(dt); Updates++; }

            public override void Draw(float dt) { base.Draw(dt); Draws++; }

            public override void HandleInput(InputState input)
            {
                base.HandleInput(input);
                Inputs++;
                if (RemoveOnInput) Manager.RemoveScene(this);
            }
        }

        [Fact]
        public void SceneManager_UpdatesAndDrawsTheStackByItsRules()
        {
            _Game.Run(() =>
            {
                SceneManager manager = new SceneManager(_Game.Game, _Game.Graphics, SurfaceFormat.Color);
                ProbeScene bottom = new ProbeScene(manager), middle = new ProbeScene(manager), top = new ProbeScene(manager);
                manager.AddScene(bottom);
                manager.AddScene(middle);
                manager.AddScene(top);

                // All update and draw; only the top scene, active once entered, takes input.
                manager.Update(0.016f);
                manager.Draw(0.016f);
                Assert.Equal(new[] { 1, 1, 1 }, new[] { bottom.Updates, middle.Updates, top.Updates });
                // Inputs are counted after a single Update call with no input passed in, so the
                // manager hands input to the top scene during its own Update pass.
                Assert.Equal(new[] { 0, 0, 1 }, new[] { bottom.Inputs, middle.Inputs, top.Inputs });
                Assert.Equal(new[] { 1, 1, 1 }, new[] { bottom.Draws, middle.Draws, top.Draws });

                // An ExclusiveUpdate scene freezes the scenes below it.
                middle.ExclusiveUpdate = true;
                manager.Update(0.016f);
                // The counts go 1, 2, 2. Middle and top advance, while bottom stays at 1 because
                // it lies below the ExclusiveUpdate scene.
                Assert.Equal(new[] { 1, 2, 2 }, new[] { bottom.Updates, middle.Updates, top.Updates });

                // The top scene removes itself on input: the scene below gets no input that frame,
                // and becomes the one that takes it on the next.
                top.RemoveOnInput = true;
                manager.Update(0.016f);
                // Top takes its third input and removes itself. Middle stays at 0 because the
                // input pass does not move on to the new top within the same frame.
                Assert.Equal(new[] { 0, 0, 3 }, new[] { bottom.Inputs, middle.Inputs, top.Inputs });
                manager.Update(0.016f);
                // One frame later middle, now on top, gets its first input, and the stack holds
                // bottom then middle in that order.
                Assert.Equal(new[] { 0, 1, 3 }, new[] { bottom.Inputs, middle.Inputs, top.Inputs });
                Assert.Equal(new[] { bottom, middle }, manager.Scenes.ToArray());
            });
        }

        [Fact]
        public void AudioManager_KeepsMasterVolumeStopsPausedSoundsAndTheQueuedSongsOwner()
        {
            _Game.Run(() =>
            {
                AudioManager audio = AudioManager.Instance;
                object owner = new object();
                // One second of mono 16-bit audio (44100 bytes is 22050 samples at 22050 Hz),
                // registered under owner with Instance set so that GetSoundInstance hands back an
                // instance tied to that owner.
                audio.AddSound(owner, new AudioResource { ResourceID = "Hum", Instance = true, Volume = 1f, Effect = new SoundEffect(new byte[44100], 22050, AudioChannels.Mono) });
                SoundEffectInstance hum = audio.GetSoundInstance(owner, "Hum");

                // The master effects volume shows up in the instance's own Volume: with the
                // resource at 1, a master of 0.5 reads 0.5. It is put back to 1 afterwards for the
                // tests that follow.
                audio.SetMasterEffectsVolume(0.5f);
                Assert.Equal(0.5f, hum.Volume);
                audio.SetMasterEffectsVolume(1f);

                audio.PlaySound(owner, "Hum");
                // A stop that comes after a pause must still take effect, leaving the instance in
                // Stopped rather than Paused.
                audio.PauseSound(owner, "Hum");
                audio.StopSound(owner, "Hum");
                Assert.Equal(SoundState.Stopped, hum.State);

                // A song the owner queued is still its own once the fade has started it.
                audio.RepeatMusic = true;
                // Theme starts and AmbientMusic1 follows it, both under owner. After one second of
                // Update, MediaPlayer stopping on DisposeAudio(owner) shows that ownership
                // followed the queued song.
                audio.PlaySong("Music\\Theme", true, owner);
                audio.PlaySong("Music\\AmbientMusic1", false, owner);
                audio.Update(1f);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                audio.DisposeAudio(owner);
                audio.RepeatMusic = false;
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            });
        }

        [Fact]
        public void ATransitionEndsAtFullColourScaleAndPlace()
        {
            _Game.Run(() =>
            {
                SceneManager manager = new SceneManager(_Game.Game, _Game.Graphics, SurfaceFormat.Color);
                // A 0.2 s transition that combines fade, scale and slide.
                ProbeScene scene = new ProbeScene(manager, 0.2f, TransitionStyle.FadeScreen | TransitionStyle.ScaleScreen | TransitionStyle.SlideScreen);
                scene.SlideDirection = TransitionSlideDirection.Right;
                manager.AddScene(scene);

                // A right slide comes in from the left, and entering ends at full values.
                manager.Update(0.1f);
                // Halfway through the 0.2 s entry, the scene sits at x = -512, to the left of its
                // place.
                Assert.Equal(-512f, scene.Position.X);
                // Three more 0.1 s steps run well past 0.2 s, so the scene is Active with colour,
                // scale and position at their full values.
                for (int i = 0; i < 3; i++) manager.Update(0.1f);
                Assert.Equal(SceneState.Active, scene.State);
                Assert.Equal(Vector4.One, scene.ComponentColor);
                Assert.Equal(Vector2.One, scene.Scale);
                Assert.Equal(0f, scene.Position.X);

                // It leaves the way it came.
                scene.ExitScene();
                // At 0.1 s into the exit, the scene is back at -512, the same place it passed on
                // the way in.
                manager.Update(0.1f);
                Assert.Equal(-512f, scene.Position.X);
            });
        }

        [Fact]
        public void ALayerTakesANewParallaxScaleAndViewsThroughItsOwnBoundary()
        {
            _Game.Run(() =>
            {
                SceneManager manager = new SceneManager(_Game.Game, _Game.Graphics, SurfaceFormat.Color);
                ProbeScene scene = new ProbeScene(manager);
                manager.AddScene(scene);
                // MaxZoom is set before Zoom so that a zoom of 2 lies within the camera's maximum.
                scene.Camera2D.MaxZoom = 2f;
                scene.Camera2D.Zoom = 2f;
                // Created with parallax 0.5, then changed to 0.25. The layer must use the new
                // value both in ParallaxScale and in the view it computes.
                SceneLayer layer = SceneLayerFactory.Create2DBatchLayer(scene, SamplerMode.Default, 0.5f, false, false, false);

                layer.ParallaxScale = 0.25f;
                layer.CameraBoundary = new Rectangle(0, 0, 512, 768);

                Assert.Equal(0.25f, layer.ParallaxScale);
                // The layer's view must equal the camera's own view for the new parallax and the
                // layer's boundary. The out rectangle is not checked.
                Assert.Equal(scene.Camera2D.GetView(0.25f, false, false, false, layer.CameraBoundary, out Rectangle view), layer.GetCameraView());
            });
        }

        [Fact]
        public void ALinkOfAnObjectWithSpriteAndTextIsDrawnOnce()
        {
            _Game.Run(() =>
            {
                SceneManager manager = new SceneManager(_Game.Game, _Game.Graphics, SurfaceFormat.Color);
                ProbeScene scene = new ProbeScene(manager);
                manager.AddScene(scene);
                // An 8x8 all-white texture, shared by owner and link.
                Texture2D white = new Texture2D(_Game.GraphicsDevice, 8, 8);
                white.SetData(Enumerable.Repeat(Color.White, 64).ToArray());
                // Owner sits at (100, 100) and carries a sprite and text. Link gets its own
                // transform through UnlinkTransform and is placed at (10, 10), away from owner,
                // with colour and alpha at half.
                PELRIVIKObject owner = new PELRIVIKObject(new Vector2(100, 100), 0f), link = new PELRIVIKObject(Vector2.Zero, 0f);
                foreach (PELRIVIKObject o in new[] { owner, link })
                {
                    o.SetSprite2DComponent(new Sprite2D(o));
                    o.Sprite2D.SetTextureResource(new TextureResource { Texture = white });
                }
                owner.SetSpriteTextComponent(new SpriteText(owner, _Game.Game.Content.Load<SpriteFont>("Fonts/MenuFont"), Vector2.Zero, Vector4.One));
                owner.SpriteText.SetText("A");
                owner.AddLinkedObject(link);
                link.UnlinkTransform = true;
                link.Transform2D.Position = new Vector2(10, 10);
                link.Sprite2D.ComponentColor = new Vector4(0.5f);

                // Half-alpha white on black reads as half grey when drawn once.
                RenderTarget2D target = new RenderTarget2D(_Game.GraphicsDevice, 1024, 768);
                _Game.GraphicsDevice.SetRenderTarget(target);
                _Game.GraphicsDevice.Clear(Color.Black);
                // The layer is built from owner alone, so link is reached only through owner's
                // linked objects. The pixel read at (12, 12) shows how many times link was drawn.
                SceneLayer layer = SceneLayerFactory.Create2DBatchLayer(scene, SamplerMode.Default, owner);
                layer.Update(0f);
                layer.Draw(0f);
                _Game.GraphicsDevice.SetRenderTarget(null);
                Color[] pixel = new Color[1];
                target.GetData(0, new Rectangle(12, 12, 1, 1), pixel, 0, 1);
                // The range 126 to 129 allows for rounding around 127.5, which is 0.5 of 255. A
                // second draw would blend 0.5 over 0.5 and give about 191.
                Assert.InRange(pixel[0].R, 126, 129);
            });
        }

        [Fact]
        public void InputState_TurnsClicksDragsAndFlicksIntoSamples()
        {
            // No game is needed. InputState is fed mouse and keyboard states directly, one 1/60 s
            // frame per call.
            InputState input = new InputState();
            void Frame(int x, int y, bool held, params Keys[] keys) =>
                input.Update(1f / 60f, new MouseState(x, y, 0, held ? ButtonState.Pressed : ButtonState.Released,
                    ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), new KeyboardState(keys));

            // A click is a tap; a second click soon after is a double tap, used once.
            Frame(100, 100, false);
            // A press then release at the same spot is a tap at (100, 100), and a single tap alone
            // is no double tap.
            Frame(100, 100, true);
            Frame(100, 100, false);
            Assert.Equal(new Vector2(100, 100), input.TapSample.Value.Position);
            Assert.False(input.DoubleTap);
            // A second click one pixel away, a few frames later, counts as a double tap, and
            // TapSample moves to the new spot.
            Frame(101, 100, true);
            Frame(101, 100, false);
            Assert.True(input.DoubleTap);
            Assert.Equal(new Vector2(101, 100), input.TapSample.Value.Position);
            input.ClearState();
            Assert.Null(input.TapSample);

            // A held move is a free drag; a release after a pause is neither a flick nor a tap.
            Frame(200, 200, true);
            // Held while x moves from 200 to 240, the drag of (40, 0) shows in the sample, in
            // DragDelta and in TouchPosition.
            Frame(240, 200, true);
            Assert.Equal(new Vector2(40, 0), input.FreeDragSample.Value.Delta);
            Assert.Equal(new Vector2(40, 0), input.DragDelta);
            Assert.Equal(new Vector2(240, 200), input.TouchPosition);
            // Ten still frames, about 0.17 s at 1/60 s each, form the pause before release.
            for (int i = 0; i < 10; i++) Frame(240, 200, true);
            Frame(240, 200, false);
            Assert.Null(input.FlickDelta);
            Assert.Null(input.TapSample);

            // A fast move that ends on release is a flick.
            Frame(300, 200, true);
            // Moving 40 px per frame to the right and releasing on the third frame gives a flick
            // with positive X.
            Frame(340, 200, true);
            Frame(380, 200, false);
            Assert.True(input.FlickDelta.Value.X > 0);

            // Escape is Back, on a new press only.
            Frame(380, 200, false, Keys.Escape);
            Assert.True(input.EscPressed);
            // Escape still held on the next frame is not a new press.
            Frame(380, 200, false, Keys.Escape);
            Assert.False(input.EscPressed);
        }
    }
}
