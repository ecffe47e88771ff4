using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using Microsoft.Xna.Framework;

namespace JalvoTra.Core
{
    /// <summary>
    /// The player's bubble, one of the pool InteractiveBubbles owns. It is launched (Activate),
    /// swept by the finger (Sweep), grows (Expand), takes in the bubbles that touch it (Join) and
    /// pops (Explode), hitting the fish in its blast through Fish.Hit.
    /// </summary>
    public class Bubble
    {
        #region Fields

        /// <summary>
        /// The tints of the colour glow, indexed by BubbleColour (Neutral has no glow).
        /// </summary>
        private static readonly Vector4[] ColourValues = new Vector4[] { Vector4.One, Color.Red.ToVector4(),
            Color.Green.ToVector4(), Color.Blue.ToVector4(), Color.Yellow.ToVector4() };

        private IGameScene _GameScene;

        private PELRIVIKObject _PELRIVIKBubble;
        private PELRIVIKObject _PELRIVIKLight;
        private PELRIVIKObject _PELRIVIKColour;

        private BubbleColour _Colour;
        private bool _Unstable;

        /// <summary>
        /// Half the width of the "Bubble" region at scale 1.
        /// </summary>
        private float _Radius;
        private float _BlastRadiusMultiplier;
        private float _BlastMultiplier;

        private float _ExplodeTimer;
        private bool _Exploding;

        #endregion

        #region Construction

