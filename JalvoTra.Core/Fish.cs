using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace JalvoTra.Core
{
    /// <summary>
    /// Class to represent an on-screen fish
    /// </summary>
    public class Fish
    {
        #region Constants

        /// <summary>
        /// Number of health units changed per second
        /// </summary>
        private const int HealthUnitsPerSecond = 100;

        #endregion

        #region Private members

        /// <summary>
        /// Unique ID for this fish
        /// </summary>
        private string _ID = null;

        /// <summary>
        /// ID to use for fish's physics object
        /// </summary>
        private PhysicsIDS _PhysicsID;

        /// <summary>
        /// Square of radius for applying force to nearby fish
        /// </summary>
        private float _SquareForceRadius;
        
        /// <summary>
        /// Refrernce to current game scene
        /// </summary>
        private IGameScene _GameScene = null;

        /// <summary>
        /// Fish control reference
        /// </summary>
        private IFishControl _FishControl = null;

        /// <summary>
        /// Reference to resource manager
        /// </summary>
        private ResourceManager _Resource = null;
        
        /// <summary>
        /// Reference to PELRIVIK object for fish
        /// </summary>
        private PELRIVIKObject _PELRIVIKFish = null;

        /// <summary>
        /// Flag to use state icons (slower)
        /// </summary>
        private bool _UseStateIcons = false;

        /// <summary>
        /// Reference to PELRIVIK icon for fish state
        /// </summary>
        private PELRIVIKObject _PELRIVIKStateIcon = null;
        
        /// <summary>
        /// Base health for fish
        /// </summary>
        private float _BaseHealth;

        /// <summary>
        /// Flag to activate fish
        /// </summary>
        private bool _Active = false;

        /// <summary>
        /// Flag to stop fish
        /// </summary>
        private bool _Stopped = false;

        /// <summary>
        /// Fish definition
        /// </summary>
        private FishDefinition _Definition;

        /// <summary>
        /// Fish behaviour dictionary
        /// </summary>
        private Dictionary<FishBehaviour, IFishBehaviour> _Behaviours = null;

        /// <summary>
        /// Fish state to implement
        /// </summary>
        private FishBehaviour _ImplementedBehaviours;

        /// <summary>
        /// Current fish state
        /// </summary>
        private IFishBehaviour _CurrentBehaviour = null;

        /// <summary>
        /// Fish health amount
        /// </summary>
        private float _Health = 0.0f;

        /// <summary>
        /// Fish target health amount
        /// </summary>
        private float _TargetHealth = 0.0f;

        /// <summary>
        /// Fish start health level when health target changes
        /// </summary>
        private float _StartHealthLevel = 0.0f;

        /// <summary>
        /// Length of time until health target is reached
        /// </summary>
        private float _HealthTargetTime;

        /// <summary>
        /// Timer to check progress towards health target
        /// </summary>
        private float _HealthTargetTimer = 0.0f;

        /// <summary>
        /// Current health in unit amount
        /// </summary>
        private float _UnitHealth;

        /// <summary>
        /// Fish's pollution timer
        /// </summary>
        private float _PollutionTimer = 0.0f;

        /// <summary>
        /// Fish's inflation timer
        /// </summary>
        private float _InflationTimer = 0.0f;

        /// <summary>
        /// Target to move towards
        /// </summary>
        private PELRIVIKObject _PELRIVIKTarget = null;

        /// <summary>
        /// Target to move towards
        /// </summary>
        private Vector2? _Target = null;

        /// <summary>
        /// Flag to indicate whether target just set
        /// </summary>
        private bool _NewTarget = false;

        /// <summary>
        /// Velocity multipler for this fish
        /// </summary>
        private float _VelocityMultiplier;

        /// <summary>
        /// Flag to scale impulso based on distance from target
        /// </summary>
        private bool _UseProximityScaling = false;

        /// <summary>
        /// Distance squared to target to recognize target reached
        /// </summary>
        private float _TargetReachedDistanceSq = 0.0f;

        /// <summary>
        /// Flag to indicate whether target reached
        /// </summary>
        private bool _TargetReached = false;

        /// <summary>
        /// Minimum impulse multiplier
        /// </summary>
        private float _MinVelocityImpulseMultiplier = 0.5f;

        /// <summary>
        /// Maximum impulse multiplier
        /// </summary>
        private float _MaxVelocityImpulseMultiplier = 1.0f;

        /// <summary>
        /// Blast hit multiplier for this fish
        /// </summary>
        private float _HitTimeMultiplier = 3.0f;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="gameScene">Reference to game scene</param>
        /// <param name="fishControl">Refernce to fish control</param>
        /// <param name="ID">Unique ID for this fish</param>
        /// <param name="definition">Fish definition</param>
        /// <param name="physicsID">Physics ID</param>
        /// <param name="squareForceRadius">Square of force radius for nearby fish</param>
        /// <param name="resource">Reference to resource manager</param>
        public Fish(IGameScene gameScene, IFishControl fishControl, string ID,
            FishDefinition definition, PhysicsIDS physicsID, float squareForceRadius, 
            ResourceManager resource)
            : this(gameScene, fishControl, ID, definition, physicsID, squareForceRadius, 
            resource, false)
        {
        }

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="gameScene">Reference to game scene</param>
        /// <param name="fishControl">Refernce to fish control</param>
        /// <param name="ID">Unique ID for this fish</param>
        /// <param name="definition">Fish definition</param>
        /// <param name="physicsID">Physics ID</param>
        /// <param name="squareForceRadius">Square of force radius for nearby fish</param>
        /// <param name="resource">Reference to resource manager</param>
        /// <param name="idleOnly">Flag to set fish to idle only</param>
        public Fish(IGameScene gameScene, IFishControl fishControl, string ID, 
            FishDefinition definition, PhysicsIDS physicsID, float squareForceRadius,
            ResourceManager resource, bool idleOnly)
            : this(gameScene, fishControl, ID, definition, physicsID, squareForceRadius, 
            resource, idleOnly, null)
        {
        }

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="gameScene">Reference to game scene</param>
        /// <param name="fishControl">Refernce to fish control</param>
        /// <param name="ID">Unique ID for this fish</param>
        /// <param name="definition">Fish definition</param>
        /// <param name="physicsID">Physics ID</param>
        /// <param name="squareForceRadius">Square of force radius for nearby fish</param>
        /// <param name="resource">Reference to resource manager</param>
        /// <param name="idleOnly">Flag to set fish to idle only</param>
        /// <param name="iconTexture">Icon texture resource</param>
        public Fish(IGameScene gameScene, IFishControl fishControl, string ID,
            FishDefinition definition, PhysicsIDS physicsID, float squareForceRadius, 
            ResourceManager resource, bool idleOnly, TextureResource iconTexture)
        {
            // Set refs
            _GameScene = gameScene;
            _FishControl = fishControl;

            // Set fish fields
            _ID = ID;
            _PhysicsID = physicsID;
            _SquareForceRadius = squareForceRadius;
            _Definition = definition;
            _Resource = resource;
            _UseStateIcons = iconTexture != null;

            // Calculate base health
            float extraHealth = 1.0f;
            // A level multiplier of zero or less is treated as "no change" and leaves the base
            // health as the definition's value.
            if (LevelData.Instance.HealthMultiplier > 0.0f)
                extraHealth = LevelData.Instance.HealthMultiplier;
            _BaseHealth = _Definition.Health * extraHealth;

            // Assemble
            Assemble(iconTexture);

            // Create behaviours
            _Behaviours = new Dictionary<FishBehaviour, IFishBehaviour>();
            // Every enum value gets a key, which may be null, so that indexing in ChangeBehaviour
            // never throws for a defined value.
            List<string> names = ReflectionHelper.GetNames(typeof(FishBehaviour));
            for (int index = 0; index < names.Count; index++)
            {
                FishBehaviour behaviour = (FishBehaviour)Enum.Parse(typeof(FishBehaviour), 
                    names[index], true);
                _Behaviours.Add(behaviour, null);
            }

            // Implement states
            FishBehaviour allBehaviours = FishBehaviour.Idle | _Definition.Behaviours;
            AddStateImplementations(allBehaviours);

            // Check for idle only
            if (idleOnly)
                _ImplementedBehaviours = FishBehaviour.Idle;

            // Reset and disable
            Reset();
            _PollutionTimer = _Definition.PollutionTime;
            // New fish start disabled and pooled until Enable is called.
            Disable();

            // Flag as avaialble
            Available = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get unique ID
        /// </summary>
        public string ID
        {
            get
            {
                return _ID;
            }
        }
        
        /// <summary>
        /// Get reference to game scene
        /// </summary>
        public IGameScene GameScene
        {
            get
            {
                return _GameScene;
            }
        }

        /// <summary>
        /// Get reference to fish control
        /// </summary>
        public IFishControl FishControl
        {
            get
            {
                return _FishControl;
            }
        }

        /// <summary>
        /// Get reference to PELRIVIK fish object
        /// </summary>
        public PELRIVIKObject PELRIVIKFish
        {
            get
            {
                return _PELRIVIKFish;
            }
        }

        /// <summary>
        /// Get/set flag to use state icons (slower)
        /// </summary>
        public bool UseStateIcons
        {
            get
            {
                return _UseStateIcons;
            }
            set
            {
                // Icons can only be turned on for a fish built with an icon texture; turning
                // them off hides an existing icon.
                _UseStateIcons = value && (_PELRIVIKStateIcon != null);
                if (!_UseStateIcons && (_PELRIVIKStateIcon != null))
                    _PELRIVIKStateIcon.Disable();
            }
        }

        /// <summary>
        /// Get/set base size
        /// </summary>
        public Vector2 BaseSize { get; set; }

        /// <summary>
        /// Get/set whether fish active
        /// </summary>
        public bool Active
        {
            get
            {
                return _Active;
            }
            set
            {
                _Active = value;
            }
        }

        /// <summary>
        /// Get/set whether to set target when inactive
        /// </summary>
        public bool TargetWhenInactive { get; set; }

        /// <summary>
        /// Get/set whether fish stopped
        /// </summary>
        public bool Stopped
        {
            get
            {
                return _Stopped;
            }
            set
            {
                // Stopping also halts physics; un-stopping leaves velocity alone.
                if (value)
                    _PELRIVIKFish.PhysicsObject2D.Stop();
                _Stopped = value;
            }
        }

        /// <summary>
        /// Get/set flag to avoid pollution
        /// </summary>
        public bool NoPollution { get; set; }

        /// <summary>
        /// Get/set available flag (suitabe for re-use)
        /// </summary>
        public bool Available { get; set; }

        /// <summary>
        /// Get fish definition
        /// </summary>
        public FishDefinition Definition
        {
            get
            {
                return _Definition;
            }
        }

        /// <summary>
        /// Get/set implemented states
        /// </summary>
        public FishBehaviour ImplementedStates
        {
            get
            {
                return _ImplementedBehaviours;
            }
            set
            {
                _ImplementedBehaviours = value;
                // Clearing to None drops the current behaviour, and ChangeBehaviour then stays a
                // no-op.
                if (_ImplementedBehaviours == FishBehaviour.None)
                    _CurrentBehaviour = null;
            }
        }

        /// <summary>
        /// Get current fish state
        /// </summary>
        public IFishBehaviour CurrentBehaviour
        {
            get
            {
                return _CurrentBehaviour;
            }
        }

        /// <summary>
        /// Get/set current health
        /// </summary>
        public float Health
        {
            get
            {
                return _Health;
            }
            private set
            {
                // Set health
                _Health = value;

                // Calculate unit health
                _UnitHealth = _Health / _BaseHealth;

                // Reset scale
                SetScale();
            }
        }

        /// <summary>
        /// Get/set whether to use reverse scaling
        /// </summary>
        public bool UseReverseScaling { get; set; }

        /// <summary>
        /// Get target health
        /// </summary>
        public float TargetHealth
        {
            get
            {
                return _TargetHealth;
            }
        }

        /// <summary>
        /// get/set health as unit amount
        /// </summary>
        public float UnitHealth
        {
            get
            {
                return _UnitHealth;
            }
            set
            {
                // Set unit health
                _UnitHealth = value;

                // Calculate health
                _Health = _BaseHealth * _UnitHealth;
                _TargetHealth = _Health;

                // Reset scale
                SetScale();
            }
        }

        /// <summary>
        /// Get/set flag to boom immediately
        /// </summary>
        public bool ImmediateBoom { get; set; }

        /// <summary>
        /// Get target
        /// </summary>
        public Vector2? Target
        {
            get
            {
                return _Target;
            }
        }

        /// <summary>
        /// Get/set flag to not reset target
        /// </summary>
        public bool NoTargetReset { get; set; }

        /// <summary>
        /// Get flag to indicate if target set
        /// </summary>
        public bool TargetSet
        {
            get
            {
                return _Target.HasValue;
            }
        }

        /// <summary>
        /// Get whether target reached
        /// </summary>
        public bool TargetReached
        {
            get
            {
                return _TargetReached;
            }
        }

        /// <summary>
        /// Get/set minimum velocity impulse multiplier
        /// </summary>
        public float MinVelocityImpulseMultiplier
        {
            get
            {
                return _MinVelocityImpulseMultiplier;
            }
            set
            {
                _MinVelocityImpulseMultiplier = value;
            }
        }

        /// <summary>
        /// Get/set maximum velocity impulse condition
        /// </summary>
        public float MaxVelocityImpulseMultiplier
        {
            get
            {
                return _MaxVelocityImpulseMultiplier;
            }
            set
            {
                _MaxVelocityImpulseMultiplier = value;
            }
        }

        /// <summary>
        /// Get/set flag to disallow splitting
        /// </summary>
        public bool DisallowSplit { get; set; }

        /// <summary>
        /// Get/set flag to indicate whether a swarm spawn
        /// </summary>
        public bool IsSwarmerSpawn { get; set; }

        /// <summary>
        /// Get/set flag to indicate no reset of AvailableToFalse
        /// </summary>
        public bool NoAvailableReset { get; set; }

        /// <summary>
        /// Get/set flag to indicate display only
        /// </summary>
        public bool DisplayOnly { get; set; }

        /// <summary>
        /// Get/set flag to indicate often usage
        /// </summary>
        public bool AlwaysUpdate { get; set; }

        /// <summary>
        /// Get/set flag to indicate no blast on hit
        /// </summary>
        public bool NoBlastOnHit { get; set; }

        /// <summary>
        /// Get/set hit time multiplier
        /// </summary>
        public float HitTimeMultiplier
        {
            get
            {
                return _HitTimeMultiplier;
            }
            set
            {
                _HitTimeMultiplier = value;
            }
        }

        /// <summary>
        /// Get/set extra data
        /// </summary>
        public float[] ExtraData { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Method to assemble internal objects
        /// </summary>
        /// <param name="iconTexture">Icon texture resource</param>
        void Assemble(TextureResource iconTexture)
        {
            // Get fish texture resource
            string textureID = _Definition.TextureID;
            TextureResource textureResource = _Resource.GetTextureResource(textureID);

            // Create 2D animated sprite
            _PELRIVIKFish = PELRIVIKObjectFactory.Create2DAnimatedSprite(_ID, textureResource,
                _Definition.RegionID, Vector2.Zero, 0.0f, Vector2.One);

            // Create transform controller
            new TransformController2D(_PELRIVIKFish);

            // Create physics object
            Physics2DObject physicsObject = new Physics2DObject(_PELRIVIKFish, (int)_PhysicsID);
            physicsObject.UseHeadingRotation = true;
            physicsObject.HeadingLerpFactor = 0.1f;
            // The maximum speed grows with the square of the impulse. Example: an impulse of 10
            // allows up to 400.
            physicsObject.MaxVelocity = _Definition.VelocityImpulse * _Definition.VelocityImpulse
                * 4.0f;
            physicsObject.LinkVelocityToFPS = true;
            physicsObject.ExclusionRadius = 30.0f;
            physicsObject.Mass = 5000.0f;
            physicsObject.Resting = true;

            // Check for state icons
            if (_UseStateIcons)
            {
                // Create state icon
                _PELRIVIKStateIcon = PELRIVIKObjectFactory.Create2DLinkedSprite(_PELRIVIKFish, _ID + "_StateIcon",
                    iconTexture, "Happy", Vector2.Zero, 0.0f, new Vector2(0.5f, 0.5f),
                    new Vector4(1.0f, 1.0f, 1.0f, 0.75f));
                _PELRIVIKStateIcon.Transform2D.RelativeOffset = new Vector2(0, 0);
            }

            // Check for null state icon
            if (_PELRIVIKStateIcon != null)
                _PELRIVIKStateIcon.Disable();

            // Reset position
            ResetPosition();

            // Get base size
            BaseSize = new Vector2(_PELRIVIKFish.BoundingShape.Bounds.Width +
                _PELRIVIKFish.BoundingShape.Bounds.X, _PELRIVIKFish.BoundingShape.Bounds.Height +
                _PELRIVIKFish.BoundingShape.Bounds.Y);
        }

        /// <summary>
        /// Method to set scale of object
        /// </summary>
        void SetScale()
        {
            // Calculate unit scale
            float unitScale = 1.0f;
            if (!UseReverseScaling)
            {
                // Normal scaling is linear from MinScale.X at zero health up to 1 at full health.
                // Example: MinScale 0.4 at half health gives 0.4 + 0.6 * 0.5 = 0.7.
                unitScale = _Definition.MinScale.X + (1.0f - _Definition.MinScale.X) *
                    _UnitHealth;
            }
            else
            {
                // Reverse scaling grows the fish as health drops below 1; unit health is floored
                // at 0.05, so the scale tops out at 2.5. Example: 0.25 health gives 0.5.
                if (_UnitHealth >= 1.0f)
                    unitScale = _UnitHealth;
                else
                    unitScale = 0.125f / Math.Max(0.05f, _UnitHealth);
            }

            // Set scale
            _PELRIVIKFish.Transform2D.Scale = new Vector2(unitScale, unitScale);
            _PELRIVIKFish.RecalculateBoundingShape();
        }

        /// <summary>
        /// Method to add state implementations from bitmask values
        /// </summary>
        /// <param name="behaviour">Bitwise combination of fish behaviour</param>
        void AddStateImplementations(FishBehaviour behaviour)
        {
            // Idle
            if ((behaviour & FishBehaviour.Idle) == FishBehaviour.Idle)
            {
                _Behaviours[FishBehaviour.Idle] = new FBIdle(this);
                // Only the Idle branch sets the current behaviour. ChangeBehaviour does nothing
                // while it is null, so Idle has to be implemented first.
                _CurrentBehaviour = _Behaviours[FishBehaviour.Idle];
            }

            // Burst bubbles
            if ((behaviour & FishBehaviour.BurstBubbles) == FishBehaviour.BurstBubbles)
                _Behaviours[FishBehaviour.BurstBubbles] = new FBBurstBubble(this);

            // Idle curious
            if ((behaviour & FishBehaviour.Curious) == FishBehaviour.Curious)
                _Behaviours[FishBehaviour.Curious] = new FBIdleCurious(this);

            // Combine
            if ((behaviour & FishBehaviour.Combine) == FishBehaviour.Combine)
                _Behaviours[FishBehaviour.Combine] = new FBCombine(this);

            // Boom
            if ((behaviour & FishBehaviour.Boom) == FishBehaviour.Boom)
                _Behaviours[FishBehaviour.Boom] = new FBBoom(this);

            // Clean pollution
            if ((behaviour & FishBehaviour.CleanPollution) == FishBehaviour.CleanPollution)
                _Behaviours[FishBehaviour.CleanPollution] = new FBCleanPollution(this);

            // Avoid bubbles when health low
            if ((behaviour & FishBehaviour.AvoidBubblesWhenHealthLow) == 
                FishBehaviour.AvoidBubblesWhenHealthLow)
                _Behaviours[FishBehaviour.AvoidBubblesWhenHealthLow] = new FBAvoidBubbles(this);

            // Save version
            _ImplementedBehaviours = behaviour;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Method to disable fish
        /// </summary>
        public void Disable()
        {
            // Disable object
            _PELRIVIKFish.Disable();
            _Active = false;
            _Stopped = true;
            // Swarm spawns and fish marked NoAvailableReset are not returned to the pool here.
            if (!NoAvailableReset && !IsSwarmerSpawn)
                Available = true; // Flag for re-use
        }

        /// <summary>
        /// Method to enable fish
        /// </summary>
        public void Enable()
        {
            // Enable object
            _PELRIVIKFish.Enable();
            _Active = true;
            _Stopped = false;
            DisplayOnly = false;
            Available = false; // Flag not for re-use
        }

        /// <summary>
        /// Method to scale minimum velocity impulse
        /// </summary>
        /// <param name="scale">Scale</param>
        public void ScaleMinVelocityImpulse(float scale)
        {
            // This changes the shared definition object, so every fish using it is affected and
            // repeated calls compound.
            _Definition.MinVelocityImpulse = _Definition.MinVelocityImpulse * scale;
        }

        /// <summary>
        /// Method to reset this object
        /// </summary>
        public void Reset()
        {
            // Stop all transform
            _PELRIVIKFish.TransformController2D.StopScaleTransform();
            _PELRIVIKFish.TransformController2D.StopColorTransform();
            _PELRIVIKFish.TransformController2D.StopShaking();
            _PELRIVIKFish.TransformController2D.StopRotation();

            // Reset color and other transform
            _PELRIVIKFish.Sprite2D.ComponentColor = Vector4.One;
            _PELRIVIKFish.PhysicsObject2D.UseRotationalVelocity = 0.0f;
            _PELRIVIKFish.PhysicsObject2D.UseHeadingRotation = true;
            _PELRIVIKFish.PhysicsObject2D.Stop();

            // Health levels
            Health = (_BaseHealth * _Definition.InitialHealthUnit);
            _TargetHealth = Health;

            // Reset scale
            SetScale();

            // Flag as non-stopped
            _Stopped = false;

            // Change behaviour
            ChangeBehaviour(FishBehaviour.Idle);
        }

        /// <summary>
        /// Method to reset position of object
        /// </summary>
        public void ResetPosition()
        {
            // Calculate position
            _PELRIVIKFish.RecalculateBoundingShape();
            Rectangle collisionRect = _PELRIVIKFish.BoundingShape.Bounds;
            Vector2 position = new Vector2(-(collisionRect.Width - 1),
                RandomHelper.NextFloat(0, PELRIVIKGlobal.Resolution.Y));
            // A roughly even random choice spawns the fish just past the left or the right edge.
            if (RandomHelper.NextInt(100) > 50)
            {
                position.X = PELRIVIKGlobal.Resolution.X + (collisionRect.Width - 1);
            }

            // Reset position
            _PELRIVIKFish.Transform2D.Position = position;

            // Health levels
            Health = (_BaseHealth * _Definition.InitialHealthUnit);
            _TargetHealth = Health;

            // Reset scale
            SetScale();
        }

        /// <summary>
        /// Method to get screen bounds as a restricted rectangle
        /// </summary>
        /// <returns>Rectangle</returns>
        public Rectangle GetScreenBounds()
        {
            // Calculate bounds
            _PELRIVIKFish.RecalculateBoundingShape();
            Rectangle objectBounds = _PELRIVIKFish.BoundingShape.Bounds;
            // This is used as a rectangle inset by the fish size on the top and left; the width
            // and height are the screen size minus the fish size.
            return new Rectangle(objectBounds.Width, objectBounds.Height, 
                PELRIVIKGlobal.Resolution.X - objectBounds.Width, 
                PELRIVIKGlobal.Resolution.Y - objectBounds.Height);
        }

        /// <summary>
        /// Method to determine whether fish is out of screen bounds based on its current
        /// position and velocity
        /// </summary>
        /// <returns>True if out of bounds</returns>
        public bool OutOfBounds()
        {
            return OutOfBounds(false);
        }

        /// <summary>
        /// Method to determine whether fish is out of screen bounds based on its current
        /// position and velocity
        /// </summary>
        /// <param name="ignoreTop">Ignore out of bounds top</param>
        /// <returns>True if out of bounds</returns>
        public bool OutOfBounds(bool ignoreTop)
        {
            // Get velocity
            Vector2 velocity = _PELRIVIKFish.PhysicsObject2D.Velocity;
            // A still fish is never out of bounds, even when it is off screen.
            if ((velocity.X == 0) && (velocity.Y == 0))
                return false;

            // Get bounding shape position bounds
            Rectangle bounds = _PELRIVIKFish.BoundingShape.PositionBounds;

            // Test out of bounds
            if (ignoreTop)
            {
                if (((bounds.Right < 0) && (velocity.X < 0)) ||
                        ((bounds.Left > PELRIVIKGlobal.Resolution.X) && (velocity.X > 0)) ||
                        ((bounds.Top > PELRIVIKGlobal.Resolution.Y) && (velocity.Y > 0)))
                    return true;
            }
            else
            {
                if (((bounds.Right < 0) && (velocity.X < 0)) ||
                    ((bounds.Left > PELRIVIKGlobal.Resolution.X) && (velocity.X > 0)) ||
                        ((bounds.Bottom < 0) && (velocity.Y < 0)) ||
                        ((bounds.Top > PELRIVIKGlobal.Resolution.Y) && (velocity.Y > 0)))
                    return true;
            }

            // Otherwise in bounds
            return false;
        }

        /// <summary>
        /// Method to set the movement target for this fish
        /// </summary>
        /// <param name="target">Target position</param>
        /// <param name="velocityMultiplier">Velocity multiplier</param>
        /// <param name="useProximityScaling">Use proximity scaling for velocity</param>
        /// <param name="targetReachedDistanceSq">Distance squared for target reached</param>
        public void SetTarget(Vector2 target, float velocityMultiplier, 
            bool useProximityScaling, float targetReachedDistanceSq)
        {
            // A live object target takes priority; point targets are ignored until
            // RemoveTargetPELRIVIKObject clears it.
            if (_PELRIVIKTarget != null)
                return;
            // The impulse is forced only when the target actually changes. Resetting the same
            // point each frame does not re-kick the fish.
            _NewTarget = ((_Target == null) || (_Target.Value != target));
            _Target = target;
            _VelocityMultiplier = velocityMultiplier;
            _UseProximityScaling = useProximityScaling;
            _TargetReachedDistanceSq = targetReachedDistanceSq;
            _TargetReached = false;
        }

        /// <summary>
        /// Method to set the movement target for this fish using an PELRIVIK object
        /// </summary>
        /// <param name="target">PELRIVIK target object</param>
        public void SetTargetPELRIVIKObject(PELRIVIKObject target)
        {
            // An active current target is kept if it is nearer than the new one. With several
            // foods in CheckFoodTargets, this leaves the closest one chosen.
            if (_PELRIVIKTarget != null)
            {
                if (_PELRIVIKTarget.Active)
                {
                    // Get distances
                    Vector2 dist1 = _PELRIVIKTarget.Transform2D.Position -
                        _PELRIVIKFish.Transform2D.Position;
                    float squareDist1 = dist1.LengthSquared();
                    Vector2 dist2 = target.Transform2D.Position -
                        _PELRIVIKFish.Transform2D.Position;
                    if (squareDist1 < dist2.LengthSquared())
                        return;
                }
            }

            _PELRIVIKTarget = target;

            // Set default data
            _UseProximityScaling = true;
            // Food targets use fixed steering: proximity scaling, a reach distance of 10 px (100
            // squared) and triple speed.
            _TargetReachedDistanceSq = 100.0f;
            _VelocityMultiplier = 3.0f;
        }

        /// <summary>
        /// Method to clear PELRIVIK object target if equal
        /// </summary>
        /// <param name="target">Object to clear</param>
        public void RemoveTargetPELRIVIKObject(PELRIVIKObject target)
        {
            if (_PELRIVIKTarget == target)
            {
                _PELRIVIKTarget = null;
                _VelocityMultiplier = 1.0f;
            }
        }

        /// <summary>
        /// Method to reset the target of this fish
        /// </summary>
        public void ResetTarget()
        {
            _TargetReached = false;
            _Target = null;
        }

        /// <summary>
        /// Method to check for and set closest food target
        /// </summary>
        /// <param name="food">Array of food items</param>
        public void CheckFoodTargets(PELRIVIKObject[] food)
        {
            for (int index = 0; index < food.Length; index++)
            {
                // Each enabled food item is offered in turn; SetTargetPELRIVIKObject keeps only the
                // nearest active one.
                if ((food[index] != null) && food[index].Enabled)
                {
                    SetTargetPELRIVIKObject(food[index]);
                }
            }
        }

        /// <summary>
        /// Method to process a bubble hit
        /// </summary>
        /// <param name="bubble">Bubble to test</param>
        /// <returns>Returns amout of bubble power applied to fish</returns>
        public float Hit(Bubble bubble)
        {
            // No multiplier
            return Hit(bubble, 1.0f);
        }

        /// <summary>
        /// Method to process a bubble hit
        /// </summary>
        /// <param name="bubble">Bubble to test</param>
        /// <param name="hitPowerMultiplier">Blast power multiplier to apply</param>
        /// <returns>Returns amout of bubble power applied to fish</returns>
        public float Hit(Bubble bubble, float hitPowerMultiplier)
        {
            return Hit(bubble, hitPowerMultiplier, false);
        }

        /// <summary>
        /// Method to process a bubble hit
        /// </summary>
        /// <param name="bubble">Bubble to test</param>
        /// <param name="hitPowerMultiplier">Blast power multiplier to apply</param>
        /// <param name="noDamage">No damage to be done - used for collision testing</param>
        /// <returns>Returns amout of bubble power applied to fish</returns>
        public float Hit(Bubble bubble, float hitPowerMultiplier, bool noDamage)
        {
            // Get details
            Vector2 blastCentre = bubble.PELRIVIKBubble.Transform2D.Position;
            float blastRadius = bubble.BlastRadius;
            return Hit(blastCentre, blastRadius, bubble.BlastPower, bubble.Colour,
                hitPowerMultiplier, noDamage);
        }
        
        /// <summary>
        /// Method to process a fish hit
        /// </summary>
        /// <param name="blastCentre">Centre of blast</param>
        /// <param name="blastRadius">Radius of blast</param>
        /// <param name="blastPower">Blast power</param>
        /// <param name="colour">Bubble colour</param>
        /// <param name="hitPowerMultiplier">Blast power multiplier to apply</param>
        /// <param name="noDamage">No damage to be done - used for collision testing</param>
        /// <returns>Returns amout of bubble power applied to fish</returns>
        public float Hit(Vector2 blastCentre, float blastRadius, float blastPower,
            BubbleColour colour, float hitPowerMultiplier, bool noDamage)
        {
            // Check active
            if (!_PELRIVIKFish.Active || (_TargetHealth <= 0.0f))
                return 0.0f;

            // Process hit
            float powerApplied = 0.0f;
            Vector2 distance = _PELRIVIKFish.Transform2D.Position - blastCentre;
            // When the fish sits exactly at the blast centre, a random small offset is used so
            // Normalize below has a nonzero vector to work with.
            if (distance.X == 0 && distance.Y == 0)
            {
                distance = new Vector2(RandomHelper.NextFloat(-8, 8), -2);
            }
            float squareDistance = distance.LengthSquared();
            // The test adds the squared radii rather than squaring their sum. Example: blast 30
            // and fish 20 give 900 + 400 = 1300, so the reach is about 36, not 50.
            float squareRadius = (blastRadius * blastRadius) + 
                (_PELRIVIKFish.BoundingShape.Radius * _PELRIVIKFish.BoundingShape.Radius);
            if (squareDistance <= squareRadius)
            {
                // Apply impulse
                if (! NoBlastOnHit)
                {
                    distance.Normalize();
                    Vector2 impulse = distance * (blastRadius * 10.0f);
                    _PELRIVIKFish.PhysicsObject2D.ApplyImpulse(impulse);
                }

                // Calculate power applied
                float distScale = Math.Max(0.75f, squareDistance / squareRadius);
                distScale = 1;
                powerApplied = distScale * blastPower;
                // A bubble of the fish's own colour does double power.
                if (_Definition.Colour == colour)
                {
                    // Double power
                    powerApplied *= 2.0f;
                }
                // The bool passed is true when the fish will survive the hit. It is worked out
                // before the noDamage return, so collision tests also play the sound.
                _FishControl.PlayFishSound(this, _TargetHealth -
                    (powerApplied * hitPowerMultiplier) > 0.0f);
                // Collision-only calls return -1, which the caller can tell apart from a miss (0),
                // and they apply no damage.
                if (noDamage)
                    return -1;

                // Fish to clean pollution?
                if ((_ImplementedBehaviours & FishBehaviour.CleanPollution) ==
                    FishBehaviour.CleanPollution)
                {
                    // Ignore double hit from super colour
                    if (_UnitHealth < 1.0f)
                    {
                        // Assumes the control's GoldFish is set; it is woken so it can respond.
                        _FishControl.GoldFish.PELRIVIKFish.PhysicsObject2D.Resting = false;
                        ChangeBehaviour(FishBehaviour.CleanPollution);
                    }

                    // Reject power
                    return 0.0f;
                }

                // Swarmers?
                if (!DisallowSplit && (_ImplementedBehaviours & FishBehaviour.Swarm) ==
                    FishBehaviour.Swarm)
                {
                    _FishControl.ActivateSwarmersPosition(_PELRIVIKFish.Transform2D.Position);
                    DisallowSplit = true;
                }

                // Apply hit
                float hitChange = -(powerApplied * hitPowerMultiplier);
                if ((hitPowerMultiplier > 1.0f) && !NoBlastOnHit)
                {
                    // Apply quick boom
                    AddHealth(hitChange, _HitTimeMultiplier * 2.0f);
                }
                else
                {
                    // Normal booom period
                    AddHealth(hitChange, _HitTimeMultiplier);
                }

                // Check for zero health because we don't want to allow target to be set to zero
                // for other calculations
                if ((_Health + hitChange) <= 0.0f)
                    Stopped = true;

                // Deactivate fish until it stops moving
                _Active = false;
                _PELRIVIKFish.PhysicsObject2D.UseRotationalVelocity = 1.0f;
                _PELRIVIKFish.PhysicsObject2D.UseHeadingRotation = false;
            }

            // Return power applied
            return powerApplied;
        }

        /// <summary>
        /// Method to deplete health over time
        /// </summary>
        public void DepleteHealth()
        {
            SetHealthTarget(0, 1.0f);
        }

        /// <summary>
        /// Method to renew health over time
        /// </summary>
        public void RenewHealth(float timeMultiplier)
        {
            SetHealthTarget(_BaseHealth, timeMultiplier);
        }

        /// <summary>
        /// Method to increment health over time
        /// </summary>
        /// <param name="health">Health to increment/decrement</param>
        /// <param name="timeMultiplier">Time multipler for change</param>
        public void AddHealth(float health, float timeMultiplier)
        {
            // Add unit health to target health
            _TargetHealth += health;
            // Target health is floored at zero so the Lerp in Update never drives health negative.
            if (_TargetHealth < 0)
                _TargetHealth = 0;

            // Get current health as start position
            _StartHealthLevel = _Health;

            // Calculate time required
            _HealthTargetTime = (Math.Abs(_TargetHealth - _Health) / (HealthUnitsPerSecond *
                timeMultiplier));

            // Reset timer
            _HealthTargetTimer = 0.0f;
        }

        /// <summary>
        /// Method to set health over time
        /// </summary>
        /// <param name="target">Absoulte target to reach</param>
        /// <param name="timeMultiplier">Time multipler for change</param>
        public void SetHealthTarget(float target, float timeMultiplier)
        {
            // Set target health
            _TargetHealth = target;
            if (_TargetHealth < 0)
                _TargetHealth = 0;

            // Get current health as start position
            _StartHealthLevel = _Health;

            // Calculate time required
            _HealthTargetTime = (Math.Abs(_TargetHealth - _Health) / (HealthUnitsPerSecond *
                timeMultiplier));

            // Reset timer
            _HealthTargetTimer = 0.0f;
        }

        /// <summary>
        /// Method to add/renew health by unit amount
        /// </summary>
        /// <param name="unit">Health unit</param>
        /// <param name="timeMultiplier">Time multipler for change</param>
        public void AddHealthUnit(float unit, float timeMultiplier)
        {
            // Add unit health to target health
            _TargetHealth += _BaseHealth * unit;
            // Unlike AddHealth, this path clamps only at the top, so a negative unit can push the
            // target below zero.
            if (_TargetHealth > _BaseHealth)
                _TargetHealth = _BaseHealth;

            // Get current health as start position
            _StartHealthLevel = _Health;

            // Calculate time required
            _HealthTargetTime = (Math.Abs(_TargetHealth - _Health) / (HealthUnitsPerSecond *
                timeMultiplier));

            // Reset timer
            _HealthTargetTimer = 0.0f;
        }

        /// <summary>
        /// Method to change fish behaviour state
        /// </summary>
        /// <param name="newBehaviour">New state</param>
        public void ChangeBehaviour(FishBehaviour newBehaviour)
        {
            // Check for null state support
            if (_Behaviours[newBehaviour] == null)
                newBehaviour = FishBehaviour.Idle;

            // Check current state
            if (_CurrentBehaviour != null)
            {
                // Exit state
                _CurrentBehaviour.StateExited();

                // Enter new state passing previous state
                _Behaviours[newBehaviour].StateEntered(_CurrentBehaviour);
                _CurrentBehaviour = _Behaviours[newBehaviour];
            }
        }

        /// <summary>
        /// Method to get the nearest stable bubble alive
        /// </summary>
        /// <param name="position">Sniffing position</param>
        /// <param name="sniffingRadius">Sniffing radius squared</param>
        /// <returns>Bubble if found otherwise null</returns>
        public Bubble GetNearestStableBubble(Vector2 position, float sniffingRadius)
        {
            // Start values
            Bubble[] bubbles = _GameScene.Bubbles;
            int find = -1;
            // The search radius is given squared; the nearest bubble within it wins, and ties go
            // to the later index.
            float findLengthSq = sniffingRadius;

            // Parse all
            for (int index = 0; index < bubbles.Length; index++)
            {
                // Check active and stable
                if (bubbles[index].Active && !bubbles[index].Unstable)
                {
                    // Get sniff distancce
                    float lengthSq = (bubbles[index].PELRIVIKBubble.Transform2D.Position- position).
                        LengthSquared();
                    if (lengthSq <= findLengthSq)
                    {
                        // Save new find
                        findLengthSq = lengthSq;
                        find = index;
                    }
                }
            }

            // Return find
            if (find > -1)
                return bubbles[find];
            return null;
        }

        /// <summary>
        /// Method to get the unhealthiest idle fish
        /// </summary>
        /// <returns>Fish if found otherwise null</returns>
        public Fish GetUnhealthiestFish()
        {
            // Start values
            Fish[] fishes = _FishControl.Fishes;
            // Only fish below full health qualify. Combine, Boom and Inflate kinds are skipped, as
            // are fish that already have a combine partner.
            float findUnitHealth = 1.0f;
            int find = -1;

            // Parse all
            for (int index = 0; index < fishes.Length; index++)
            {
                // Check active and state
                if ((fishes[index] != null) && fishes[index].Active &&
                    (fishes[index].UnitHealth < findUnitHealth) &&
                    ((fishes[index]._Definition.Behaviours & FishBehaviour.Combine) !=
                    FishBehaviour.Combine) &&
                    ((fishes[index]._Definition.Behaviours & FishBehaviour.Boom) !=
                    FishBehaviour.Boom) &&
                    ((fishes[index]._Definition.Behaviours & FishBehaviour.Inflate) !=
                    FishBehaviour.Inflate))
                {
                    // Get idle behaviour
                    FBIdle idle = fishes[index]._Behaviours[FishBehaviour.Idle] as FBIdle;
                    // This assumes every fish has an FBIdle behaviour, which the constructor
                    // ensures.
                    if (idle.CombineFish == null)
                    {
                        // Save new find
                        findUnitHealth = fishes[index].UnitHealth;
                        find = index;
                    }
                }
            }

            // Return find
            if (find > -1)
                return fishes[find];
            return null;
        }

        /// <summary>
        /// Public method to update this object
        /// </summary>
        /// <param name="dt">Delta time since last update in seconds</param>
        public void Update(float dt)
        {
            // Check object active
            if (!_PELRIVIKFish.Active && !AlwaysUpdate)
                return;

            // Check for state icon and tank data to emulate fish state
            if (_UseStateIcons)
            {
                // Check for on gold fish
                if (SaveData.Instance.FishTankFish[_ID].UnitState == 0.0f)
                {
                    // Stop fish
                    if (Active)
                    {
                        Active = false;
                        Stopped = true;
                        float yScale = 1 - Math.Min(1.0f, _PELRIVIKFish.Transform2D.Position.Y /
                            (PELRIVIKGlobal.Resolution.Y - BaseSize.Y));
                        yScale *= 3.0f;

                        // Stop animation
                        _PELRIVIKFish.Sprite2D.AnimationComponent.PauseAnimation();

                        // Don't move to heading
                        _PELRIVIKFish.PhysicsObject2D.UseHeadingRotation = false;
                    }

                    // Bring to surface
                    if (_PELRIVIKFish.Transform2D.Position.Y < PELRIVIKGlobal.Resolution.Y -
                        BaseSize.Y)
                    {
                        _PELRIVIKFish.PhysicsObject2D.ApplyImpulse(new Vector2(0, 8 * 32),
                            true);
                    }
                    else
                    {
                        _PELRIVIKFish.PhysicsObject2D.Velocity = Vector2.Zero;
                    }
                }
                else if (!Active)
                {
                    // Reactivate
                    _PELRIVIKFish.PhysicsObject2D.Stop();
                    _PELRIVIKFish.PhysicsObject2D.UseHeadingRotation = true;
                    Stopped = false;
                    Active = true;
                    _PELRIVIKFish.Sprite2D.AnimationComponent.ResumeAnimation();
                }
            }

            // Update current states
            if (_Active && (_CurrentBehaviour != null))
            {
                _CurrentBehaviour.Update(dt);
            }

            // Active fish
            if (_Active)
            {
                // Update pollution
                if ((_Definition.PollutionModifier > 0) && !NoPollution)
                {
                    _PollutionTimer -= dt;
                    if (_PollutionTimer <= 0.0f)
                    {
                        // Unit pollution damage
                        float pollution = GameData.Instance.PollutionHit *
                            _Definition.PollutionModifier *
                            LevelData.Instance.PollutionMultiplier *
                            _UnitHealth;

                        // Change level
                        _GameScene.ChangePollutionLevel(pollution, 1.0f);

                        // Create visible pollution
                        _GameScene.ActivatePollution(_PELRIVIKFish.Transform2D.Position,
                            _PELRIVIKFish.Transform2D.Scale);
                        // The interval is added rather than assigned, so time left over from a
                        // late frame carries into the next cycle.
                        _PollutionTimer += _Definition.PollutionTime;
                    }
                }
            }
            else
            {
                // Turn back into active state
                if (!_Stopped && (_PELRIVIKFish.PhysicsObject2D.VelocityLengthSquared <=
                    _Definition.MinVelocityImpulse) && (_UnitHealth > 0.0f) &&
                    (_TargetHealth > 0.0f))
                {
                    _Active = true;
                    _PELRIVIKFish.PhysicsObject2D.UseRotationalVelocity = 0.0f;
                    _PELRIVIKFish.PhysicsObject2D.UseHeadingRotation = true;
                }
            }

            // Check for change in health
            if (_Health != _TargetHealth)
            {
                // Process health change
                _HealthTargetTimer += dt;
                // The Lerp runs from the health captured when the target was last set, not from
                // the current health, so the step stays linear. Example: start 100, target 40,
                // time 0.6s; after 0.3s unit is 0.5 and health is 70. Min clamps unit at 1 so the
                // target is never overshot.
                float unit = Math.Min(1.0f, _HealthTargetTimer / _HealthTargetTime);
                Health = MathHelper.Lerp(_StartHealthLevel, _TargetHealth, unit);

                // Check for zero health
                if (_Health <= 0.0f)
                {
                    // Activate gloop
                    _Active = false;
                    _Stopped = true;
                    _GameScene.BubbleControl.ShowGloop(_PELRIVIKFish.Transform2D.Position);
                    _PELRIVIKFish.Sprite2D.ComponentColor = Vector4.Zero;
                    _PELRIVIKFish.Transform2D.Scale = Vector2.Zero;
                    _Health = 0.0f;
                    _TargetHealth = 0.0f;
                }

                 // Check for restsore
                if (((_ImplementedBehaviours & FishBehaviour.CleanPollution) !=
                    FishBehaviour.CleanPollution) &&
                    ((_ImplementedBehaviours & FishBehaviour.Combine) !=
                    FishBehaviour.Combine) && (_Health < _BaseHealth))
                {
                    _PELRIVIKFish.PhysicsObject2D.Resting = false;
                }
            }

            // Impulse towards target
            if (_Active || (TargetWhenInactive && !_Stopped))
            {
                // Check food target
                if ((_PELRIVIKTarget != null) && _PELRIVIKTarget.Active)
                {
                    // Food inside a BaseSize-high band at the top or bottom of the screen clears
                    // the point target rather than chasing it.
                    if (_PELRIVIKTarget.Transform2D.Position.Y > BaseSize.Y &&
                        _PELRIVIKTarget.Transform2D.Position.Y <
                        PELRIVIKGlobal.Resolution.Y - BaseSize.Y)
                    {
                        _Target = _PELRIVIKTarget.Transform2D.Position;
                        _TargetReached = false;
                    }
                    else
                    {
                        _Target = null;
                    }
                }
                else if ((_PELRIVIKTarget != null) && !_PELRIVIKTarget.Active)
                {
                    // Clear target
                    _PELRIVIKTarget = null;
                }

                // Inflation logic
                if ((_UnitHealth < Global.DangerUnitHealth) &&
                    ((_ImplementedBehaviours & FishBehaviour.Inflate) ==
                    FishBehaviour.Inflate) && (_InflationTimer == 0.0f))
                {
                    _InflationTimer = GameData.Instance.InflationTime;

                    // Show inflated image
                    _PELRIVIKFish.Sprite2D.AnimationComponent.SetAnimation("Inflate");
                }

                // Inflation timer logic
                if (((_ImplementedBehaviours & FishBehaviour.Inflate) == FishBehaviour.Inflate) &&
                    (_InflationTimer > 0.0f))
                {
                    _InflationTimer -= dt;
                    if (_InflationTimer <= 0.0f)
                    {
                        // Deflate
                        if (_UnitHealth > 0.0f)
                        {
                            _PELRIVIKFish.Sprite2D.AnimationComponent.SetAnimation("Default");
                            // On deflating, health snaps to the danger level and then regrows to
                            // base at a 0.75 time multiplier.
                            Health = Global.DangerUnitHealth * _BaseHealth;
                            RenewHealth(0.75f);
                        }
                        _InflationTimer = 0.0f;
                    }
                }

                // Swim towards target
                if (_Target != null)
                {
                    // Get distance
                    Vector2 distance = _Target.Value - _PELRIVIKFish.Transform2D.Position;
                    float distSq = distance.LengthSquared();

                    // Check whether new target or velocity less than specified amount
                    if ((_PELRIVIKFish.PhysicsObject2D.VelocityLengthSquared <=
                        _Definition.MinVelocityImpulse * _VelocityMultiplier) || _NewTarget)
                    {
                        _PELRIVIKFish.PhysicsObject2D.UseRotationalVelocity = 0.0f;
                        _PELRIVIKFish.PhysicsObject2D.UseHeadingRotation = true;

                        // Process distance
                        float heading = (float)Math.Atan2(distance.Y, distance.X);
                        Vector2 inc = new Vector2((float)Math.Cos(heading), (float)Math.Sin(heading));

                        // Check proximity scaling
                        float scaling = 1.0f;
                        if (_UseProximityScaling)
                        {
                            float start = 90000.0f;
                            // Scaling falls off inside 300 px (90000 squared) and is clamped to
                            // 0.25..1. Example: 150 px away gives 22500/90000 = 0.25; 600 px away
                            // gives 1.
                            scaling = Math.Max(0.25f, Math.Min(1.0f, distSq / start));
                        }
                        Vector2 impulse = inc * (_Definition.VelocityImpulse * scaling *
                            _VelocityMultiplier);
                        _PELRIVIKFish.PhysicsObject2D.ApplyImpulse(impulse);
                        _NewTarget = false;
                    }

                    // Check for target reached
                    if (distSq <= _TargetReachedDistanceSq)
                    {
                        // Clear target
                        _TargetReached = true;
                        // With NoTargetReset the point is kept after it is reached, so the fish
                        // keeps homing on it.
                        if (!NoTargetReset)
                            _Target = null;
                    }
                }
            }

            // Check for invisible object or zero health
            if (_PELRIVIKFish.Enabled && (_PELRIVIKFish.Transform2D.Scale.X <= 0.0f))
            {
                // Disable and flag as available
                _FishControl.FishDestroyed(this);
                Disable();
            }

            // Check for state icon and not display only
            if (_UseStateIcons && !DisplayOnly)
            {
                // Set state icon?
                TankFishData fishData = SaveData.Instance.FishTankFish[_ID];
                // PELRIVIK activity is set each frame from the tank state. Asleep and happy fish are
                // made inactive, and that also blocks hits on them.
                _PELRIVIKFish.Active = true;
                if (fishData.UnitState <= 0.0f)
                {
                    _PELRIVIKStateIcon.Sprite2D.SetTextureRegion("Asleep");
                    _PELRIVIKStateIcon.Enable();
                    _PELRIVIKFish.Active = false;
                }

                // The bands are checked in order: 0 asleep, up to PissedOff sad, up to Hungry
                // hungry, up to OK no icon, above OK happy. This assumes the Global thresholds
                // rise in that order.
                if ((fishData.UnitState <= Global.FishState_PissedOff) &&
                    (fishData.UnitState > 0.0f))
                {
                    _PELRIVIKStateIcon.Sprite2D.SetTextureRegion("Sad");
                    _PELRIVIKStateIcon.Enable();
                }

                if ((fishData.UnitState > Global.FishState_PissedOff) &&
                    (fishData.UnitState <= Global.FishState_Hungry))
                {
                    _PELRIVIKStateIcon.Sprite2D.SetTextureRegion("Hungry");
                    _PELRIVIKStateIcon.Enable();
                }

                if ((fishData.UnitState > Global.FishState_Hungry) &&
                    (fishData.UnitState <= Global.FishState_OK))
                {
                    _PELRIVIKStateIcon.Disable();
                }

                if (fishData.UnitState > Global.FishState_OK)
                {
                    _PELRIVIKStateIcon.Sprite2D.SetTextureRegion("Happy");
                    _PELRIVIKStateIcon.Enable();
                    _PELRIVIKFish.Active = false;
                }
            }
        }
        #endregion
    }
}
