/*
 * Runs one round of a shooting minigame from a fixed pool of thirty fish (six boomers, then
 * standard fish) plus one goldfish kept outside the pool. The scene drives it through Update and
 * CheckFishHit. Update releases standard fish in waves from below the screen whenever none are
 * live, and retargets them on short random timers. It sends untouched fish off screen when the
 * round timer runs out and removes those that leave. FishDestroyed and the out-of-bounds path
 * share the _ActiveFish count that, with the spent quota, marks the round complete.
 */
using System;
using VallaTo.Audio;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.Physics;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using JalvoTra;

namespace JalvoTra.Core
{
	public class FishHunt2FishController : IFishControl
	{
		/// <summary>
		/// Pool size; _Fishes is allocated once with this many slots and its fish are reused across
		/// waves.
		/// </summary>
		private const int MaxFishOnScreen = 30;
		private const int MaxBoomers = 6;
		/// <summary>
		/// Indices into each fish's ExtraData. Boomers get a one-element array holding only
		/// Data_Type (1), standard fish (2) use all five slots, and the goldfish (3) uses four, up
		/// to Data_ElapsedTime.
		/// </summary>
		private const int Data_Type = 0;
		private const int Data_Timer = 1;
		private const int Data_Time = 2;
		private const int Data_ElapsedTime = 3;
		private const int Data_MovingOff = 4;
		/// <summary>
		/// Bounds in seconds for the random wait before each goldfish appearance.
		/// </summary>
		private const float MinGoldfishTime = 2f;
		private const float MaxGoldfishTime = 4.5f;

		private IGameScene _GameScene;
		private ContentManager _Content;
		private SceneLayer _FishLayer;

		private int _RoundNumber = 0;
		private Fish[] _Fishes;
		private Fish _GoldFish;
		private int _FishLeftInRound;
		private int _ActiveFish;
		private float _CurrentRoundTimer;
		private float _GoldfishTime;
		private float _GoldfishTimer;
		/// <summary>
		/// Range in seconds for how long a standard fish keeps one wander target before SetTarget
		/// picks another.
		/// </summary>
		private float _MinMoveTime = 0.75f;
		private float _MaxMoveTime = 1f;
		/// <summary>
		/// These starting values are replaced in the constructor by round-based values.
		/// </summary>
		private float _VelocityMultiplier = 2.5f;
		private int _CurrentMaxFish = 3;
		private float _GoldfishVelocityMultiplier = 6f;
		private float _CurrentFishScale = 0.125f;
		private float _CurrentRoundTime = 27;

		public FishHunt2FishController(IGameScene gameScene,
			ContentManager content,
			SceneLayer fishLayer,
			int fishPerRound, int roundNumber)
		{
			_GameScene = gameScene;
			_Content = content;
			_FishLayer = fishLayer;
			_FishLeftInRound = fishPerRound;

			// First goldfish wait; Update draws a new one after each appearance.
			_GoldfishTime = RandomHelper.NextFloat(MinGoldfishTime, MaxGoldfishTime);

			// Each difficulty value ramps with the round and is clamped. Round 1 gives speed 1.2,
			// one fish per wave, scale 0.875, a 9.5 s round timer and goldfish speed 3.5. Round 4
			// gives 1.8, three fish, 0.5, 8 s and 5. From round 7 the scale sits at its 0.125
			// floor.
			_VelocityMultiplier = Math.Min(2.5f, 1f + (roundNumber * 0.2f));
			_CurrentMaxFish = Math.Min(3, roundNumber);
			_CurrentFishScale = Math.Max(0.125f, 1f - (roundNumber * 0.125f));
			_CurrentRoundTime = Math.Max(5f, 10f - (roundNumber * 0.5f));
			_GoldfishVelocityMultiplier = Math.Min(6f, 3f + (roundNumber * 0.5f));

			_RoundNumber = roundNumber;

			// Assemble loads resources through _Content and _GameScene, so it must run after they
			// are assigned.
			Assemble();
		}

		public Fish[] Fishes
		{
			get { return _Fishes; }
		}

		public Fish GoldFish
		{
			get { return _GoldFish; }
		}

		public int FishLeftInRound
		{
			get { return _FishLeftInRound; }
		}

