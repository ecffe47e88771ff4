/*
 * Manages a pool of bubbles and a pool of gloop sprites, both created once by Assemble. Assemble
 * must run before any other member, since the arrays are null until then. Dragging moves the
 * nearest active bubble, and in tap-to-explode mode a double tap explodes an unstable bubble.
 * ExplodeBubble scores fish hits through the scene, sets off every other unstable bubble with
 * staggered delays and slows scene time. Update bounces bubbles off the screen edges, lights
 * unstable bubbles while more than one exists, and restores normal time when the slow period ends.
 */
using System;
using System.Linq;
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;
using VallaTo.ObjectModel;
using Microsoft.Xna.Framework;
using VallaTo.Common;
using Microsoft.Xna.Framework.Content;

namespace JalvoTra.Core
{
    /// <summary>
    /// Implements the gameplay mechanics for user bubble interaction.
    /// Contains the array of game bubbles.
    /// </summary>
    public class InteractiveBubbles
    {
        // Used to delay chained bubbles between seperate waves for effect.
        private const float ChainedBubbleDelay = 0.125f;

        // Maximum number of gloops in pool. Gloops display when bubble splits.
        private const int MaxGloops = 100;

        private IGameScene _GameScene;
        private BubbleInteraction _Interaction;
        private SceneLayer _Layer;
        private Bubble[] _Bubbles;
        /// <summary>
        /// Index of the bubble being dragged, or null when none is held. It is set on the first
        /// drag sample and cleared whenever the left mouse button is up.
        /// </summary>
        private int? _HeldBubbleIndex;
        /// <summary>
        /// Timers for delaying the start of explosions on a per bubble basis.
        /// </summary>
        private float[] _BubbleTimers;
        /// <summary>
        /// Seconds of slowed time left after a chain reaction. Update counts it down by dt and
        /// resets TimeScaling to 1 when it reaches zero.
        /// </summary>
        private float _SlowTimeCounter;

        /// <summary>
        /// Pool of MaxGloops sprites reused by ShowGloop, where a disabled entry is free.
        /// </summary>
        private PELRIVIKObject[] _Gloops;

        public InteractiveBubbles(IGameScene gameScene, BubbleInteraction interaction)
        {
            _GameScene = gameScene;
            _Interaction = interaction;
        }

        public SceneLayer Layer { get { return _Layer; } }
        public Bubble[] Bubbles { get { return _Bubbles; } }
        /// <summary>
        /// Returns the number of bubbles on the screen currently.
        /// </summary>
        public int ActiveBubbleCount
        {
            // Counts by the sprite's Enabled flag rather than by Bubble.Active.
            get
            {
                int count = 0;

                for (int i = 0; i < _Bubbles.Length; i++)
                {
                    if (_Bubbles[i].PELRIVIKBubble.Enabled)
                        count++;
                }

                return count;
            }
        }

