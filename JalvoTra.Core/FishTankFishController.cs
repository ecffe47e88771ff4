/*
 * Manages the fish-tank fish. It creates one Fish for every entry in the saved tank data,
 * registers each with the scene's physics, and keeps up to five owned fish active on the fish
 * layer, picking them at random. Each Update ticks the saved state of owned fish and updates every
 * fish. It also keeps each fish on screen, wrapping it across the sides or, when the tank is full,
 * sometimes retiring it so another random fish replaces it. The unlock flow shows the first
 * unowned fish as a dark, still preview, and ActivateUnlockFish makes that fish live before
 * previewing the next.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using VallaTo.Common;
using VallaTo.SceneManagement;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.Physics;

namespace JalvoTra.Core
{
    public class FishTankFishController : IFishControl
    {
        /// <summary>
        /// The cap on active fish, used by ResetFish and by the retire rule in CheckFishBoundaries.
        /// </summary>
        const int MaxFishOnScreen = 5;

        public FishTankFishController(FishTankGameScene gameScene, ContentManager content, SceneLayer fishLayer)
        {
			_GameScene = gameScene;
			_Content = content;
            _FishLayer = fishLayer;

            Assemble();
        }

        public Fish[] Fishes => _Fishes;

        public int ActiveFishCount => _ActiveFishCount;

		public Fish GoldFish
        {
            get { return null; }
        }

        public void ActivateSwarmersPosition(Vector2 position)
        {

        }

        public void ActivateGoldFish()
        {

        }

        public void DisableGoldfish()
        {

        }

        public void PlayFishSound(Fish fish, bool hit)
        {

        }

        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            return 0;
        }

        public void FishDestroyed(Fish fish)
        {

        }

        private Fish CreateFish(string id)
        {
            FishDefinition fishDef = GameData.Instance.FishDefinitions[id];
			// At night, "Day" in the fish's resource group name is replaced with "Night".
			string resGroup = (SaveData.Instance.IsNight() ?
				fishDef.ResourceGroup.Replace("Day", "Night") : fishDef.ResourceGroup);
			ResourceManager fishRes = _Content.Load<ResourceManager>("Res_" + resGroup);
            string gameObjectResGroup = "Res_FishTankGameObjects" + (SaveData.Instance.IsNight() ? "_Night" : "");
			ResourceManager gameObjectRes = _Content.Load<ResourceManager>(gameObjectResGroup);
			TextureResource iconRes = gameObjectRes.GetTextureResource("FishIcons");
            Fish fish = new Fish(_GameScene, this, id, fishDef, PhysicsIDS.Fish,
                0f, fishRes, true, iconRes);
            fish.NoPollution = true;
            fish.MinVelocityImpulseMultiplier = 0.3f;
            fish.MaxVelocityImpulseMultiplier = 0.5f;
            fish.AlwaysUpdate = true;
            fish.PELRIVIKFish.UnlinkRotationTransform = true;

            // Each fish is both a physics object and a collider in the scene's physics manager.
            _GameScene.Physics.AddObject(fish.PELRIVIKFish);
            _GameScene.Physics.AddCollider(fish.PELRIVIKFish);

            return fish;
        }

        void Assemble()
        {
            // The array has one slot per saved tank fish, filled in the dictionary's enumeration
            // order, so each fish's index follows that order.
            _Fishes = new Fish[SaveData.Instance.FishTankFish.Count];
            
            int i = 0;
            foreach (var pair in SaveData.Instance.FishTankFish)
                _Fishes[i++] = CreateFish(pair.Key);

        // The owned count must be set before ResetFish, which uses it to limit activations.
        _OwnedFishCount = GetOwnedCount();
			ResetFish();
        }

		void ResetFish()
		{
			// Fills the free slots up to MaxFishOnScreen, but never beyond the owned count: with 7
			// owned and 2 active, min(7, 3) gives 3 activations.
			int available = Math.Min(_OwnedFishCount, MaxFishOnScreen - _ActiveFishCount);

			for (int i = 0; i < available; ++i)
			{
				Fish fish = GetNextAvailableFish();
				ActivateFish(fish);
			}
		}

		int GetOwnedCount()
		{
		    int totalOwned = 0;

			for (int i = 0; i < _Fishes.Length; ++i)
			{
				if (_Fishes[i] != null && SaveData.Instance.FishTankFish[_Fishes[i].ID].Owned)
					totalOwned++;
			}

		    return totalOwned;
		}

        Fish GetNextAvailableFish()
        {
            // Works in two passes. The first counts fish that are both available and owned. The
            // second returns the one at a random position among them, in array order. If no fish
            // qualifies, the second pass finds none and null is returned.
            int totalAvailable = 0;

            int i;
            for (i = 0; i < _Fishes.Length; ++i)
            {
                if (_Fishes[i] != null && _Fishes[i].Available && SaveData.Instance.FishTankFish[_Fishes[i].ID].Owned)
                    totalAvailable++;
            }

            int nextFishIndex = RandomHelper.NextInt(0, totalAvailable);
            int total = 0;
            for (i = 0; i < _Fishes.Length; ++i)
            {
                if (_Fishes[i] != null && _Fishes[i].Available && SaveData.Instance.FishTankFish[_Fishes[i].ID].Owned)
                {
                    if (total == nextFishIndex)
                        return _Fishes[i];
                    else
                        total++;
                }
            }

            return null;
        }

        /// <summary>
        /// Each activation raises _ActiveFishCount; DeactivateFish lowers it again.
        /// </summary>
        void ActivateFish(Fish fish)
        {
            fish.Reset();
            fish.ResetPosition();

            fish.Enable();

            _FishLayer.AddObject(fish.PELRIVIKFish);
            _ActiveFishCount++;
        }

        /// <summary>
        /// Removes the fish from the layer and then calls ResetFish, so the freed slot is refilled
        /// with another random available owned fish.
        /// </summary>
        void DeactivateFish(Fish fish)
        {
            _FishLayer.RemoveObject(fish.PELRIVIKFish);
            fish.Disable();
            _ActiveFishCount--;
            ResetFish();
        }

        /// <summary>
        /// With boundsCheckOnly false, an active fish may be retired, wrapped with its horizontal
        /// velocity turned, or redirected by its behaviour. With it true, only the position is
        /// moved back into bounds. Inactive fish are skipped unless boundsCheckOnly is set.
        /// </summary>
        void CheckFishBoundaries(Fish fish, bool boundsCheckOnly)
        {
            if (!fish.Active && !boundsCheckOnly)
                return;

            // Retiring is allowed only when the tank is at the cap and there are at least as many
            // owned fish as active ones.
            bool mayDeactivate = false;
			if (_ActiveFishCount >= MaxFishOnScreen && _OwnedFishCount >= _ActiveFishCount)
                mayDeactivate = true;

            PELRIVIKObject fishObject = fish.PELRIVIKFish;
            Transform2D fishTransform = fishObject.Transform2D; Vector2 fishPos = fishTransform.Position;
            Rectangle boundsPos = fishObject.BoundingShape.PositionBounds;
            Rectangle boundsFull = fishObject.FullBounds;
            //Left of screen
            if (boundsPos.Right < 0 && fishObject.PhysicsObject2D.Velocity.X <= 0f)
            {
                // A fish wholly past the left edge and not moving right is retired only when
                // retiring is allowed and RandomHelper.NextInt(100) is above 50. Otherwise it
                // reappears just beyond the right edge.
                if (!boundsCheckOnly && mayDeactivate && RandomHelper.NextInt(100) > 50)
                    DeactivateFish(fish);
                else
                {
                    fishObject.Transform2D.Position = new Vector2(PELRIVIKGlobal.Resolution.X + boundsFull.Right - 1, fishPos.Y);                    
                    fishPos = fishObject.Transform2D.Position;

                    if (!boundsCheckOnly)
                    {
                        // A wrapped fish is given a leftward velocity so it swims back into view
                        // from the right.
                        if (fishObject.PhysicsObject2D.Velocity.X > 0)
                            fishObject.PhysicsObject2D.Velocity = new Vector2(-fishObject.PhysicsObject2D.Velocity.X, fishObject.PhysicsObject2D.Velocity.Y);
                    }
                }
            }

            //Right of screen
            if (boundsPos.Left > PELRIVIKGlobal.Resolution.X && fishObject.PhysicsObject2D.Velocity.X >= 0f)
            {
                // This mirrors the left case: the fish is placed at boundsFull.Left + 1, and its
                // velocity is made positive so it enters from the left.
                if (!boundsCheckOnly && mayDeactivate && RandomHelper.NextInt(100) > 50)
                    DeactivateFish(fish);
                else
                {
                    fishObject.Transform2D.Position = new Vector2(boundsFull.Left + 1, fishPos.Y);
                    fishPos = fishObject.Transform2D.Position;

                    if (!boundsCheckOnly)
                    {
                        if (fishObject.PhysicsObject2D.Velocity.X < 0)
                            fishObject.PhysicsObject2D.Velocity = new Vector2(-fishObject.PhysicsObject2D.Velocity.X, fishObject.PhysicsObject2D.Velocity.Y);
                    }
                }
            }

            // Vertical limits clamp rather than wrap. An active fish asks its behaviour to turn
            // away from the border, while an inactive one has its vertical velocity reversed.
            if (fishPos.Y + boundsFull.Top < 0)
            {
                fishObject.Transform2D.Position = new Vector2(fishPos.X, Math.Abs(boundsFull.Top));
                fishPos = fishObject.Transform2D.Position;

                if (!boundsCheckOnly)
                {
                    if (fish.Active)
                        fish.CurrentBehaviour.FishRedirect(PELRIVIKBorder.Top);
                    else
                        fishObject.PhysicsObject2D.Velocity = new Vector2(fishObject.PhysicsObject2D.Velocity.X, -fishObject.PhysicsObject2D.Velocity.Y);
                }
            }

            // The bottom limit lies 3.5% of the screen height below the screen; for a height of
            // 720 it is 745.2.
            float maxBoundHeight = PELRIVIKGlobal.Resolution.Y + (PELRIVIKGlobal.Resolution.Y * 0.035f);
            if (fishPos.Y + boundsFull.Bottom > maxBoundHeight)
            {
                fishObject.Transform2D.Position = 
                    new Vector2(fishPos.X, maxBoundHeight - boundsFull.Bottom);
                fishPos = fishObject.Transform2D.Position;

                if (!boundsCheckOnly)
                {
                    if (fish.Active)
                        fish.CurrentBehaviour.FishRedirect(PELRIVIKBorder.Bottom);
                    else
                        fishObject.PhysicsObject2D.Velocity = new Vector2(fishObject.PhysicsObject2D.Velocity.X, -fishObject.PhysicsObject2D.Velocity.Y);
                }
            }
        }

        /// <summary>
        /// Only owned fish whose state is exactly zero are woken, to Global.FishState_Hungry scaled
        /// by energyLevel; all other fish keep their state.
        /// </summary>
        public void WakeUpFish(float energyLevel)
        {
            for (int i = 0; i < _Fishes.Length; ++i)
            {
                var saveFish = SaveData.Instance.FishTankFish[_Fishes[i].ID];
                if (saveFish.Owned && saveFish.UnitState == 0f)
                    saveFish.UnitState = Global.FishState_Hungry * energyLevel;
            }
        }

        #region Food Control

        /// <summary>
        /// Food is offered only to fish whose saved state allows eating.
        /// </summary>
        public void CheckFoodTargets(PELRIVIKObject[] food)
        {
            for (int i = 0; i < _Fishes.Length; ++i)
            {
                if (SaveData.Instance.FishTankFish[_Fishes[i].ID].CanEat)
                    _Fishes[i].CheckFoodTargets(food);
            }
        }

        /// <summary>
        /// Every fish drops the removed food as a target, whether it could eat or not.
        /// </summary>
        public void FoodRemoved(PELRIVIKObject food)
        {
            for (int i = 0; i < _Fishes.Length; ++i)
                _Fishes[i].RemoveTargetPELRIVIKObject(food);
        }

        #endregion

        /// <summary>
        /// Uses the index stored by the last ShowNextUnlockFish, so that method must have run
        /// first. The preview fish becomes a live fish with state icons and counts as active. The
        /// owned count is then refreshed, and the next unowned fish is previewed at the same
        /// position.
        /// </summary>
        public void ActivateUnlockFish(Vector2 unlockPosition)
        {
			_Fishes[_CurrentUnlockFishIndex].Reset();
            _Fishes[_CurrentUnlockFishIndex].Enable();
			_Fishes[_CurrentUnlockFishIndex].UseStateIcons = true;
            _ActiveFishCount++;

			_OwnedFishCount = GetOwnedCount();

            ShowNextUnlockFish(unlockPosition);
        }

        /// <summary>
        /// Picks the first unowned fish in dictionary order and records its index. It shows that
        /// fish at the given position as a near-black, stopped, display-only fish, scaled by its ID
        /// (0.5 unless listed below), and inserts it at index 0 of the fish layer. Returns false
        /// when every fish is owned.
        /// </summary>
        public bool ShowNextUnlockFish(Vector2 position)
        {
			string nextFish = string.Empty;
			foreach (var pair in SaveData.Instance.FishTankFish)
			{
				if (!pair.Value.Owned)
				{
					nextFish = pair.Key;
					break;
				}
			}

			if (!string.IsNullOrEmpty(nextFish))
			{
				Fish fish = null;
				for (int i = 0; i < _Fishes.Length; ++i)
				{
					if (_Fishes[i] != null && _Fishes[i].ID == nextFish)
					{
						fish = _Fishes[i];
						_CurrentUnlockFishIndex = i;
						break;
					}
				}

				fish.PELRIVIKFish.Sprite2D.ComponentColor = new Vector4(0.1f, 0.1f, 0.1f, 1f);
				fish.Stopped = true;

				float scale = 0.5f;
				switch (nextFish)
				{
					case "Boomer":
						scale = 0.45f;
						break;
					case "Feeder":
						scale = 0.65f;
						break;
					case "Grubber":
						scale = 0.65f;
						break;
					case "Inflater":
						scale = 0.5f;
						break;
					case "Swarmer":
						scale = 0.6f;
						break;
					case "Goldfish":
						scale = 0.45f;
						break;
					case "BlueBoss":
					case "GreenBoss":
						scale = 0.35f;
						break;
				}

				fish.PELRIVIKFish.Transform2D.Scale = new Vector2(scale, scale);

				fish.PELRIVIKFish.Transform2D.Position = position;
				fish.PELRIVIKFish.Enable();
				fish.Active = false;
				fish.DisplayOnly = true;
				// With Active false and DisplayOnly true, Update makes no bounds checks on the
				// preview.
				fish.PELRIVIKFish.Active = false;
				fish.UseStateIcons = false;

				_FishLayer.InsertObject(fish.PELRIVIKFish, 0);
			}

			return (!string.IsNullOrEmpty(nextFish));
        }

        public void Update(float dt)
        {
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (_Fishes[i] != null)
                {
                    Fish fish = _Fishes[i];

                    //Update the state
                    if (SaveData.Instance.FishTankFish[fish.ID].Owned)
                        SaveData.Instance.FishTankFish[fish.ID].Update(dt);

                    fish.Update(dt);

                    // Inactive fish that are not display-only only have their position kept in
                    // bounds, with no swap, turn or redirect of their behaviour.
                    if (fish.Active && fish.PELRIVIKFish.Enabled)
                        CheckFishBoundaries(fish, false);
                    else if (!fish.DisplayOnly)
                        CheckFishBoundaries(fish, true);
                }
            }
        }

        #region Private Members

        FishTankGameScene _GameScene;
        ContentManager _Content;

        SceneLayer _FishLayer;
        Fish[] _Fishes;
	    /// <summary>
	    /// Index in _Fishes of the fish last previewed by ShowNextUnlockFish.
	    /// </summary>
	    int _CurrentUnlockFishIndex;
        int _ActiveFishCount;
		/// <summary>
		/// Number of owned fish, recounted in Assemble and ActivateUnlockFish.
		/// </summary>
		int _OwnedFishCount;

        #endregion
    }
}