		public int ActiveFish
		{
			get { return _ActiveFish; }
		}

		public int FishHit { get; private set; }

		public bool RoundComplete { get; private set; }

		private void Assemble()
		{
			_Fishes = new Fish[MaxFishOnScreen];

			for (int i = 0; i < _Fishes.Length; i++)
			{
				// Cycles through the standard fish IDs so later slots reuse the list; with 10 IDs,
				// slot 13 gets ID 3.
				int index = WrapIndex(i, GameData.Instance.StandardFishIDS.Count);

				// first slots are boomers
				if (i < MaxBoomers)
				{
					_Fishes[i] = CreateFish("Boomer", PhysicsIDS.Fish, 0f, true);
					_Fishes[i].PELRIVIKFish.Sprite2D.AnimationComponent.SetAnimation("Warning");
					_Fishes[i].ExtraData = new float[1];
					_Fishes[i].ExtraData[Data_Type] = 1f;
					// Boom is the only behaviour enabled; CheckFishHit switches to it when a
					// boomer is struck.
					_Fishes[i].ImplementedStates = FishBehaviour.Boom;
					_Fishes[i].ImmediateBoom = true;
				}
				else
				{
					_Fishes[i] = CreateFish(GameData.Instance.StandardFishIDS[index],
						PhysicsIDS.Fish, 0f, true);
					_Fishes[i].ImplementedStates = FishBehaviour.None;
					_Fishes[i].TargetWhenInactive = true;
					_Fishes[i].ExtraData = new float[5];
					_Fishes[i].ExtraData[Data_Type] = 2f;
					// First wander interval; Update draws a new one each time the fish retargets.
					_Fishes[i].ExtraData[Data_Time] = RandomHelper.NextFloat(_MinMoveTime, _MaxMoveTime);
				}
				// Disabled fish are the free ones GetNextFishIndex chooses from, so every pool
				// fish starts available.
				_Fishes[i].Disable();
				_Fishes[i].PELRIVIKFish.PhysicsObject2D.Resting = true;
				_Fishes[i].PELRIVIKFish.PhysicsObject2D.MaxVelocity = 2250000f;
			}

			// The goldfish gets its own physics ID, a force radius and a higher speed cap, and
			// GetNextFishIndex never selects it.
			_GoldFish = CreateFish("Goldfish", PhysicsIDS.Goldfish,
				Global.GoldFishForceRadius, true);
			_GoldFish.PELRIVIKFish.PhysicsObject2D.MaxVelocity = 4000000f;
			_GoldFish.ScaleMinVelocityImpulse(8f);
			_GoldFish.PELRIVIKFish.PhysicsObject2D.HeadingLerpFactor = 1f;
			_GoldFish.ImplementedStates = FishBehaviour.None;
			_GoldFish.ExtraData = new float[4];
			_GoldFish.ExtraData[Data_Type] = 3f;
			_GoldFish.Disable();
		}

		/// <summary>
		/// Maps an index into 0..max-1: 13 with max 10 gives 3, and so does -13; indices already in
		/// range pass through.
		/// </summary>
		private int WrapIndex(int index, int max)
		{
			if (index >= max)
			{
				index %= max;
			}
			else if (index < 0)
			{
				index = Math.Abs(index) % max;
			}
			return index;
		}

		private Fish CreateFish(string ID, PhysicsIDS physicsID,
			float squareForceRadius, bool noPollution)
		{
			FishDefinition definition = GameData.Instance.FishDefinitions[ID];
			// At night, Day in the group name is replaced with Night so the night variant of the
			// resource group loads.
			string groupName = SaveData.Instance.IsNight() ? definition.ResourceGroup.Replace("Day", "Night") : definition.ResourceGroup;
			ResourceManager fishResource = _Content.Load<ResourceManager>("Res_" + groupName);

			Fish fish = new Fish(_GameScene, this, ID, definition, physicsID,
				squareForceRadius, fishResource, true);
			fish.NoPollution = noPollution;
			fish.NoBlastOnHit = true;
			fish.HitTimeMultiplier = 1.5f;
			fish.UseReverseScaling = false;

			// Registered with physics once here; later resets only add the fish to the scene
			// layer.
			_GameScene.Physics.AddObject(fish.PELRIVIKFish);

			return fish;
		}