        /// <summary>
        /// Compares by reference and returns -1 for an object that is not in the pool.
        /// </summary>
        private int GetBubbleIndexFromPELRIVIK(PELRIVIKObject pelrivik)
        {
            int index = -1;

            for (int i = 0; i < _Bubbles.Length; i++)
            {
                if (_Bubbles[i].PELRIVIKBubble == pelrivik)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Get the index of a bubble which is not on the screen.
        /// </summary>
        /// <returns></returns>
        public int GetAvailableBubbleIndex()
        {
            // Scans from the last slot down, so the highest free index is returned. Returns -1
            // when every bubble is enabled.
            int index = -1;

            for (int i = _Bubbles.Length - 1; i >= 0; i--)
            {
                if (!_Bubbles[i].PELRIVIKBubble.Enabled)
                {
                    return i;
                }
            }

            return index;
        }

        /// <summary>
        /// Enables up to four free gloops around position. Each is offset by
        /// RandomHelper.NextVector2(-50, 50), plays once at a random speed between 0.5 and 1.5, and
        /// scales towards 2. With fewer free gloops it shows only those, and with none it does
        /// nothing.
        /// </summary>
        public void ShowGloop(Vector2 position)
        {
            int count = 0;
            for (int i = 0; i < MaxGloops; i++)
            {
                // Find an inactive gloop.
                if (!_Gloops[i].Enabled)
                {
                    PELRIVIKObject gloop = _Gloops[i];
                    Vector2 randomPosition = RandomHelper.NextVector2(-50.0f, 50.0f);
                    gloop.Transform2D.Position = position + randomPosition;

                    gloop.Sprite2D.AnimationComponent.SetAnimation("Default", 1, false, true);
                    gloop.Sprite2D.AnimationComponent.FPSMultiplier = RandomHelper.NextFloat(0.5f, 1.5f);
                    gloop.Enable();

                    gloop.TransformController2D.StopAllTransforms();
                    gloop.TransformController2D.SetScaleTransform(new Vector2(2.0f, 2.0f), 2.0f, false);

                    count++;

                    if (count >= 4)
                        break;
                }
            }
        }

        /// <summary>
        /// Gloops are created disabled and added to the layer up front. Every bubble is added to
        /// physics, but to the layer only when addBubblesToLayer is true. _BubbleTimers is sized to
        /// match the bubble array.
        /// </summary>
        public void Assemble(SceneLayer layer, ResourceManager gameRes, int maxBubbles,
                             float blastRadiusMultiplier, bool addBubblesToLayer)
        {
            _Layer = layer;

            TextureResource bubbleRes = gameRes.GetTextureResource("Bubble");

            _Gloops = new PELRIVIKObject[MaxGloops];
            for (int i = 0; i < MaxGloops; i++)
            {
                _Gloops[i] = PELRIVIKObjectFactory.Create2DAnimatedSprite("Gloop" + i.ToString(), bubbleRes,
                                                                    "Gloop", Vector2.Zero, 0.0f, Vector2.One);
                _Gloops[i].TransformController2D = new TransformController2D(_Gloops[i]);
                _Gloops[i].Disable();
                _Layer.AddObject(_Gloops[i]);
            }
            
            _Bubbles = new Bubble[maxBubbles];
            _BubbleTimers = new float[maxBubbles];
            for (int i = 0; i < maxBubbles; i++)
            {
                _Bubbles[i] = new Bubble(_GameScene, gameRes, blastRadiusMultiplier, "Bubble" + i.ToString());
                _GameScene.Physics.AddObject(_Bubbles[i].PELRIVIKBubble);

                if (addBubblesToLayer)
                    _Layer.AddObject(_Bubbles[i].PELRIVIKBubble);
            }
        }

        /// <summary>
        /// Both objects must belong to the pool and both bubbles must be Active; bubble B then
        /// joins bubble A.
        /// </summary>
        public void JoinBubbles(PELRIVIKObject bubbleA, PELRIVIKObject bubbleB)
        {
            int indexA = GetBubbleIndexFromPELRIVIK(bubbleA);
            int indexB = GetBubbleIndexFromPELRIVIK(bubbleB);

            if (indexA > -1 && indexB > -1)
            {
                if (_Bubbles[indexA].Active && _Bubbles[indexB].Active)
                {
                    _Bubbles[indexB].Join(_Bubbles[indexA]);
                }
            }
        }

        public void ExpandBubble(Vector2 touchPosition)
        {
            int index = -1;

            for (int i = 0; i < _Bubbles.Length; i++)
            {
                // A touch counts when its squared distance is at most the bounding width squared,
                // so the reach is one full width rather than a radius: a 40-wide bubble responds
                // within 40 pixels. Only the first active match in index order grows, by 0.1 on
                // each axis.
                float distance = (_Bubbles[i].PELRIVIKBubble.Transform2D.Position - touchPosition).LengthSquared();
                if (distance <= _Bubbles[i].PELRIVIKBubble.BoundingShape.Bounds.Width * _Bubbles[i].PELRIVIKBubble.BoundingShape.Bounds.Width
                    && _Bubbles[i].Active)
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
                _Bubbles[index].Expand(new Vector2(0.1f, 0.1f));
        }

        /// <summary>
        /// Explode a given bubble.
        /// </summary>
        /// <param name="bubble">Bubble to blast.</param>
        public bool ExplodeBubble(Bubble bubble, bool chainReaction)
        {
            bool bubbleHit = false;

            int count = 0;
            // Chain setup happens only when chaining is requested and this bubble is unstable. If
            // at least one other active unstable bubble exists, time is halved for 1 + (others +
            // 1) × 0.125 seconds; with 3 others that is 1.5 seconds.
            if (chainReaction && bubble.Unstable)
            {
                for (int i = 0; i < _Bubbles.Length; i++)
                {
                    if (_Bubbles[i].PELRIVIKBubble.ID != bubble.PELRIVIKBubble.ID && _Bubbles[i].Active
                        && _Bubbles[i].Unstable)
                    {
                        count++;
                    }
                }

                if (count > 0)   // We want at least one more bubble to be involved
                {
                    _GameScene.PlaySound("ChainedBubbles");
                    
                    _GameScene.TimeScaling = 0.5f;
                    _SlowTimeCounter = 1.0f + (count + 1) * ChainedBubbleDelay;
                }
            }

            count = 0;
            int totalScore = 0;
            int totalFish = 0;
            float explosionSize = 0.0f;
            // Ratio of this bubble's size to the largest bubble size, floored at 0.7 but not
            // capped. It drives the camera shake, so a ratio of 1 gives a shake strength of 25.
            float powerMod = Math.Max(0.7f, (bubble.PELRIVIKBubble.Transform2D.Scale.X / Global.MaxBubbleSize.X));

            // The bubble explodes before the check, so in endurance mode a stable bubble still
            // bursts. It then scores nothing, causes no shake and returns false.
            bubble.Explode();
            if (!bubble.Unstable && SaveData.Instance.CurrentGameType == GameType.Endurance)
                return bubbleHit;

            // explosionSize is recorded only when the primary blast scores.
            int partialScore = _GameScene.CheckFishHit(bubble, ref totalFish);
            if (partialScore > 0)
            {
                totalScore += partialScore;
                count++;
                explosionSize = bubble.PELRIVIKBubble.Transform2D.Scale.X;
                _GameScene.AddScore(totalScore, bubble.PELRIVIKBubble.Transform2D.Position);

                bubbleHit = true;
            }
                

            _GameScene.Camera.Shake(1.0f, 15.0f + 10.0f * powerMod);

            int chainCount = 1;
            // Each other active unstable bubble is set off with a delay of 0.125 × k and a factor
            // of 1 + 0.25 × k, where k counts 1, 2, 3 in pool order; the second gets 0.25 and 1.5.
            // Its fish hits are checked immediately, not after the delay.
            if (chainReaction)
            {
                for (int i = 0; i < _Bubbles.Length; i++)
                {
                    if (_Bubbles[i].Active && _Bubbles[i].PELRIVIKBubble.ID != bubble.PELRIVIKBubble.ID
                        && _Bubbles[i].Unstable)
                    {
                        _Bubbles[i].Explode(ChainedBubbleDelay * chainCount, 1.0f + (0.25f * chainCount));
                        chainCount++;

                        partialScore = _GameScene.CheckFishHit(_Bubbles[i], ref totalFish);
                        if (partialScore > 0)
                        {
                            count++;
                            // totalScore is replaced by this blast's score times the running fish
                            // count over all blasts so far. Example: the primary hits 2 fish for
                            // 100, giving totalFish 2; a chained blast hitting 1 fish for 50
                            // raises totalFish to 3 and sets totalScore to 150.
                            totalScore = partialScore * totalFish;
                            _GameScene.AddScore(totalScore, _Bubbles[i].PELRIVIKBubble.Transform2D.Position);

                            bubbleHit = true;
                        }
                    }
                }
            }

            // Receives the last totalScore set, the number of blasts that scored, and the fish
            // total.
            _GameScene.ShowMultiplier(totalScore, count, totalFish, explosionSize);

            return bubbleHit;
        }

        /// <summary>
        /// Explode the first oustanding bubble we find at the given touch point.
        /// </summary>
        /// <param name="touchPosition">Position of touch.</param>
        /// <param name="chainReaction">If true causes all bubbles we touch to explode as well.</param>
        public void ExplodeBubbles(Vector2 touchPosition, bool chainReaction)
        {
            // Only an unstable, active bubble within one bounding width of the touch counts, and
            // the first in index order is exploded.
            int index = -1;

            for (int i = 0; i < _Bubbles.Length; i++)
            {
                float distance = (_Bubbles[i].PELRIVIKBubble.Transform2D.Position - touchPosition).LengthSquared();
                if (distance <= _Bubbles[i].PELRIVIKBubble.BoundingShape.Bounds.Width * _Bubbles[i].PELRIVIKBubble.BoundingShape.Bounds.Width
                    && _Bubbles[i].Unstable && _Bubbles[i].Active)
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
            {
                ExplodeBubble(_Bubbles[index], chainReaction);
            }
        }

        /// <summary>
        /// Prepares a given bubble to fly into the field.
        /// </summary>
        /// <param name="bubble">Bubble to use.</param>
        /// <param name="velocity">Velocity to launch bubble with.</param>
        public void ActivateBubble(Bubble bubble, Vector2 velocity)
        {
            bubble.Activate(velocity);
        }

        /// <summary>
        /// Allow sweeping of sweeping of unstable bubbles.
        /// </summary>
        /// <param name="input">Input state which contains current gesture.</param>
        public void HandleInput(InputState input)
        {
            // Whenever a free-drag sample exists, dragDelta ends up as input.DragDelta.
            Vector2? dragDelta = null;
            if (input.FreeDragSample != null)
            {
                dragDelta = input.FreeDragSample.Value.Delta;
            }

            // Fix for un-dragging bug on fast sweeping.
            if (input.FreeDragSample != null)
                dragDelta = input.DragDelta;
                    

            if (dragDelta != null)
            {
                float closestDistance = int.MaxValue;
                Vector2 direction = dragDelta.Value;

                // With nothing held, this drag sample only selects. Every bubble's Selected flag
                // is cleared and the active bubble nearest the touch is held, which needs
                // TouchPosition to have a value. Sweeping starts with the next sample.
                if (_HeldBubbleIndex == null)
                {
                    for (int i = 0; i < _Bubbles.Length; i++)
                    {
                        _Bubbles[i].Selected = false;

                        if (_Bubbles[i].Active)
                        {
                            float bubbleDistance = (_Bubbles[i].PELRIVIKBubble.Transform2D.Position - input.TouchPosition.Value).LengthSquared();
                            if (bubbleDistance < closestDistance)
                            {
                                _HeldBubbleIndex = i;
                                closestDistance = bubbleDistance;
                            }
                        }
                    }

                    if (_HeldBubbleIndex != null)
                    {
                        // The squared drag length over 3000, capped at 1, sets the sound. Example:
                        // a delta of (30, 40) gives 2500 / 3000 ≈ 0.83, so the volume is 0.83 and
                        // the pitch about 0.2. Small drags stay at volume 0.5.
                        float maxSpeed = 3000.0f;
                        float normalisedSpeed = Math.Min(1.0f, (direction.LengthSquared() / maxSpeed));
                        
                        //SFX
                        // Volume
                        float volume = Math.Max(0.5f, normalisedSpeed);
                        // Pitch moves from -0.3 to 0.3 as the speed rises from 0 to 1.
                        float pitch = -0.3f + 0.6f * normalisedSpeed;
                        _GameScene.PlaySound("BubbleDrag", volume, pitch);
                    }
                }
                else
                {
                    // The held bubble is pushed by four times the drag delta.
                    _Bubbles[_HeldBubbleIndex.Value].Sweep(direction * 4.0f);
                }
            }

            // Releasing the button drops the hold, so the next drag picks a bubble afresh.
            if (!input.LeftMousePressed)
                _HeldBubbleIndex = null;
            
            if (input.DoubleTap)
            {
                if (input.TapSample != null)
                {
                    Vector2 touchPosition = input.TapSample.Value.Position;

                    // Only TapToExplode reacts to double taps here, with chaining turned on.
                    switch (_Interaction)
                    {
                        case BubbleInteraction.TapToExplode:
                            ExplodeBubbles(touchPosition, true);
                            break;
                    }
                }
            }
        }

        public void Update(float dt)
        {
            // Active unstable bubbles are counted after all updates, so the lighting below
            // reflects this frame.
            int activeBubblesCount = 0;
            // Do bubble updates
            for (int i = 0; i < _Bubbles.Length; i++)
            {
                _Bubbles[i].Update(dt);

                if (_Bubbles[i].Active && _Bubbles[i].Unstable)
                    activeBubblesCount++;
            }

            // Bubble screen edge detection
            for (int i = 0; i < _Bubbles.Length; i++)
            {
                if (_Bubbles[i].Active)
                {
                    _Bubbles[i].PELRIVIKLight.Disable();

                    Vector2 bubblePosition = _Bubbles[i].PELRIVIKBubble.Transform2D.Position;
                    float bubbleScale = _Bubbles[i].PELRIVIKBubble.Transform2D.Scale.X;
                    // The radius is half the sprite's source width times scale. Width / 2 is
                    // integer division, so a 65-pixel sprite gives 32 before scaling.
                    float bubbleRadius = (_Bubbles[i].PELRIVIKBubble.Sprite2D.SourceRectangle.Width / 2) * bubbleScale;
                    Vector2 bubbleVelocity = _Bubbles[i].PELRIVIKBubble.PhysicsObject2D.Velocity;

                    // Screen boundary collision detection and response
                    float xMin = bubblePosition.X - bubbleRadius;
                    float xMax = bubblePosition.X + bubbleRadius;
                    float yMin = bubblePosition.Y - bubbleRadius;
                    float yMax = bubblePosition.Y + bubbleRadius;

                    // Each edge pushes the bubble back inside by its overshoot and reverses that
                    // velocity component. Example: width 800, x 790 and radius 20 give xMax 810,
                    // so x becomes 780.
                    if (xMin < 0.0f)
                    {
                        bubblePosition.X += Math.Abs(xMin);
                        bubbleVelocity.X = -bubbleVelocity.X;
                    }

                    if (xMax > PELRIVIKGlobal.Resolution.X)
                    {
                        bubblePosition.X -= (xMax - PELRIVIKGlobal.Resolution.X);
                        bubbleVelocity.X = -bubbleVelocity.X;
                    }

                    if (yMin < 0.0f)
                    {
                        bubblePosition.Y += Math.Abs(yMin);
                        
                        bubbleVelocity.Y = -bubbleVelocity.Y;
                    }

                    if (yMax > PELRIVIKGlobal.Resolution.Y)
                    {
                        bubblePosition.Y -= (yMax - PELRIVIKGlobal.Resolution.Y);
                        bubbleVelocity.Y = -bubbleVelocity.Y;
                    }

                    _Bubbles[i].PELRIVIKBubble.Transform2D.Position = bubblePosition;
                    _Bubbles[i].PELRIVIKBubble.PhysicsObject2D.Velocity = bubbleVelocity;

                    _Bubbles[i].PELRIVIKLight.Disable();
                    // The light shows only while more than one active unstable bubble exists, so a
                    // lone unstable bubble stays unlit.
                    if (activeBubblesCount > 1 && _Bubbles[i].Unstable)
                    {
                        _Bubbles[i].PELRIVIKLight.Enable();
                    }
                    
                }
            }

            if (_SlowTimeCounter > 0.0f)
            {
                _SlowTimeCounter -= dt;
                if (_SlowTimeCounter <= 0.0f)
                {
                    _GameScene.TimeScaling = 1.0f;
                }
            }
        }
    }
}
