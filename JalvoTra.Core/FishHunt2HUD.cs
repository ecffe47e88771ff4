/*
 * Builds and updates a HUD along the bottom of the screen with two icon rows: miss markers on the
 * left and a right-aligned row of fish markers, each row with a text label and a hidden cross
 * sprite linked to every icon. Assemble must run before any other member, since it creates the
 * _Misses and _StatFish arrays they read. The fish row is walked by _StartIndex: FishActivated
 * brightens upcoming icons, and FishDeactivated marks the current one as hit or missed, then
 * advances. BubbleMissed fills the miss row left to right, and MissesUsed reports when it is full.
 */
using Microsoft.Xna.Framework;

using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using VallaTo.Common;
using VallaTo.Audio;

namespace JalvoTra.Core
{
    public class FishHunt2HUD : ISceneObjectComponent
    {
        #region Fields

        private HUDInterface _HUD;
        private int _FishPerRound;
        private int _MaxMisses;
        private PELRIVIKObject[] _StatFish;
        private PELRIVIKObject[] _Misses;
        private int _StartIndex;
        private int _MissedCount;
        private Vector4 _DarkColour;

        #endregion

        #region Constructors

        public FishHunt2HUD( HUDInterface hud, int fishPerRound, int maxMisses )
        {
            _HUD = hud;
            _FishPerRound = fishPerRound;
            _MaxMisses = maxMisses;
            _DarkColour = new Vector4( 0.2f, 0.2f, 0.2f, 1 );
        }

        #endregion

        #region Properties