		/// <summary>
		/// Picks a random disabled pool fish whose IsSpecial matches in two passes: the first
		/// counts candidates, the second returns the pick-th one. pick is one-based because count
		/// is incremented before the comparison. With 5 candidates and a roll of 2, pick is 3 and
		/// the third candidate's slot is returned. Returns -1 when nothing matches.
		/// </summary>
		private int GetNextFishIndex(bool special)
		{
			int count = 0;
			int pick = 0;

			for (int i = 0; i < _Fishes.Length; i++)
			{
				if (!_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].Definition.IsSpecial == special)
				{
					count++;
				}
			}

			if (count > 0)
			{
				pick = RandomHelper.NextInt(count) + 1;
				count = 0;
				for (int i = 0; i < _Fishes.Length; i++)
				{
					if (!_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].Definition.IsSpecial == special)
					{
						count++;
						if (count == pick)
						{
							return i;
						}
					}
				}
			}

			return -1;
		}

		private void ReleaseStandardFish()
		{
			int index = GetNextFishIndex(false);
			ResetFish(_Fishes[index]);
		}

		private void ResetFish(Fish fish)
		{
			Vector2 startPosition = Vector2.Zero;

			fish.Reset();

			// Bounds.Width plus Bounds.X serves as the edge margin for spawning and clamping.
			float halfWidth = fish.PELRIVIKFish.BoundingShape.Bounds.Width + fish.PELRIVIKFish.BoundingShape.Bounds.X;
			float halfHeight = fish.PELRIVIKFish.BoundingShape.Bounds.Height + fish.PELRIVIKFish.BoundingShape.Bounds.Y;
			float xPos = RandomHelper.NextFloat(halfWidth, PELRIVIKGlobal.Resolution.X - halfWidth);
			// Spawns just past the bottom edge (y = height + margin) at a random x, so the fish
			// swims in from below.
			startPosition = new Vector2(xPos, PELRIVIKGlobal.Resolution.Y + halfHeight);

			fish.PELRIVIKFish.Transform2D.Position = startPosition;
			fish.Enable();
			fish.Active = false;
			fish.Stopped = true;
			// An upward unit velocity gives SetTarget a heading, so the first target lies roughly
			// above the spawn point.
			fish.PELRIVIKFish.PhysicsObject2D.Velocity = new Vector2(0f, -1f);
			fish.UseReverseScaling = false;
			// Full health is the definition's health times the round scale; elsewhere a fish
			// counts as untouched only while UnitHealth still equals exactly this product.
			fish.UnitHealth = fish.Definition.InitialHealthUnit * _CurrentFishScale;

			// Only non-special fish have their wander timers and moving-off flag cleared.
			if (!fish.Definition.IsSpecial)
			{
				fish.ExtraData[Data_Timer] = 0f;
				fish.ExtraData[Data_ElapsedTime] = 0f;
				fish.ExtraData[Data_MovingOff] = 0f;
			}

			SetTarget(fish);
			fish.Stopped = false;

			_FishLayer.AddObject(fish.PELRIVIKFish);

			// Each release uses one of the round's quota and adds one to the live count that
			// Update and FishDestroyed keep balanced.
			_FishLeftInRound -= 1;
			_ActiveFish += 1;
		}

		private void ResetGoldfish()
		{
			float halfWidth = _GoldFish.PELRIVIKFish.BoundingShape.Bounds.Width + _GoldFish.PELRIVIKFish.BoundingShape.Bounds.X;
			float halfHeight = _GoldFish.PELRIVIKFish.BoundingShape.Bounds.Height + _GoldFish.PELRIVIKFish.BoundingShape.Bounds.Y;
			// Swims along the row y = 1.5 × halfHeight, entering just beyond one side and aiming
			// 1.5 margins past the other, so TargetReached comes only after it has left the
			// screen.
			Vector2 startPosition = new Vector2(0f, halfHeight * 1.5f);
			Vector2 targetPosition = Vector2.Zero;
			int dir = RandomHelper.NextInt(0, 100);

			if (dir < 50)
			{
				// go left to right
				startPosition.X = -halfWidth;
				targetPosition.X = PELRIVIKGlobal.Resolution.X + (halfWidth * 1.5f);
			}
			else
			{
				// go right to left
				startPosition.X = PELRIVIKGlobal.Resolution.X + halfWidth;
				targetPosition.X = -(halfWidth * 1.5f);
			}
			targetPosition.Y = startPosition.Y;

			_GoldFish.Reset();
			// Goldfish health is half the round scale, e.g. 0.4375 in round 1.
			_GoldFish.UnitHealth = _CurrentFishScale * 0.5f;
			// Restarted so CheckFishHit can tell a hit within 0.7 s of appearing.
			_GoldFish.ExtraData[Data_ElapsedTime] = 0f;
			_GoldFish.PELRIVIKFish.Transform2D.Position = startPosition;
			_GoldFish.SetTarget(targetPosition, _GoldfishVelocityMultiplier, false, 2500f);
			_GoldFish.Enable();
			_FishLayer.AddObject(_GoldFish.PELRIVIKFish);
		}

		/// <summary>
		/// Picks a point 100 units along the current heading turned by a random ±50 degrees. The
		/// point is clamped inside the side margins, with y between the margin and 0.75 × (height −
		/// margin). A fish moving straight up has heading -90 degrees, so its new direction falls
		/// between -140 and -40 degrees.
		/// </summary>
		private void SetTarget(Fish fish)
		{
			float halfWidth = fish.PELRIVIKFish.BoundingShape.Bounds.Width + fish.PELRIVIKFish.BoundingShape.Bounds.X;
			float halfHeight = fish.PELRIVIKFish.BoundingShape.Bounds.Height + fish.PELRIVIKFish.BoundingShape.Bounds.Y;
			Vector2 currentDir = fish.PELRIVIKFish.PhysicsObject2D.Velocity;
			currentDir.Normalize();
			float rot = MathHelper.ToDegrees((float)Math.Atan2(currentDir.Y, currentDir.X));
			float addRot = MathHelper.ToRadians(rot + RandomHelper.NextFloat(-50f, 50f));
			Vector2 targetPoint = fish.PELRIVIKFish.Transform2D.Position;
			targetPoint.X = MathHelper.Clamp(targetPoint.X + ((float)Math.Cos(addRot) * 100f), halfWidth, PELRIVIKGlobal.Resolution.X - halfWidth);
			targetPoint.Y = MathHelper.Clamp(targetPoint.Y + ((float)Math.Sin(addRot) * 100f), halfHeight, (PELRIVIKGlobal.Resolution.Y - halfHeight) * 0.75f);
			
			fish.SetTarget(targetPoint, _VelocityMultiplier, false, 100f);
		}

		/// <summary>
		/// Sends the fish 500 units past the side edge its x is nearer, at a random height and
		/// twice the wander speed. Data_MovingOff is set so Update stops giving it wander targets.
		/// </summary>
		private void SetOffScreenTarget(Fish fish)
		{
			Vector2 targetPoint = Vector2.Zero;
			float halfHeight = fish.PELRIVIKFish.BoundingShape.Bounds.Height + fish.PELRIVIKFish.BoundingShape.Bounds.Y;

			if (fish.PELRIVIKFish.Transform2D.Position.X < PELRIVIKGlobal.Resolution.X / 2)
			{
				// move left
				targetPoint.X = -500;
			}
			else
			{
				// move right
				targetPoint.X = PELRIVIKGlobal.Resolution.X + 500;
			}
			targetPoint.Y = RandomHelper.NextFloat(halfHeight, PELRIVIKGlobal.Resolution.Y - halfHeight);
			fish.SetTarget(targetPoint, _VelocityMultiplier * 2f, false, 100f);
			fish.ExtraData[Data_MovingOff] = 1f;
		}

		public void ActivateSwarmersPosition(Vector2 position)
		{
		}

		/// <summary>
		/// Does nothing here; the goldfish appears through the timer in Update.
		/// </summary>
		public void ActivateGoldFish()
		{
		}

		public void DisableGoldfish()
		{
		}

		/// <summary>
		/// A hit on a fish with Weight above 1 plays one of two hit sounds, while a hit on a
		/// lighter fish stays silent. A non-hit picks a death sound by roll band: under 100, under
		/// 200, or the rest.
		/// </summary>
		public void PlayFishSound(Fish fish, bool hit)
		{
			string soundID = string.Empty;

			if (hit && fish.Definition.Weight > 1)
			{
				if (RandomHelper.NextInt(100) >= 50)
				{
					soundID = "FishHit1";
				}
				else
				{
					soundID = "FishHit2";
				}
			}
			if (!hit)
			{
				int roll = RandomHelper.NextInt(300);

				if (roll < 100)
				{
					soundID = "FishDie1";
				}
				else if (roll < 200)
				{
					soundID = "FishDie2";
				}
				else
				{
					soundID = "FishDie3";
				}
			}

			if (!String.IsNullOrEmpty(soundID))
			{
				_GameScene.PlaySound(soundID);
			}
		}

		/// <summary>
		/// Tests one bubble against each enabled, untouched pool fish and the goldfish, returning
		/// points earned and adding struck standard fish to fishCount. A standard fish's hit value
		/// is multiplied by 5 divided by its wander seconds, never below 1. A hit after 0.5 s gives
		/// ×10, after 2.5 s ×2, and after 5 s or more ×1. The bonus is truncated to int, so 1.6 s
		/// gives ×3.
		/// </summary>
		public int CheckFishHit(Bubble bub, ref int fishCount)
		{
			int bubHit = 0;

			for (int i = 0; i < _Fishes.Length; i++)
			{
				if (_Fishes[i] != null && _Fishes[i].PELRIVIKFish.Enabled &&
					_Fishes[i].UnitHealth == _Fishes[i].Definition.InitialHealthUnit * _CurrentFishScale)
				{
					if (!_Fishes[i].Definition.IsSpecial)
					{
						int hit = (int)_Fishes[i].Hit(bub, 4f);
						float elTime = _Fishes[i].ExtraData[Data_ElapsedTime];
						float multi = Math.Max(1f, 5f / elTime);
						bubHit += hit * (int)multi;
						if (hit > 0)
						{
							// Counts the fish and reports it to the scene as taken out by a hit.
							_Fishes[i].UseReverseScaling = true;
							fishCount += 1;
							((FishHunt2GameScene)_GameScene).FishDeactivated(true);
						}
					}
					else
					{
						// Boomers earn no points; they are activated and switched to Boom only
						// when Hit returns -1.
						if ((_Fishes[i].ImplementedStates & FishBehaviour.Boom) == FishBehaviour.Boom)
						{
							if (_Fishes[i].Hit(bub, 1f, true) == -1f)
							{
								_Fishes[i].Active = true;
								_Fishes[i].ChangeBehaviour(FishBehaviour.Boom);
							}
						}
					}
				}
			}

			if (_GoldFish.PELRIVIKFish.Enabled)
			{
				int hit = (int)_GoldFish.Hit(bub, 4f);
				if (hit > 0)
				{
					float elTime = _GoldFish.ExtraData[Data_ElapsedTime];
					// A goldfish hit within 0.7 s of appearing is a fast death. The scene is
					// passed the hit times the round number, so hit 2 in round 3 passes 6.
					bool fastDeath = elTime <= 0.7f;
					bubHit += hit;
					((FishHunt2GameScene)_GameScene).HitGoldfish(hit * _RoundNumber, _GoldFish.PELRIVIKFish.Transform2D.Position, fastDeath);
				}
			}

			return bubHit;
		}

		/// <summary>
		/// Takes the fish off the layer. A pool fish lowers the live count and adds to both the
		/// round and saved hit totals. The goldfish is only disabled, so Update's timer can bring
		/// it back.
		/// </summary>
		public void FishDestroyed(Fish fish)
		{
			_FishLayer.RemoveObject(fish.PELRIVIKFish);
			if (!_GoldFish.Equals(fish))
			{
				_ActiveFish -= 1;
				SaveData.Instance.FishHunt2_TotalFishHit += 1;
				FishHit += 1;
			}
			else
			{
				_GoldFish.Disable();
			}
		}

		public void Update(float dt)
		{
			// Runs first, so once the quota is spent and the last fish is gone, RoundComplete is
			// set and nothing else updates.
			if (_ActiveFish == 0 && _FishLeftInRound <= 0)
			{
				RoundComplete = true;
				return;
			}

            // Releases standard fish if no fish are alive
			if (_ActiveFish == 0)
			{
				// A wave holds up to _CurrentMaxFish, fewer near the end of the quota: with 2 left
				// and a max of 3, two are released. The round timer restarts so each wave gets the
				// full time.
				int max = Math.Min(_FishLeftInRound, _CurrentMaxFish);
				for (int i = 0; i < max; i++)
				{
					ReleaseStandardFish();
				}
				_CurrentRoundTimer = 0f;
				((FishHunt2GameScene)_GameScene).FishActivated(max);
			}

			if (!_GoldFish.PELRIVIKFish.Enabled)
			{
				// The goldfish wait advances only while it is off screen.
				_GoldfishTimer += dt;
				if (_GoldfishTimer >= _GoldfishTime)
				{
					ResetGoldfish();
					_GoldfishTime = RandomHelper.NextFloat(MinGoldfishTime, MaxGoldfishTime);
					_GoldfishTimer = 0f;
				}
			}
			else
			{
				_GoldFish.Update(dt);
				_GoldFish.ExtraData[Data_ElapsedTime] += dt;
				
				// Reaching its target past the far edge ends the appearance with no hit.
				if (_GoldFish.TargetReached)
				{
					_GoldFish.Disable();
					_FishLayer.RemoveObject(_GoldFish.PELRIVIKFish);
				}
			}

			_CurrentRoundTimer += dt;
			// When a wave outlives the round time, every enabled, untouched standard fish swims
			// off; the timer restarts so this fires once per expiry.
			if (_ActiveFish > 0 && _CurrentRoundTimer >= _CurrentRoundTime)
			{
				// make fish swim off screen
				for (int i = 0; i < _Fishes.Length; i++)
				{
					Fish fish = _Fishes[i];
					if (fish.PELRIVIKFish.Enabled &&
						fish.UnitHealth == fish.Definition.InitialHealthUnit * _CurrentFishScale &&
						fish.ExtraData[Data_Type] == 2f)
					{
						SetOffScreenTarget(fish);
					}
				}
				_CurrentRoundTimer = 0f;
			}

			for (int i = 0; i < _Fishes.Length; i++)
			{
				if (_Fishes[i] != null)
				{
					Fish fish = _Fishes[i];
					fish.Update(dt);
					bool doFishAction = false;

                    // Fish is moving off screen
					if (fish.ExtraData[Data_Type] == 2f && fish.ExtraData[Data_MovingOff] > 0f)
					{
						// Moving-off fish keep their off-screen target and stop gaining
						// ElapsedTime, which freezes their bonus in CheckFishHit.
						doFishAction = true;
					}

                    // Change target for fish still wandering on screen
					if (!doFishAction && fish.ExtraData[Data_Type] == 2f)
					{
						fish.ExtraData[Data_ElapsedTime] += dt;
						fish.ExtraData[Data_Timer] += dt;
						
						// A new target is chosen when the interval expires or the current target
						// is reached, whichever comes first.
						if (fish.ExtraData[Data_Timer] >= fish.ExtraData[Data_Time] ||
							fish.TargetReached)
						{
							fish.ExtraData[Data_Timer] = 0f;
							fish.ExtraData[Data_Time] = RandomHelper.NextFloat(_MinMoveTime, _MaxMoveTime);
							SetTarget(fish);
						}
					}

					// An untouched fish outside the screen leaves play here, and non-special ones
					// are reported to the scene with false.
					if (fish.PELRIVIKFish.Enabled &&
						fish.UnitHealth == fish.Definition.InitialHealthUnit * _CurrentFishScale &&
						fish.OutOfBounds(true))
					{
						if (!fish.Definition.IsSpecial)
						{
							((FishHunt2GameScene)_GameScene).FishDeactivated(false);
						}

						fish.Disable();
						// A miss leaves the round without counting as a hit (FishDestroyed counts hits).
						_FishLayer.RemoveObject(fish.PELRIVIKFish);
						_ActiveFish -= 1;
					}
				}
			}
		}
	}
}
