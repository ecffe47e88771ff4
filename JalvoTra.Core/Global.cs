using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JalvoTra.Core
{
    public static class Global
    {
        public static bool IsTrialMode=false;

        public static bool UpdateRequired = false;

        public static readonly string SaveDataStorageFile = "JalvoTraV1";
        
        //action timings
        public static readonly float MenuDelayTime=0.5f;
        //graphics
        public static readonly SurfaceFormat GameSurfaceFormat = SurfaceFormat.Color;
        /// <summary>
        /// Fixed at 800 by 480. Other code uses PELRIVIKGlobal.Resolution instead.
        /// </summary>
        public static readonly Rectangle PlayArea = new Rectangle(0,0,800,480);
        
        //general count
        public static readonly int MaxLives=3;
        //bubbles and coronas
        public static Vector2 MinBubbleSize = new Vector2(0.25f,0.25f);
        public static Vector2 MaxBubbleSize = new Vector2(1f,1f);
        public static readonly int MaxEnduranceBubbles= 12;
        public static readonly int MaxTimeAttackBubbles = 40;
        //fishes 
        public static readonly int MaxFishes=100;
        //pollution
        public static readonly int MaxPollutionObjects = 50;
        //scoring
        public static readonly int MaxScoreObjects = 50;
        //others
        public static readonly float GoldFishPollutionLevel = 0.6f;
        /// <summary>
        /// Squared-distance values in this class are compared against LengthSquared, so a radius of
        /// r is written as r*r.
        /// </summary>
        public static readonly float GoldFishForceRadius = 900f;
        public static readonly float DefaultPhoneStableUnit = 0.8f;
        public static readonly float DefaultPhoneMaxGap = 0.1f;
        //colours
        public static float BubbleIncrement=0.25f;
        public static Vector2 BubbleColorScale = new Vector2(2.6f);
        public static Vector2 CoronaColorScale = new Vector2(3.66f);
        //other colours
        public static Vector4 SubstrateComponentColor = new Vector4(1,1,1,1f);
        
        
        //physics
        public static readonly float BubbleInitialMass=50f;
        //sweep target reacquisition check
        public static readonly float MinSweepDistance = 5625f;//75*75
        //fish hit force multipliers
        public static readonly float FastHitMultiplier=6f;
        public static readonly float BombHitMultiplier=20f;
        /// <summary>
        /// Health is a unit from 0 to 1. At or below 0.7, fish that avoid bubbles start fleeing
        /// unstable ones.
        /// </summary>
        public static readonly float DangerUnitHealth=0.7f;
        //pollution unit limits
        public static readonly float PollutionDangerLevel=0.7f;
        /// <summary>
        /// At or above this value FishTankProgress pauses the unlock countdown.
        /// </summary>
        public static readonly float PollutionCriticalLevel=0.85f;
        //threat bubble radius
        public static readonly int ThreatBubbleDistance=22500;//150^2, initialSweep should be slightly bigger
        //time spans
        public static readonly float SlowTimeSpan = 10;
        public static readonly float ScoreMultiplierSpan = 7;
        //Fish Tank Play Multipler Level
        public static readonly float FishTankGamePlayMultiplier = 144f;
        
        //health flashing
        public static readonly float FishState_PissedOff=0.25f;
        public static readonly float FishState_Hungry=0.5f;
        public static readonly float FishState_OK=0.75f;

        //snail sound trigger level
        public static readonly double DecibelWakeUpLevel = 65;
        //number of seconds before the snails get woken up in fish tank mode
        //after a level is unlocked
        public static readonly float FishTank_PollutionTime=300;
    }
}
