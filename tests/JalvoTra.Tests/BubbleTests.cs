/*
 * Checks Bubble's rules against a scene built by hand. TestScene stands in for both the scene and
 * the fish control. Most of its members return null or do nothing; it keeps only a running score
 * and one fish. The constructor fills a ResourceManager with named texture regions. Launch makes a
 * positioned, active bubble. Each fact drives bubbles either directly (Expand, Join) or through
 * InteractiveBubbles. It then asserts on scale, Unstable, score, fish health or the active count.
 * xUnit builds a new class instance for each fact, so _Scene and _Res start fresh every time.
 */
using System;
using JalvoTra.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.Physics;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Xunit;

namespace JalvoTra.Tests
{
    /// <summary>
    /// The rules Bubble decides. Bubbles need no GraphicsDevice (regions only); the class joins the
    /// TestGame collection because it shares SaveData and EventManager with the scene tests.
    /// </summary>
    [Collection(TestGame.Collection)]
    public class BubbleTests
    {
        /// <summary>
        /// The scene and fish control the bubbles and the fish talk to: it hands a blast to its one
        /// fish, as the fish controllers do, and keeps the score.
        /// </summary>
        class TestScene : IGameScene, IFishControl
        {
            public Fish Fish;
            public int Score;
            public SceneManager Manager { get { return null; } }
            /// <summary>
            /// Each test instance gets its own physics manager; only the join fact adds a component
            /// to it.
            /// </summary>
            public PhysicsManager2D Physics { get; } = new PhysicsManager2D(null);
            public Bubble[] Bubbles { get { return null; } }
            public InteractiveBubbles BubbleControl { get { return null; } }
            /// <summary>
            /// A 1024×768 viewport at the origin; the test positions around (500, 400) lie inside
            /// it.
            /// </summary>
            public Camera2D Camera { get; } = new Camera2D(new Viewport(0, 0, 1024, 768), Vector2.Zero);
            public float TimeScaling { get; set; }
            public bool LoadNextLevel { get; set; }
            public void PlaySound(string sound) { }
            public void PlaySound(string sound, float volume, float pitch) { }
            public void PollutionMeterPopped() { }
            public void PollutionMeterFull() { }
            /// <summary>
            /// Both AddScore overloads only add to Score, ignoring position and the floating flag,
            /// which is what lets the explode fact assert Score &gt; 0.
            /// </summary>
            public void AddScore(int score, Vector2 scorePosition) { Score += score; }
            public void AddScore(int score, Vector2 scorePosition, bool showFloatingScore) { Score += score; }
            public void ShowMultiplier(int score, int bubbleCount, int fishCount, float initialBubbleScale) { }
            /// <summary>
            /// Only the single Fish is asked and fishCount is left unchanged, so a fact that
            /// reaches this must set Fish first.
            /// </summary>
            public int CheckFishHit(Bubble bub, ref int fishCount) { return (int)Fish.Hit(bub); }
            public void ChangePollutionLevel(float pollution, float timeMultiplier) { }
            public void SetPollutionLevel(float pollutionLevel) { }
            public void ActivatePollution(Vector2 position, Vector2 scale) { }
            public void ActivatePollution(Vector2 position, Vector2 scale, Vector2 impulse) { }
            public void ActivateBonus(FloatingBubble floatingBubble) { }
            public Fish[] Fishes { get { return new[] { Fish }; } }
            public Fish GoldFish { get { return null; } }
            public void ActivateSwarmersPosition(Vector2 position) { }
            public void ActivateGoldFish() { }
            public void DisableGoldfish() { }
            public void PlayFishSound(Fish fish, bool hit) { }
            public void FishDestroyed(Fish fish) { }
            public void Update(float dt) { }
        }

        readonly TestScene _Scene = new TestScene();
        readonly ResourceManager _Res = new ResourceManager("Test", false);

