/*
 * Runs a fixed pool of fish for one shooting mode. A spawn revives a disabled pool entry and
 * launches it upward from the bottom edge, and disabling a fish returns it to the pool. Update
 * drives each frame: a random countdown fires fish, each fish is ticked and culled when it leaves
 * the screen, and every fifteen seconds a round ends and the spawn interval shrinks. CheckFishHit
 * scores a bubble against live fish that still have full health. Destroyed and missed fish are
 * totalled for the properties.
 */
using System;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace JalvoTra.Core
{
    public class FishHunt2FishControllerOLD : IFishControl
    {
        //Const
        const int MaxFish = 50;
        const int MaxBoomers = 6;
        const float RoundFinishTime = 15f;
        /// <summary>
        /// At the end of each round, both spawn interval bounds are scaled by this factor, down to
        /// the floors set in Update.
        /// </summary>
        const float FrequencyMultiplier = 0.9f;
        const float AccelMultiplier = 1.1f;
        const float GravityMultiplier = 1.1f;
        //Fields
        IGameScene _GameScene;
        ContentManager _Content;
        SceneLayer _FishLayer;
        Fish[] _Fishes;
        float _MinFrequency;
        float _MaxFrequency;
        float[] _Timer;
        float _RoundTimer;
        int _RoundNumber;
        float _FishAcceleration;
        int _TotalFishMissed;
        int _TotalFishDestroyed;
        
        //Constructors
        public FishHunt2FishControllerOLD(IGameScene gameScene, ContentManager content, SceneLayer fishLayer,
                                    float minFrequency, float maxFrequency)
        {
            _GameScene = gameScene;
            _Content = content;
            _FishLayer = fishLayer;
            _MinFrequency = minFrequency;
            _MaxFrequency = maxFrequency;
            _Timer = new float[2];
            _Timer[0] = RandomHelper.NextFloat(_MinFrequency, _MaxFrequency);
            _RoundNumber = 0;
            // Launch strength. ResetFish multiplies it by 128, so the impulse is 8.5 * 128 = 1088.
            _FishAcceleration = 8.5f;
            _TotalFishDestroyed = 0;
            _TotalFishMissed = 0;
            
            Assemble();
        }
        
        //Methods
        Fish CreateFish(string ID, PhysicsIDS physicsID, float squareForceRadius, bool noPollution)
        {
            FishDefinition def = GameData.Instance.FishDefinitions[ID];
            string resGroup = def.ResourceGroup;
            if (SaveData.Instance.IsNight()) //"Day" has been appended to the ResourceGroup name
            {
                resGroup = resGroup.Replace("Day", "Night");
            }
            // The fish is registered with physics here, but it only joins the draw layer when
            // ResetFish fires it.
            ResourceManager resource = _Content.Load<ResourceManager>("Res_" + resGroup);
            Fish fish = new Fish(_GameScene, this, ID, def, physicsID, squareForceRadius, resource, true);
            fish.NoPollution = noPollution;
            _GameScene.Physics.AddObject(fish.PELRIVIKFish);
            return fish;
        }
        
        void Assemble()
        {
            _Fishes = new Fish[MaxFish];
            
            for (int i = 0; i < _Fishes.Length; i++)
            {
                // Cycles the standard IDs by slot. With four IDs, slots 6, 7 and 8 map to 2, 3 and
                // 0.
                int idIndex = this.WrapIndex(i, GameData.Instance.StandardFishIDS.Count);
                if (i < MaxBoomers)
                {
                    _Fishes[i] = CreateFish("Boomer", PhysicsIDS.Fish, 0, true);
                    _Fishes[i].PELRIVIKFish.Sprite2D.AnimationComponent.SetAnimation("Warning");
                    _Fishes[i].ImplementedStates = FishBehaviour.Boom;
                    // Boomers start in the warning animation and carry only the Boom flag, which
                    // CheckFishHit and Update test.
                    _Fishes[i].ImmediateBoom = true;
                }
                else
                {
                    _Fishes[i] = CreateFish(GameData.Instance.StandardFishIDS[idIndex], PhysicsIDS.Fish, 0, true);
                    _Fishes[i].ImplementedStates = FishBehaviour.None;
                }
                _Fishes[i].Disable();
                _Fishes[i].PELRIVIKFish.PhysicsObject2D.Resting = false;
                _Fishes[i].PELRIVIKFish.PhysicsObject2D.MaxVelocity = 25000000;
            }
        }
        
        /// <summary>
        /// Folds an index into the range [0, max). Large values keep the remainder and negative
        /// values use their magnitude, so (7, 3) gives 1 and (-5, 3) gives 2.
        /// </summary>
        int WrapIndex(int index, int max)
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
        
        /// <summary>
        /// Returns a random disabled slot whose IsSpecial matches the request, or -1 if there is
        /// none. The first pass counts candidates, and the draw plus one gives a 1-based rank. The
        /// second pass returns the slot at that rank: with matches at slots 2, 9 and 14, rank 2
        /// returns 9.
        /// </summary>
        int GetNextFishIndex(bool special)
        {
            int numAvailableFishes = 0;
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (!_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].Definition.IsSpecial == special)
                {
                    numAvailableFishes++;
                }
            }
            if (numAvailableFishes > 0)
            {
                int next = RandomHelper.NextInt(numAvailableFishes) + 1;
                int count = 0;
                for (int i = 0; i < _Fishes.Length; i++)
                {
                    if (!_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].Definition.IsSpecial == special)
                    {
                        count++;
                        if (count == next)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }
        
        void FireFish()
        {
			bool special = false;
			// Special fish are tried only after four rounds have ended, and only on a roll above
			// 80. If no special fish is free, nothing spawns and there is no fallback to a
			// standard fish.
			if (_RoundNumber > 3 && RandomHelper.NextFloat(0, 100) > 80)
			{
			    special = true;
			}
			int index = GetNextFishIndex(special);
			if (index >= 0)
			{
				this.ResetFish(_Fishes[index]);
			}
		}
        
        void ResetFish(Fish fish)
        {
            fish.Reset();
            Vector2 pos = Vector2.Zero;
            Vector2 force = Vector2.Zero;
            
            // Bounds width plus its X offset is the horizontal margin that keeps the fish fully on
            // screen. floorMin does the same against the bottom edge.
            float leftSideDist = fish.PELRIVIKFish.BoundingShape.Bounds.Width + fish.PELRIVIKFish.BoundingShape.Bounds.X;
            float floorMin = fish.PELRIVIKFish.BoundingShape.Bounds.Height + fish.PELRIVIKFish.BoundingShape.Bounds.Y;
            
            float posX = RandomHelper.NextFloat(leftSideDist, PELRIVIKGlobal.Resolution.X - leftSideDist);
            // Near 1 at the left margin, falling to near 0 at the right. The fish is placed at
            // Resolution.X * angleProjector, which mirrors the sampled X inside the margins.
            float angleProjector = 1 - Math.Min(1, posX / PELRIVIKGlobal.Resolution.X);
            
            float angle = 0;
            // Fish placed on the left half aim between -90 and -60 degrees, tilting right, and
            // fish placed on the right half tilt left, so both head toward the middle. For
            // example, width 800 and posX 600 give a projector of 0.25, a placement at x = 200 and
            // a rightward tilt.
            bool leftFire = angleProjector < 0.5f;
            float angleMin = -90;
            float angleMax = -120;
            if (leftFire)
            {
                angleMax = -60;
            }
            angle = RandomHelper.NextFloat(angleMin, angleMax);
            
            pos = new Vector2(PELRIVIKGlobal.Resolution.X * angleProjector, PELRIVIKGlobal.Resolution.Y - floorMin);
            fish.PELRIVIKFish.Transform2D.Position = pos;
            angle = MathHelper.ToRadians(angle);
            // Negative angles give a negative Y component, which points upward from the start near
            // the bottom. At -90 degrees the impulse is about (0, -1088).
            force = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * (_FishAcceleration * 128f);
			
			
            fish.Enable();
            fish.Active = false;
            fish.Stopped = true;
            fish.PELRIVIKFish.PhysicsObject2D.ApplyImpulse(force);
            _FishLayer.AddObject(fish.PELRIVIKFish);
            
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
			string sound = string.Empty;
			// On a hit, a sound plays only for fish heavier than weight 1, picking one of two
			// clips evenly. When hit is false, one of three die clips is picked, each covering a
			// third of the roll.
			if (hit && fish.Definition.Weight > 1)
			{
				if (RandomHelper.NextInt(100) >= 50)
				{
					sound = "FishHit1";
				}
				else
				{
					sound = "FishHit2";
				}
			}
			if (!hit)
			{
				int rand = RandomHelper.NextInt(300);
				if (rand < 100)
				{
					sound = "FishDie1";
				}
				else if (rand < 200)
				{
					sound = "FishDie2";
				}
				else
				{
					sound = "FishDie3";
				}
			}
			if (!string.IsNullOrEmpty(sound))
			{
				_GameScene.PlaySound(sound);
			}
		}
        
		/// <summary>
		/// Only enabled fish still at full health are tested. Each scoring standard fish adds its
		/// value and bumps both the caller's fishCount and the destroyed total.
		/// </summary>
		public int CheckFishHit(Bubble bub, ref int fishCount)
		{
			int score = 0;
			for (int i = 0; i < _Fishes.Length; i++)
			{
				if (_Fishes[i] != null)
				{
				    if (_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].UnitHealth == _Fishes[i].Definition.InitialHealthUnit)
				    {
					    if (!_Fishes[i].Definition.IsSpecial) //Standard Fish
					    {
						    int val = (int)_Fishes[i].Hit(bub, Global.FastHitMultiplier);
						    score += val;
						    if (val > 0)
						    {
							    fishCount++;
							    _TotalFishDestroyed++;
						    }
					    }
					    else if ((_Fishes[i].ImplementedStates & FishBehaviour.Boom) == FishBehaviour.Boom)
					    {
						    // A Boom fish whose hit returns -1 is activated and switched into
						    // Boom, which adds no score. Special fish without the Boom flag are
						    // ignored.
						    if (_Fishes[i].Hit(bub, 1, true) == -1)
						    {
							    _Fishes[i].Active = true;
							    _Fishes[i].ChangeBehaviour(FishBehaviour.Boom);
						    }
					    }
					}
				}
			}
			return score;
		}
        
        public void FishDestroyed(Fish fish)
        {
            // Only detaches the fish from the draw layer. The slot becomes reusable once the fish
            // is disabled.
            _FishLayer.RemoveObject(fish.PELRIVIKFish);
        }
        
        public void Update(float dt)
        {

			_Timer[0] -= dt;
			if (_Timer[0] <= 0)
			{
  				this.FireFish();

				// Adding instead of assigning carries any overshoot: a timer at -0.05 plus a draw
				// of 1.2 becomes 1.15. At most one fish fires per frame, however large dt is.
				_Timer[0] += RandomHelper.NextFloat(_MinFrequency, _MaxFrequency);
			}

			//Update Fishes
			for (int i = 0; i < _Fishes.Length; i++)
			{
				if (_Fishes[i] != null)
				{
					_Fishes[i].Update(dt);
					if (_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].UnitHealth == _Fishes[i].Definition.InitialHealthUnit &&
						_Fishes[i].OutOfBounds(true))
					{
						// Fish that leave the screen unhurt are missed unless they are Boomers.
						// Either way they are freed back to the pool.
						if ((_Fishes[i].ImplementedStates & FishBehaviour.Boom) != FishBehaviour.Boom)
						{
							_TotalFishMissed++;
						}
						_Fishes[i].Disable();
						_FishLayer.RemoveObject(_Fishes[i].PELRIVIKFish);
					}
				}
			}

			_RoundTimer += dt;
			if (_RoundTimer >= RoundFinishTime)
			{
				// Bounds shrink by 10% per round down to 0.75 and 1.5, so 2 and 4 become 1.8 and
				// 3.6. Subtracting the round length keeps the leftover time for the next round.
				_MinFrequency = Math.Max(0.75f, (_MinFrequency * FrequencyMultiplier));
				_MaxFrequency = Math.Max(1.5f, (_MaxFrequency * FrequencyMultiplier));

				_RoundNumber++;
				
				_RoundTimer -= RoundFinishTime;
			}
			 
		}
		
		#region --- Properties ---
        public Fish[] Fishes
        {
            get { return _Fishes; }
        }
        
        public Fish GoldFish
        {
            get { return null; }
        }
        
        public int TotalFishMissed
        {
            get { return _TotalFishMissed; }
        }
        
        public int TotalFishDestroyed
        {
            get { return _TotalFishDestroyed; }
        }
        #endregion
    }
}