        public Bubble(IGameScene scene, ResourceManager gameRes, float blastRadiusMultiplier, string id)
        {
            _GameScene = scene;
            _BlastRadiusMultiplier = blastRadiusMultiplier;

            // Built as HookBubble builds its bubble: the "Bubble" region of the "Bubble" texture with
            // a transform controller and a physics body (here of type PhysicsIDS.Bubble, the type the
            // scenes' force matrix makes bubbles repel by, EnduranceGameScene.CreateForceMatrix), and
            // the "Corona" of "Colours" linked beneath it as its light.
            TextureResource texture = gameRes.GetTextureResource("Bubble");
            TextureResource colourTexture = gameRes.GetTextureResource("Colours");
            _PELRIVIKBubble = PELRIVIKObjectFactory.Create2DAnimatedSprite(id, texture, "Bubble", Vector2.Zero, 0, Global.MinBubbleSize);
            _PELRIVIKBubble.DrawLinkedObjectsFirst = true;
            new TransformController2D(_PELRIVIKBubble);
            new Physics2DObject(_PELRIVIKBubble, (int)PhysicsIDS.Bubble);
            // The blast reaches as far as the drawn bubble, measured as InteractiveBubbles measures
            // it for the screen edges (half the source width times the scale).
            _Radius = _PELRIVIKBubble.Sprite2D.GetSize().X / 2f;

            _PELRIVIKLight = PELRIVIKObjectFactory.Create2DAnimatedSprite(id + "Corona", colourTexture, "Corona", Vector2.Zero, 0, Global.CoronaColorScale * Global.MinBubbleSize);
            _PELRIVIKBubble.AddLinkedObject(_PELRIVIKLight);
            // The colour a bubble carries (Octopus2 gives every third one a colour) glows inside it
            // at Global.BubbleColorScale, from the same "Colours" texture.
            _PELRIVIKColour = PELRIVIKObjectFactory.Create2DAnimatedSprite(id + "Colour", colourTexture, "Corona", Vector2.Zero, 0, Global.BubbleColorScale * Global.MinBubbleSize);
            _PELRIVIKBubble.AddLinkedObject(_PELRIVIKColour);

            // The pool starts with every bubble off screen (GetAvailableBubbleIndex hands out
            // disabled bubbles).
            Reset();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Puts the bubble back in the pool as a new one: smallest size, starting mass, stable,
        /// neutral, still and disabled. The callers then place it and call Activate.
        /// </summary>
        public void Reset()
        {
            _PELRIVIKBubble.TransformController2D.StopAllTransforms();
            _PELRIVIKBubble.PhysicsObject2D.Stop();
            _PELRIVIKBubble.Sprite2D.SetTextureRegion("Bubble");
            SetScale(Global.MinBubbleSize, Global.BubbleInitialMass);
            Colour = BubbleColour.Neutral;
            _Unstable = false;
            _BlastMultiplier = 1f;
            _ExplodeTimer = 0f;
            _Exploding = false;
            _PELRIVIKLight.Disable();
            _PELRIVIKBubble.Disable();
        }

        /// <summary>
        /// Shows the bubble and sets it moving. Active is left to the callers: Octopus2 makes the
        /// bubble active only once it has left the tube, FishHunt2BubbleController sets it itself.
        /// </summary>
        public void Activate(Vector2 velocity)
        {
            _PELRIVIKBubble.Enabled = true;
            // An impulse, not the Velocity setter, so a bubble put to sleep by Stop wakes up for the
            // physics components.
            _PELRIVIKBubble.PhysicsObject2D.ApplyImpulse(velocity);
        }

        public void Update(float dt)
        {
            // A chained pop waits its turn (Explode(delay, blastMultiplier)).
            if (_ExplodeTimer > 0f)
            {
                _ExplodeTimer -= dt;
                if (_ExplodeTimer <= 0f)
                {
                    Explode();
                }
            }

            // Once the one-shot pop has played, the bubble goes back to the pool.
            if (_Exploding && !_PELRIVIKBubble.Sprite2D.AnimationComponent.Animated)
            {
                _Exploding = false;
                _PELRIVIKBubble.Disable();
            }
        }

        /// <summary>
        /// Grows the bubble; growth stops at Global.MaxBubbleSize.
        /// </summary>
        public void Expand(Vector2 amount)
        {
            SetScale(Vector2.Min(_PELRIVIKBubble.Transform2D.Scale + amount, Global.MaxBubbleSize));
        }

        /// <summary>
        /// Pops the bubble. As FloatingBubble and HookBubble do, it is made inactive at once, so it
        /// takes no more joins, sweeps or hits while the "BubblePop" region plays "Explode". Its size,
        /// colour and stability stay, since the callers work out its blast after this call
        /// (InteractiveBubbles.ExplodeBubble).
        /// </summary>
        public void Explode()
        {
            _PELRIVIKBubble.Active = false;
            _PELRIVIKBubble.PhysicsObject2D.Stop();
            _PELRIVIKBubble.Sprite2D.SetTextureRegion("BubblePop");
            _PELRIVIKBubble.Sprite2D.AnimationComponent.SetAnimation("Explode");
            _PELRIVIKLight.Disable();
            _ExplodeTimer = 0f;
            _Exploding = true;
            _GameScene.PlaySound("BubblePop");
        }

        /// <summary>
        /// A pop in a chain (InteractiveBubbles.ExplodeBubble): the blast grows by blastMultiplier at
        /// once, because the fish are hit straight after this call, and the bubble pops after delay.
        /// It leaves play now, so the chain does not set it off twice.
        /// </summary>
        public void Explode(float delay, float blastMultiplier)
        {
            _BlastMultiplier = blastMultiplier;
            _PELRIVIKBubble.Active = false;
            _ExplodeTimer = delay;
        }

        /// <summary>
        /// This bubble joins onto other (InteractiveBubbles.JoinBubbles: "B joins onto A"), when the
        /// physics finds two active bubbles touching (AttractRepelComponent's join distance, routed
        /// by EnduranceGameScene). Other grows by Global.BubbleIncrement, takes this bubble's mass
        /// and, if it has none, its colour, and becomes unstable: only joined bubbles are armed, so
        /// in Endurance only they score, glow, chain and scare fish, and Grubbers burst the others.
        /// This bubble leaves the screen.
        /// </summary>
        public void Join(Bubble other)
        {
            other.Expand(new Vector2(Global.BubbleIncrement));
            other.PELRIVIKBubble.PhysicsObject2D.Mass += _PELRIVIKBubble.PhysicsObject2D.Mass;
            if (other.Colour == BubbleColour.Neutral)
            {
                other.Colour = _Colour;
            }
            other._Unstable = true;
            _PELRIVIKBubble.Disable();
        }

        /// <summary>
        /// Pushes the bubble the finger holds: each frame's drag (already amplified by
        /// InteractiveBubbles) is added to its velocity, and the scene's drag slows it again.
        /// </summary>
        public void Sweep(Vector2 direction)
        {
            _PELRIVIKBubble.PhysicsObject2D.ApplyImpulse(direction, true);
        }

        /// <summary>
        /// Sizes the bubble and its glows; the bounds follow, since the callers measure taps and
        /// touches by them.
        /// </summary>
        public void SetScale(Vector2 scale)
        {
            _PELRIVIKBubble.Transform2D.Scale = scale;
            _PELRIVIKBubble.RecalculateBoundingShape();
            _PELRIVIKLight.Transform2D.Scale = Global.CoronaColorScale * scale;
            _PELRIVIKColour.Transform2D.Scale = Global.BubbleColorScale * scale;
        }

        public void SetScale(Vector2 scale, float mass)
        {
            SetScale(scale);
            _PELRIVIKBubble.PhysicsObject2D.Mass = mass;
        }

        #endregion

        #region Properties

        public PELRIVIKObject PELRIVIKBubble
        {
            get { return _PELRIVIKBubble; }
        }

        public PELRIVIKObject PELRIVIKLight
        {
            get { return _PELRIVIKLight; }
        }

        /// <summary>
        /// The bubble's physics activity, as FloatingBubble's Active is.
        /// </summary>
        public bool Active
        {
            get { return _PELRIVIKBubble.Active; }
            set { _PELRIVIKBubble.Active = value; }
        }

        public bool Unstable
        {
            get { return _Unstable; }
        }

        public bool Selected { get; set; }

        public BubbleColour Colour
        {
            get { return _Colour; }
            set
            {
                _Colour = value;
                _PELRIVIKColour.Sprite2D.ComponentColor = ColourValues[(int)_Colour];
                _PELRIVIKColour.Enabled = _Colour != BubbleColour.Neutral;
            }
        }

        /// <summary>
        /// The drawn radius times the scene's blastRadiusMultiplier, and times the growth a chain
        /// gives (Explode(delay, blastMultiplier)).
        /// </summary>
        public float BlastRadius
        {
            get { return _Radius * _PELRIVIKBubble.Transform2D.Scale.X * _BlastRadiusMultiplier * _BlastMultiplier; }
        }

        /// <summary>
        /// GameData.BaseBlastPower for a bubble of Global.MinBubbleSize, and as much again for every
        /// such size it has grown by.
        /// </summary>
        public float BlastPower
        {
            get { return GameData.Instance.BaseBlastPower * _PELRIVIKBubble.Transform2D.Scale.X / Global.MinBubbleSize.X; }
        }

        public Vector2 BasePosition { get; set; }

        public bool AttachedToOctopus { get; set; }

        public float Arc { get; set; }

        public float ProjectionTime { get; set; }

        public int ProjectionDir { get; set; }

        public float ProjectionMultiplier { get; set; }

        public float ProjectionTimer { get; set; }

        #endregion
    }
}