        public BubbleTests()
        {
            // Only sizes and regions are set, no texture, in a 256×64 atlas. BubblePop starts at x
            // = 64, and its two 64-wide animation columns end at 192, where Gloop begins. Fish
            // sits at 208 to 240.
            TextureResource bubble = new TextureResource { TextureWidth = 256, TextureHeight = 64 };
            bubble.AddRegion("Bubble", new Rectangle(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            bubble.AddRegion("BubblePop", new Rectangle(64, 0, 64, 64), new Vector2(0.5f, 0.5f));
            bubble.Regions["BubblePop"].AddAnimation("Explode", new Animation2DDefinition { CellWidth = 64, CellHeight = 64, Columns = 2, Frames = 2, FPS = 10, LoopBehaviour = LoopBehaviour.NotLooping });
            bubble.AddRegion("Gloop", new Rectangle(192, 0, 16, 16), new Vector2(0.5f, 0.5f));
            bubble.AddRegion("Fish", new Rectangle(208, 0, 32, 32), new Vector2(0.5f, 0.5f));
            _Res.AddTextureResource("Bubble", bubble);
            // A second resource, "Colours", holds a single 32×32 region named Corona.
            TextureResource colours = new TextureResource { TextureWidth = 32, TextureHeight = 32 };
            colours.AddRegion("Corona", new Rectangle(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
            _Res.AddTextureResource("Colours", colours);
        }

        /// <summary>
        /// A bubble from the pool, launched and in play at the position.
        /// </summary>
        Bubble Launch(Vector2 position)
        {
            // The name is built from the position, so two bubbles launched in one fact get
            // different names.
            Bubble bubble = new Bubble(_Scene, _Res, 1.7f, "Bubble" + position.ToString());
            // The position is set before Activate, then Active is set. The join fact repeats the
            // same three steps for its pooled bubbles.
            bubble.PELRIVIKBubble.Transform2D.Position = position;
            bubble.Activate(Vector2.Zero);
            bubble.Active = true;
            return bubble;
        }

        [Fact]
        public void GrowingStopsAtMaxBubbleSize()
        {
            Bubble bubble = Launch(new Vector2(500, 400));

            // Two steps of 0.5 must reach the maximum from the starting scale. Because the
            // assertion is exact equality, any overshoot has to be clamped.
            bubble.Expand(new Vector2(0.5f));
            bubble.Expand(new Vector2(0.5f));

            Assert.Equal(Global.MaxBubbleSize, bubble.PELRIVIKBubble.Transform2D.Scale);
        }

        [Fact]
        public void ABubbleBecomesUnstableWhenAnotherJoinsItNotByGrowing()
        {
            Bubble bubble = Launch(new Vector2(500, 400));
            // Growing alone must leave the bubble stable.
            bubble.Expand(new Vector2(0.5f));
            Assert.False(bubble.Unstable);

            // The new bubble joins into the existing one, and the existing one is the one checked.
            Launch(new Vector2(520, 400)).Join(bubble);

            Assert.True(bubble.Unstable);
        }

        [Fact]
        public void ExplodingAnUnstableBubbleScoresTheFishInItsBlast()
        {
            // These are set on shared Instance objects, so they stay set for later facts in the
            // collection.
            SaveData.Instance.CurrentGameType = GameType.Endurance;
            GameData.Instance.BaseBlastPower = 40f;
            // Health 150 is the baseline for the TargetHealth assertion below.
            FishDefinition definition = new FishDefinition { TextureID = "Bubble", RegionID = "Fish", Health = 150, InitialHealthUnit = 1f, MinScale = Vector2.One };
            _Scene.Fish = new Fish(_Scene, _Scene, "Fish", definition, PhysicsIDS.Fish, 0f, _Res);
            _Scene.Fish.Enable();
            // The fish is 20 px right of the first bubble. A second bubble 20 px below then joins
            // it, making it unstable as in the previous fact.
            _Scene.Fish.PELRIVIKFish.Transform2D.Position = new Vector2(520, 400);
            Bubble bubble = Launch(new Vector2(500, 400));
            Launch(new Vector2(500, 420)).Join(bubble);

            // The result is true only if the blast reached the fish; the score and health checks
            // confirm that it did.
            bool hit = new InteractiveBubbles(_Scene, BubbleInteraction.TapToExplode).ExplodeBubble(bubble, false);

            Assert.True(hit);
            Assert.True(_Scene.Score > 0);
            Assert.True(_Scene.Fish.TargetHealth < 150);
        }

        [Fact]
        public void TwoBubblesThatTouchJoinIntoOne()
        {
            // The physics and the join routing of EnduranceGameScene.
            int[,] forceMatrix = new int[8, 8];
            // Only the entry pairing index 1 with itself is non-zero; the rest of the 8×8 matrix
            // stays 0.
            forceMatrix[1, 1] = -1;
            _Scene.Physics.AddComponent(new AttractRepelComponent(150f, 75f * 75f, forceMatrix));
            InteractiveBubbles bubbles = new InteractiveBubbles(_Scene, BubbleInteraction.TapToExplode);
            // The pool is given a count of 2, and the loop below uses Bubbles[0] and Bubbles[1].
            bubbles.Assemble(new SceneLayer(null), _Res, 2, 1.7f, false);
            // The `as` casts give null for any collider that is not a PELRIVIKObject.
            EventHandler<CollisionEventArgs> joined = (s, e) => bubbles.JoinBubbles(e.ColliderA as PELRIVIKObject, e.ColliderB as PELRIVIKObject);
            for (int i = 0; i < 2; i++)
            {
                // This places the bubbles at (500, 400) and (520, 400), 20 px apart.
                bubbles.Bubbles[i].PELRIVIKBubble.Transform2D.Position = new Vector2(500 + 20 * i, 400);
                bubbles.Bubbles[i].Activate(Vector2.Zero);
                bubbles.Bubbles[i].Active = true;
            }

            // The handler is attached only around one 0.016 s physics step. Detaching it keeps
            // events raised by later facts on the shared EventManager from reaching this fact's
            // bubbles.
            EventManager.Instance.ObjectsJoined += joined;
            _Scene.Physics.Update(0.016f);
            EventManager.Instance.ObjectsJoined -= joined;

            Assert.Equal(1, bubbles.ActiveBubbleCount);
            // Bubble 0 must be the one kept, with a scale exactly one increment above the minimum.
            Assert.Equal(Global.MinBubbleSize + new Vector2(Global.BubbleIncrement), bubbles.Bubbles[0].PELRIVIKBubble.Transform2D.Scale);
        }
    }
}
