/*
 * Runs the persistent fish tank, whose fish records, pollution level and last-visit time live in
 * SaveData. Initialise builds the camera, a physics manager that checks only fish against food,
 * the fish dictionary on first run, and a microphone feed. LoadContent builds scenery, a HUD with
 * pollution, food and progress parts, the fish controller, snails, a gloop sprite pool and the
 * bonus text. Each Update steers fish to food, steps physics, raises pollution faster with more
 * active fish and wakes fish when the microphone is loud. Eating food feeds the fish's record, and
 * ExitScene saves the state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using VallaTo.ObjectModel;
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;
using VallaTo.Physics;
using VallaTo.Common;
using VallaTo.Audio;

namespace JalvoTra.Core
{
    public class FishTankGameScene : Scene, IGameScene
    {
        #region AssetNames

        /// <summary>
        /// When SaveData.UnlockNextFish returns this key, UnlockNextFish awards the final
        /// achievement and hides the progress display.
        /// </summary>
        private const string FinalFishID = "Goldfish";
        /// <summary>
        /// Size of the gloop pool created in LoadContent; ShowGloop only reuses these sprites and
        /// never creates more.
        /// </summary>
        private const int MaxGloops = 40;

        #endregion

        #region Fields

        private HUDInterface _HUD;
        private PollutionMeter _Meter;
        private PELRIVIKObject[] _Gloops;
        private FishTankFishController _FishControl;
        private FishTankProgress _Progress;
        private FishFoodController _FoodControl;
        private FishTankSnails _Snails;

        private Microphone _Mic = Microphone.Default;
        /// <summary>
        /// Sized in Initialise to hold exactly one microphone buffer of BufferDuration length.
        /// </summary>
        private byte[] _MicChunks;
        /// <summary>
        /// Latest loudness estimate, written by the BufferReady handler and read each Update. After
        /// a fully silent buffer it is negative infinity, because Math.Log10(0) is negative
        /// infinity.
        /// </summary>
        private double _DecibelLevel;

        private PhysicsManager2D _Physics;

        private SpriteText _BonusDisplayText;

        #endregion

        #region Constructors

        public FishTankGameScene( SceneManager manager )
            : base( manager, 0, 0, TransitionStyle.NoTransition )
        {
            //empty
        }

        #endregion

        #region Properties

        public PollutionMeter Meter
        {
            get { return _Meter; }
        }

        public FishTankSnails Snails
        {
            get { return _Snails; }
        }

        #region IGameScene Members

        public PhysicsManager2D Physics
        {
            get { return _Physics; }
        }

        /// <summary>
        /// IGameScene requires bubble members, but nothing in this scene holds bubbles, so both
        /// return null.
        /// </summary>
        public Bubble[] Bubbles
        {
            //not used
            get { return null; }
        }

        public InteractiveBubbles BubbleControl
        {
            get { return null; }
        }

        public Camera2D Camera
        {
            get { return _Camera2D; }
        }

        #endregion

        public bool LoadNextLevel { get; set; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The collision matrix enables only the fish-to-food entry, in that order, so this handler
        /// tests for the fish as ColliderA and the food as ColliderB.
        /// </summary>
        private void EventManager_CollisionEvent( object sender, CollisionEventArgs e )
        {
            PELRIVIKObject objectA = e.ColliderA as PELRIVIKObject;
            PELRIVIKObject objectB = e.ColliderB as PELRIVIKObject;

            if ( objectA.PhysicsObject2D.ObjectTypeID == (int)ObjectTypeID.FishTankFish &&
                objectB.PhysicsObject2D.ObjectTypeID == (int)ObjectTypeID.FishTankFood )
            {
                // The food leaves the fish controller's targets before it is disabled, and then
                // the fish's save record is fed. objectA.ID must match a key in
                // SaveData.Instance.FishTankFish.
                PlaySound( "EatFood" );
                _FishControl.FoodRemoved( objectB );
                objectB.Disable();
                
                //feed fish
                SaveData.Instance.FishTankFish[objectA.ID].Feed();
            }
        }

        /// <summary>
        /// Turns the filled buffer into a loudness estimate: the sum of squared samples is divided
        /// by the buffer's byte length, square-rooted and converted to decibels.
        /// </summary>
        private void Microphone_BufferReady( object sender, EventArgs e )
        {
            _Mic.GetData( _MicChunks );

            double square = 0;
            for ( int j = 0; j < _MicChunks.Length; j+=2 )
            {
                // Each pair of bytes is read as one signed 16-bit sample.
                double sample = BitConverter.ToInt16( _MicChunks, j ) / 32768.0; //now scaled in [-1,1]
                square += sample * sample;
            }

            double meanSquare = square / _MicChunks.Length;
            double rootMeanSquare = Math.Sqrt( meanSquare );

            // 20·log10 of the root mean square plus a fixed offset: an RMS of 0.1 gives -20 + 92.8
            // = 72.8.
            _DecibelLevel = 20 * Math.Log10( rootMeanSquare ) + 92.8;
        }

        #endregion

        #region IGameScene Members

        /// <summary>
        /// The base exit runs first. Then the microphone stops and the current time and pollution
        /// level are written, so SaveToFile persists both.
        /// </summary>
        public override void ExitScene()
        {
            base.ExitScene();

            // Turn off the Microphone.
            _Mic.Stop();

            //save data
            SaveData.Instance.FishTankLastUpdated = DateTime.Now;
            SaveData.Instance.FishTankPollutionLevel = _Meter.UnitPollution;
            SaveData.Instance.SaveToFile();

            //fadeout song
            AudioManager.Instance.FadeCurrentSong();
        }

        /// <summary>
        /// Removes both handlers hooked in Initialise, so neither fires for this scene afterwards.
        /// </summary>
        public override void UnhookEvents()
        {
            EventManager.Instance.CollisionEvent -= EventManager_CollisionEvent;
            _Mic.BufferReady -= Microphone_BufferReady;
        }

        public override void HandleInput( InputState input )
        {
            base.HandleInput( input );

            // Back or Esc opens the pause menu on top of the tank rather than leaving it.
            if ( GamePad.GetState( PlayerIndex.One ).Buttons.Back == ButtonState.Pressed ||
                input.EscPressed )
            {
                Manager.AddScene( new PauseMenuScene( Manager, false, false ) );
            }

            //use free mouse drag sample
            if ( input.FreeDragSample.HasValue )
            {
                // Each update that carries a free-drag sample lowers pollution by 0.05 with a time
                // multiplier of 1, so pollution keeps dropping while the player keeps dragging.
                _Meter.ChangePollutionLevel( -0.05f, 1 );
            }
        }

        public override void Initialise()
        {
            base.Initialise();

            SaveData.Instance.CurrentGameType = GameType.FishTank;

            //set up camera
            Viewport view = new Viewport( 0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y );
            // The viewport covers exactly the resolution, while the camera bounds extend 12 pixels
            // above the top of the screen.
            _Camera2D = new Camera2D( view, 
                new Rectangle( 0, -12, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y + 12 ), Vector2.Zero );

            //Set up Physic
            int size = ( int )ObjectTypeID.FishTankXBonus + 1;
            // The matrix covers every ObjectTypeID up to FishTankXBonus. All pairs start
            // unchecked, and only fish against food is switched to circle tests.
            CollisionType[,] collisionMatrix = new CollisionType[size, size];

            for ( int i = 0; i < collisionMatrix.GetLength( 0 ); i++ )
            {
                for ( int j = 0; j < collisionMatrix.GetLength( 1 ); j++ )
                {
                    collisionMatrix[i, j] = CollisionType.NoCollisionCheck;
                }
            }

            collisionMatrix[(int)ObjectTypeID.FishTankFish, (int)ObjectTypeID.FishTankFood] = CollisionType.Circle;

            _Physics = new PhysicsManager2D( collisionMatrix );

            DragComponent drag = new DragComponent( 0.9f, 0.95f );
            _Physics.AddComponent( drag );

            // Gravity of 998.4 acts along positive Y.
            GravityComponent gravity = new GravityComponent( new Vector2( 0, 998.4f ) );
            _Physics.AddComponent( gravity );

            //build save data fish dictionary
            if ( SaveData.Instance.FishTankFish == null )
            {
                // On first run the dictionary is built once: every standard fish in list order
                // with only the first owned, then the special fish and the final fish.
                // Dictionary.Add throws if any of these names repeats.
                Dictionary<string, TankFishData> fish = new Dictionary<string, TankFishData>();
                for ( int i = 0; i < GameData.Instance.StandardFishIDS.Count; i++ )
                {
                    string fishName = GameData.Instance.StandardFishIDS[i];

                    fish.Add( fishName, new TankFishData( fishName ) );

                    //unlock first fish
                    if ( i == 0 )
                    {
                        fish[fishName].Owned = true;
                    }
                }

                //add special fish
                fish.Add( "GreenBoss", new TankFishData( "GreenBoss" ) );
                fish.Add( "BlueBoss", new TankFishData( "BlueBoss" ) );

                fish.Add( "Grubber", new TankFishData( "Grubber" ) );
                fish.Add( "Inflater", new TankFishData( "Inflater" ) );
                fish.Add( "Feeder", new TankFishData( "Feeder" ) );
                fish.Add( "Boomer", new TankFishData( "Boomer" ) );
                fish.Add( "Swarmer", new TankFishData( "Swarmer" ) );

                fish.Add( FinalFishID, new TankFishData( FinalFishID ) );

                SaveData.Instance.FishTankFish = fish;
            }
            else //update time elapsed
            {
                // On later runs only the elapsed-time bookkeeping is updated, and ownership is
                // left as saved.
                SaveData.Instance.UpdateFishTankTimeElapsed();
            }

            //hook events
            EventManager.Instance.CollisionEvent += EventManager_CollisionEvent;
            _Mic.BufferReady += Microphone_BufferReady;

            //begin
            _Mic.BufferDuration = TimeSpan.FromMilliseconds( 500 );
            // BufferDuration is set before sizing the array, so GetSampleSizeInBytes returns one
            // full 500 ms buffer. The array exists before Start, so the first BufferReady has
            // somewhere to copy to.
            _MicChunks = new byte[_Mic.GetSampleSizeInBytes( _Mic.BufferDuration )];
            _Mic.Start();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            //background song
            int index = RandomHelper.NextInt( 1, 4 );
            AudioManager.Instance.PlaySong( @"Music\AmbientMusic" + index, true, this );

            //add fonts
            SceneHelper.AddFont( this, FontIDS.ScoreFont );
            SceneHelper.AddFont( this, FontIDS.MultiplierFont );

            //add resources
            string resID = "Res_FishTankGameObjects" + (SaveData.Instance.IsNight() ? "_Night" : "");
            // Night variants of the objects and background are picked from IsNight only here, at
            // load time.
            ResourceManager fishTankRes = _Content.Load<ResourceManager>( resID );
            ResourceManager audioRes = _Content.Load<ResourceManager>( "Res_GameAudio" );

            //add audio
            AudioManager.Instance.AddSoundResources( this, audioRes );

            //Load Scenery
            string levelType = "FishTank";
            // Scenery positions are looked up under the plain FishTank key before the night suffix
            // is added, so day and night share one layout.
            List<ObjectPositions> positions = 
                SceneryObjectData.Instance.LevelBGObjectPositions[levelType];

            //set correct background
            levelType = levelType + ( SaveData.Instance.IsNight() ? "Night" : "" );

            ResourceManager res = _Content.Load<ResourceManager>(
                @"Scenery\Res_" + levelType );
            GameScenery sceneObj = new GameScenery( this, positions, true,
                res, fishTankRes );
            sceneObj.UseCloseUp = true;

            AddSceneObject( sceneObj );

            //Create Hud
            _HUD = new HUDInterface( this, null, fishTankRes, Fonts[0] );
            _Meter = new PollutionMeter( _HUD, sceneObj );
            _Meter.NoPollutionSound = true;
            _Meter.NoMethodCallWhenFull = true;
            _HUD.AddComponent( _Meter );

            _FoodControl = new FishFoodController( _HUD );
            _HUD.AddComponent( _FoodControl );

            _Progress = new FishTankProgress( _HUD );
            _HUD.AddComponent( _Progress );

            AddSceneObject( _HUD );

            //load pollution data
            _Meter.SetPollutionLevel( SaveData.Instance.FishTankPollutionLevel );

            //Create the main sprite layer and add the fish into the main layer
            SceneLayer mainLayer = SceneLayerFactory.Create2DBatchLayer( this );
            _SceneLayers.Add( mainLayer );

            _FishControl = new FishTankFishController( this, _Content, mainLayer );

            // If the fish controller has no next unlock fish to show at the progress centre, the
            // progress display is hidden from the start.
            if ( !_FishControl.ShowNextUnlockFish( _Progress.Centre ) )
            {
                _Progress.DisableDisplay();
            }

            //create extra fish and add the fish into the main layer
            SceneLayer extraLayer = SceneLayerFactory.Create2DBatchLayer( this );
            _SceneLayers.Add( extraLayer );

            //add close up plants
            sceneObj.AddCloseUpPlantsToLayer( extraLayer );

            //Create snails
            _Snails = new FishTankSnails( this, fishTankRes );
            AddSceneObject( _Snails );

            // The gloop pool lives in the snails' first layer, and each sprite stays disabled
            // until ShowGloop picks it.
            _Gloops = new PELRIVIKObject[MaxGloops];

            for ( int i = 0; i < MaxGloops; i++ )
            {
                _Gloops[i] = PELRIVIKObjectFactory.Create2DAnimatedSprite( "Gloop" + i, fishTankRes.GetTextureResource( "Bubble" ), "Gloop",
                    Vector2.Zero, 0, Vector2.One );
                _Gloops[i].TransformController2D = new TransformController2D( _Gloops[i] );
                _Gloops[i].Disable();

                _Snails.Layers[0].AddObject( _Gloops[i] );
            }

            //create bonus display
            PELRIVIKObject bonusText = PELRIVIKObjectFactory.CreateTextSprite( "Multiplier", Fonts[1], 
                new Vector2( PELRIVIKGlobal.Resolution.X/2, PELRIVIKGlobal.Resolution.Y/2 ), 0f, new Vector2( 0.5f, 0.5f ), Vector2.One );
            // The fade-and-scale text transform is attached once here; UnlockNextFish only changes
            // the Text.
            bonusText.SpriteText.TextTransform = new TextFadeAndScaleIn( bonusText.SpriteText, 0.75f, 2, true );
            bonusText.SpriteText.TextTransform.OverrideSpriteTextProperties = true;
            _BonusDisplayText = bonusText.SpriteText;

            //add
            extraLayer.AddObject( bonusText );
            
        }

        /// <summary>
        /// Enables up to four disabled gloops from the pool. Each is placed around the position at
        /// an offset from RandomHelper.NextVector2(-50, 50), given an FPS multiplier from
        /// NextFloat(0.5f, 1.5f) and a scale transform toward 2. With fewer free sprites it shows
        /// fewer, and with none it does nothing.
        /// </summary>
        public void ShowGloop( Vector2 position )
        {
            int count = 0;
            for ( int i = 0; i < MaxGloops; i++ )
            {
                if ( !_Gloops[i].Enabled )
                {
                    PELRIVIKObject gloop = _Gloops[i];
                    Vector2 randPos = RandomHelper.NextVector2( -50, 50 );
                    gloop.Transform2D.Position = position + randPos;
                    gloop.Sprite2D.AnimationComponent.SetAnimation( "Default", 1, false, true );
                    gloop.Sprite2D.AnimationComponent.FPSMultiplier = RandomHelper.NextFloat( 0.5f, 1.5f );
                    gloop.Enable();
                    // Transforms left over from a previous use are stopped before the new scale
                    // transform starts.
                    gloop.TransformController2D.StopAllTransforms();
                    gloop.TransformController2D.SetScaleTransform( new Vector2( 2 ),
                        2, false );
                    
                    count++;

                    if ( count >= 4 )
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Awards an achievement, asks SaveData for the next fish and activates it at the progress
        /// centre. The wait before the following unlock then grows by a quarter: 60 becomes 75,
        /// then 93.75.
        /// </summary>
        public void UnlockNextFish()
        {
            SaveData.Instance.AwardAchievement( AchievementNames.HappyBirthday );
            string newFish = SaveData.Instance.UnlockNextFish();

            _BonusDisplayText.Text = "New Fish Unlocked!";

            _FishControl.ActivateUnlockFish( _Progress.Centre );

            //check if final fish
            if ( newFish == FinalFishID )
            {
                //all fish owned
                SaveData.Instance.AwardAchievement( AchievementNames.PureGold );

                //disable display
                _Progress.DisableDisplay();
            }

            //increase next fish unlock time
            SaveData.Instance.TimeBetweenFishUnlock *= 1.25f;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Forwards to the fish controller, the same call the collision handler makes when food is
        /// eaten.
        /// </summary>
        public void FoodRemoved( PELRIVIKObject food )
        {
            _FishControl.FoodRemoved( food );
        }

        #endregion

        #region IGameScene Members

        public void PlaySound( string sound )
        {
            PlaySound( sound, 1, 0 );
        }

        public void PlaySound( string sound, float volume, float pitch )
        {
            AudioManager.Instance.PlaySound( this, sound, volume, pitch );
        }

        /// <summary>
        /// These IGameScene members do nothing in this scene: no meter callbacks, scores,
        /// multipliers, pollution objects or bonuses.
        /// </summary>
        public void PollutionMeterFull()
        {
            //do nothing
        }

        public void PollutionMeterPopped()
        {
            //do nothing
        }

        public void AddScore( int score, Vector2 scorePosition )
        {
            //do nothing
        }

        public void AddScore( int score, Vector2 scorePosition, bool showFloatingScore )
        {
            //do nothing
        }

        public void ShowMultiplier( int score, int bubbleCount, int fishCount, float initialBubbleScale )
        {
            //do nothing
        }

        /// <summary>
        /// Always returns 0 and leaves fishCount unchanged.
        /// </summary>
        public int CheckFishHit( Bubble bub, ref int fishCount )
        {
            //do nothing
            return 0;
        }

        /// <summary>
        /// Pollution changes and direct level sets are passed straight to the meter.
        /// </summary>
        public void ChangePollutionLevel( float pollution, float timeMultiplier )
        {
            _Meter.ChangePollutionLevel( pollution, timeMultiplier );
        }

        public void SetPollutionLevel( float pollutionLevel )
        {
            _Meter.SetPollutionLevel( pollutionLevel );
        }

        public void ActivatePollution( Vector2 position, Vector2 scale )
        {
            //do nothing
        }
        public void ActivatePollution( Vector2 position, Vector2 scale, Vector2 impulse )
        {
            //do nothing
        }

        public void ActivateBonus( FloatingBubble floatingBubble )
        {
            //do nothing
        }

        #endregion

        /// <summary>
        /// The fish controller gets the current food list and moves before physics steps.
        /// </summary>
        public override void Update( float dt )
        {
            base.Update( dt );

            //update fish
            _FishControl.CheckFoodTargets( _FoodControl.Food );
            _FishControl.Update( dt );

            _Physics.Update( dt );

            // Pollution rises only while below 1, at a rate split across active fish. With a
            // pollution time of 600 and 3 active fish, fillTime is 200, so each second adds 0.005.
            // More fish fill it faster, and the value is capped at 1.
            if ( _Meter.UnitPollution < 1 )
            {
                //figure value per fish
                float fillTime = Global.FishTank_PollutionTime/_FishControl.ActiveFishCount;
                _Meter.SetPollutionLevel( Math.Min( 1, _Meter.UnitPollution + dt/fillTime ) );
            }

            //monitor for high volume - pass to fish to make them more alert
            if ( _DecibelLevel > Global.DecibelWakeUpLevel )
            {
                // Loudness above the wake level maps linearly to intensity over 30 dB: 15 dB over
                // gives 0.5, and 30 or more gives 1. A silent buffer's negative-infinity level
                // never passes the test.
                float intensity = (float)Math.Min( 1, ( _DecibelLevel - Global.DecibelWakeUpLevel ) / 30 );
                _FishControl.WakeUpFish( intensity );
            }
        }

        #region IGameScene Members

        /// <summary>
        /// Explicit interface members expose the base Manager and TimeScaling through IGameScene.
        /// </summary>
        SceneManager IGameScene.Manager
        {
            get { return Manager; }
        }

        float IGameScene.TimeScaling
        {
            get { return TimeScaling; }
            set { TimeScaling = value; }
        }

        #endregion
    }
}
