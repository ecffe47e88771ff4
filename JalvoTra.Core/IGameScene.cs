using VallaTo.Common;
using VallaTo.Physics;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;

namespace JalvoTra.Core
{
    /// <summary>
    /// Services a game mode scene exposes to fish, bubbles and meters.
    /// </summary>
    public interface IGameScene
    {
        /// <summary>
        /// Reference to the SceneManager that we are dealing with.
        /// </summary>
        SceneManager Manager { get; }

        /// <summary>
        /// Reference to the current Physics Manager — used to apply impulses, collision
        /// detection and stuff...
        /// </summary>
        PhysicsManager2D Physics { get; }

        /// <summary>
        /// Reference to the Bubble array instance that the scene is using.
        /// </summary>
        Bubble[] Bubbles { get; }

        /// <summary>
        /// Reference to the Bubble Control system being used to control bubbles in the
        /// current game play mode.
        /// </summary>
        InteractiveBubbles BubbleControl { get; }

        /// <summary>
        /// Reference to a Camera that the scene cameras on to present the scene to the
        /// player.
        /// </summary>
        Camera2D Camera { get; }

        /// <summary>
        /// Gets or sets the time scaling of the game. Used in certain situations to "slow
        /// time down".
        /// </summary>
        float TimeScaling { get; set; }

        /// <summary>
        /// Gets or sets whether the system should load the next level, this is assumming
        /// you have organised your gameplay into levels.
        /// </summary>
        bool LoadNextLevel { get; set; }

        /// <summary>
        /// Plays a sound with default volume and pitch.
        /// </summary>
        /// <param name="sound">Sound to play.</param>
        void PlaySound(string sound);
        
        /// <summary>
        /// Plays a sound with a custom volume and pitch.
        /// </summary>
        /// <param name="sound">Sound to play.</param>
        /// <param name="volume">Volume to play the sound at.</param>
        /// <param name="pitch">Pitch to play the sound at.</param>
        void PlaySound(string sound, float volume, float pitch);

        /// <summary>
        /// Used to notify the game scene that the pollution effect has popped, and release the final score
        /// </summary>
        void PollutionMeterPopped();

        /// <summary>
        /// Used to notify the game scene that the pollution meter is full.
        /// </summary>
        void PollutionMeterFull();

        /// <summary>
        /// Add score to current total.
        /// </summary>
        /// <param name="score">Score to add.</param>
        /// <param name="scorePosition">Position to show the score effect.</param>
        void AddScore(int score, Vector2 scorePosition);
        
        /// <summary>
        /// Add score to current total. Specify whether to show the floating score, and
        /// potentially save it as a multiplier.
        /// </summary>
        /// <param name="score">Score to add.</param>
        /// <param name="scorePosition">Position to show the score effect.</param>
        /// <param name="showFloatingScore">Whether to show the floating score effect.</param>
        void AddScore(int score, Vector2 scorePosition, bool showFloatingScore);

        /// <summary>
        /// Showing the multiplier.
        /// </summary>
        /// <param name="score">Score as a result of the multiplier.</param>
        /// <param name="bubbleCount">Initial number of bubbles as part of the multiplier.</param>
        /// <param name="fishCount">number of fish to pop.</param>
        /// <param name="initialBubbleScale">Scale ratio to show the bubble counter at.</param>
        void ShowMultiplier(int score, int bubbleCount, int fishCount, float initialBubbleScale);

        /// <summary>
        /// Count how many fish are going to be hit by an exploding bubble
        /// </summary>
        /// <param name="bub">Exploding Bubble.</param>
        /// <param name="fishCount">ref Parameter that stores the number of fish hit by the exploding bubble.</param>
        /// <returns>Number of fish hit.</returns>
        int CheckFishHit(Bubble bub, ref int fishCount);

        /// <summary>
        /// Change the level of pollution by X amount instigated by a timed event.
        /// </summary>
        /// <param name="pollution">Pollution modifier for the fish that eats it.</param>
        /// <param name="timeMultiplier">Time in seconds the pollution effect will be active.</param>
        void ChangePollutionLevel(float pollution, float timeMultiplier);

        /// <summary>
        /// Sets the amount of pollution in the scene to the specified pollution level.
        /// </summary>
        /// <param name="pollutionLevel">Pollution level we should bump the pollution up to.</param>
        void SetPollutionLevel(float pollutionLevel);

        /// <summary>
        /// Activate Pollutant at a given position.
        /// </summary>
        /// <param name="position">Position of pollutant.</param>
        /// <param name="scale">Scale of pollutant (in particular it's diameter).</param>
        void ActivatePollution(Vector2 position, Vector2 scale);

        /// <summary>
        /// Activate Pollutant at a given position.
        /// </summary>
        /// <param name="position">Position of pollutant.</param>
        /// <param name="scale">Scale of pollutant (in particular it's diameter).</param>
        /// <param name="impulse">Impulse to move pollution at.</param>
        void ActivatePollution(Vector2 position, Vector2 scale, Vector2 impulse);

        /// <summary>
        /// Notifies the bubble control system to activate a floating bubble.
        /// </summary>
        /// <param name="floatingBubble">Floating bubble to activate.</param>
        void ActivateBonus(FloatingBubble floatingBubble);
    }
}
