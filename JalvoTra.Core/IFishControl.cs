using Microsoft.Xna.Framework;

namespace JalvoTra.Core
{
    /// <summary>
    /// Interface for different fish control mechanisms
    /// ie.. Endurance, TimeAttack, FishHunt, FishHook
    /// </summary>
    public interface IFishControl
    {
        /// <summary>
        /// Active fishes in the scene.
        /// </summary>
        Fish[] Fishes { get; }

        /// <summary>
        /// Fish dedicated to cleaning up pollution.
        /// </summary>
        Fish GoldFish { get; }

        /// <summary>
        /// Swarmers use FishBehaviour.Swarm.
        /// </summary>
        void ActivateSwarmersPosition(Vector2 position);

        /// <summary>
        /// GoldFish is the cleaner with the CleanPollution behaviour.
        /// </summary>
        void ActivateGoldFish();

        void DisableGoldfish();

        void PlayFishSound(Fish fish, bool hit);

        /// <summary>
        /// Count how many fish are going to be hit by an exploding bubble
        /// </summary>
        /// <param name="bub">Exploding Bubble.</param>
        /// <param name="fishCount">ref Parameter that stores the number of fish hit by the exploding bubble.</param>
        /// <returns>Number of fish hit.</returns>
        int CheckFishHit(Bubble bub, ref int fishCount);

        /// <summary>
        /// Notfies the FishControl system that a fish has been destroyed.
        /// </summary>
        /// <param name="fish">Reference to the fish destroyed.</param>
        void FishDestroyed(Fish fish);
        /// <summary>
        /// dt is the frame step in seconds.
        /// </summary>
        void Update(float dt);
    }
}
