using System;

namespace JalvoTra.Core
{

    /// <summary>
    /// A set of flags representing the behaviours a Fish Type can have.
    /// </summary>
    [Flags]
    public enum FishBehaviour
    {
        /// <summary>
        /// No behaviour, if we were to create a FishActor with this behaviour, it would
        /// just float off until the scene manager destroyed it.
        /// </summary>
        None = 0,

        /// <summary>
        /// Idle behaviour, used when a fish is still fresh or waiting for an event to
        /// occur.
        /// </summary>
        Idle = 1,

        /// <summary>
        /// Will chase other fish, used by bosses.
        /// </summary>
        ChaseOtherFish = 2,

        /// <summary>
        /// Fish will chase non-harmful bubbles (ie not skull bubbles).
        /// </summary>
        Curious = 4,

        /// <summary>
        /// This flag makes a fish avoid popping bubbles if its health is low.
        /// </summary>
        AvoidBubblesWhenHealthLow = 8,

        /// <summary>
        /// This flag, when combined with avoid bubbles when health low flags, lets us
        /// burst bubbles as the fish will exist until the bubble is popped that the fish
        /// was using as a health bubble prior to being replenished to its full health.
        /// </summary>
        BurstBubbles = 16,


        // This behaviour Doesnt — and probably shouldnt —  get set on any fish types that 
        // get defined to the game via the FishDefintions
        /// <summary>
        /// A fish with this behaviour eats yummy fish who are healthy enough to be eaten.
        /// </summary>
        EatGoodFish = 32,

        /// <summary>
        /// A fish with this behaviour makes fish follow each other.
        /// </summary>
        Swarm = 64,

        /// <summary>
        /// This modifier lets us prevent a fish type from a general congregation of these
        /// fish types at a bubble, a value of 0 mean no fish type will gather by default.
        /// </summary>
        Combine = 128,

        /// <summary>
        /// Used by the Boomer definition. GameData's BoomerWarningTime and BoomTime go with it.
        /// </summary>
        Boom = 256,

        /// <summary>
        /// Used by the Inflater definition alongside AvoidBubblesWhenHealthLow. GameData's
        /// InflationTime goes with it.
        /// </summary>
        Inflate = 512,

        /// <summary>
        /// Used only by the Goldfish definition. Values are powers of two so flags combine with |.
        /// </summary>
        CleanPollution = 1024
    }
}