        /// <summary>
        /// True once as many misses are recorded as there are icons; with zero allowed misses it is
        /// true from the start. _MissedCount keeps counting past the array length, so it stays
        /// true.
        /// </summary>
        public bool MissesUsed
        {
            get { return _MissedCount >= _Misses.Length; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Fades the next count icons, starting at _StartIndex, from their dark start colour toward
        /// Vector4.One. Indices past the end of the row are skipped rather than indexed.
        /// </summary>
        public void FishActivated( int count )
        {
            for ( int i = _StartIndex; i < _StartIndex + count; i++ )
            {
                if ( i < _StatFish.Length )
                {
                    _StatFish[i].TransformController2D.SetColourTransform( Vector4.One, 0.25f, true );
                }
            }
        }

        /// <summary>
        /// Stopping any running fade first keeps it from overwriting the colour set here. A hit
        /// shows full colour; a miss stays dark and enables the icon's first linked object, the
        /// cross made in Assemble. _StartIndex must still be inside the row, as nothing checks it
        /// here.
        /// </summary>
        public void FishDeactivated( bool hit )
        {
            if ( hit )
            {
                _StatFish[_StartIndex].TransformController2D.StopAllTransforms();
                _StatFish[_StartIndex].Sprite2D.ComponentColor = Vector4.One;
            }
            else
            {
                _StatFish[_StartIndex].TransformController2D.StopAllTransforms();
                _StatFish[_StartIndex].Sprite2D.ComponentColor = _DarkColour;
                _StatFish[_StartIndex].LinkedObjects[0].Enable();
            }

            _StartIndex++;
        }

        /// <summary>
        /// Darkens the next unused miss icon and shows its cross; once the row is full only the
        /// counter grows.
        /// </summary>
        public void BubbleMissed()
        {
            if ( _MissedCount < _Misses.Length )
            {
                _Misses[_MissedCount].Sprite2D.ComponentColor = _DarkColour;
                _Misses[_MissedCount].LinkedObjects[0].Enable();
            }
            _MissedCount++;
        }

        public void AnimationFinished( AnimationEventArgs args )
        {
            //do nothing
        }

        #endregion

        #region IHud Members

        public void Assemble( ResourceManager gameResource, SceneLayer layer )
        {
            TextureResource statFishRes = gameResource.GetTextureResource( "Icons" );
            Vector2 size = Vector2.Zero;

            //Create MissesLeft display
            PELRIVIKObject missIcon = PELRIVIKObjectFactory.Create2DSprite( "MissesLeft", statFishRes,
                "CrosshairBubble", Vector2.Zero, 0, new Vector2( 0.35f ) );

            // The icon created above is only measured, never added to the layer. Its height
            // includes the bounds Y offset, and the row is placed that height plus 4 pixels above
            // the bottom edge.
            size = new Vector2( missIcon.BoundingShape.Bounds.Width, missIcon.BoundingShape.Bounds.Height + missIcon.BoundingShape.Bounds.Y );
            float padding = 1;

            Vector2 position = Vector2.Zero;
            // The miss row starts two icon widths in from the left edge.
            position = new Vector2( 0 + size.X * 2, PELRIVIKGlobal.Resolution.Y - (size.Y + 4) );

            //add objects
            PELRIVIKObject missesText = PELRIVIKObjectFactory.CreateTextSprite( "BubLabel", _HUD.Font,
                new Vector2( position.X + ( size.X + padding ) * ( _MaxMisses - 1 ) / 2, position.Y - ( size.Y + 10 ) ),
                0, new Vector2( 0.5f ), Vector2.One, "Misses" );
            // The label is centred over the row: with icon width 20, padding 1 and 5 misses it
            // sits (20 + 1) * 4 / 2 = 42 right of the first icon, over the middle one, and size.Y
            // + 10 above the row.
            layer.AddObject( missesText );

            _Misses = new PELRIVIKObject[_MaxMisses];
            for ( int i = 0; i < _MaxMisses; i++ )
            {
                _Misses[i] = PELRIVIKObjectFactory.Create2DSprite( "MissesLeft", statFishRes,
                    "CrosshairBubble", position, 0, new Vector2( 0.35f ) );

                PELRIVIKObject crossMisses = PELRIVIKObjectFactory.Create2DLinkedSprite( _Misses[i], "MissCross" + i, statFishRes, "Multiply",
                    Vector2.Zero, 0, new Vector2( 0.75f ), new Vector4( 1, 0.25f, 0.25f, 0.75f ) );
                // Each cross starts hidden until BubbleMissed enables it.
                crossMisses.Disable();

                layer.AddObject( _Misses[i] );
                position.X += ( size.X + padding );
            }

            //Create statistics display
            Vector2 fishSize = Vector2.Zero;
            PELRIVIKObject statFishIcon = PELRIVIKObjectFactory.Create2DSprite( "FishLeft", statFishRes,
                "StatFish", Vector2.Zero, 0, new Vector2( 0.5f ) );

            fishSize = new Vector2( statFishIcon.BoundingShape.Bounds.Width, statFishIcon.BoundingShape.Bounds.Height + statFishIcon.BoundingShape.Bounds.Y );

            // Right-aligns the fish row: with width 30, padding 1 and 4 fish it starts 124 left of
            // the right edge, so the last icon ends one padding short of it.
            position = new Vector2( PELRIVIKGlobal.Resolution.X - ( fishSize.X + padding ) * _FishPerRound, PELRIVIKGlobal.Resolution.Y - ( fishSize.Y + 4 ) );

            //add objects
            PELRIVIKObject fishText = PELRIVIKObjectFactory.CreateTextSprite( "FishLabel", _HUD.Font,
                new Vector2( position.X + ( fishSize.X + padding ) * ( _FishPerRound - 1 ) / 2, position.Y - ( fishSize.Y + 10 ) ),
                0, new Vector2( 0.5f ), Vector2.One, "Fish Score" );
            layer.AddObject( fishText );

            _StatFish = new PELRIVIKObject[_FishPerRound];
            for ( int i = 0; i < _FishPerRound; i++ )
            {
                _StatFish[i] = PELRIVIKObjectFactory.Create2DSprite( "FishLeft", statFishRes,
                    "StatFish", position, 0, new Vector2( 0.5f ), _DarkColour );
                // A transform controller is attached so FishActivated can fade the colour and
                // FishDeactivated can stop that fade.
                _StatFish[i].TransformController2D = new TransformController2D( _StatFish[i] );

                PELRIVIKObject crossObject = PELRIVIKObjectFactory.Create2DLinkedSprite( _StatFish[i], "Cross" + i, statFishRes, "Multiply",
                    Vector2.Zero, 0, new Vector2( 0.75f ), new Vector4( 1, 0.25f, 0.25f, 0.75f ) );
                crossObject.Disable();

                layer.AddObject( _StatFish[i] );
                position.X += ( fishSize.X + padding );
            }
        }

        public void HandleInput( InputState input )
        {
            //do nothing
        }

        public void Update( float dt )
        {
            //do nothing
        }

        #endregion
    }
}
