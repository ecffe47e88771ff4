/*
 * Holds one tank fish's serialisable state: ownership, a UnitState level kept between 0 and 1, and
 * a cooldown between feeds. Update drains the level while the game runs, ResetForElapsedTime
 * applies time spent away, and Feed raises it. Unowned fish are left unchanged by both drain
 * paths.
 */
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using VallaTo.Common;
using System;

namespace JalvoTra.Core
{
    [DataContract]
    public class TankFishData
    {
        const float MinEatInterval = 1f;
        const float FoodUnit = 0.15f;
        const float StateChangeTime = 300f;

        [DataMember]
        public string ID { get; set; }
        [DataMember]
        public bool Owned { get; set; }
        [DataMember]
        public float UnitState { get; set; }
        [DataMember]
        public float EatTimer { get; set; }

        public TankFishData(string ID)
        {
            this.ID = ID;
            this.Owned = false;
            this.UnitState = Global.FishState_Hungry;
        }

        [IgnoreDataMember]
        public bool CanEat
        {
            get
            {
                // Feeding is offered only once the cooldown has run out and the level has fallen
                // to Global.FishState_OK or below.
                return this.EatTimer <= 0 && this.UnitState <= Global.FishState_OK;
            }
        }

        public void ResetForElapsedTime(TimeSpan time)
        {
            if (!this.Owned)
            {
                return;
            }
            // Time passed while away drains UnitState linearly, taking 300 times the multiplier in
            // seconds to go from 1 to 0, floored at 0.
            float duration = (float)time.TotalSeconds / (StateChangeTime * Global.FishTankGamePlayMultiplier);
            this.UnitState = System.Math.Max(0f, this.UnitState - duration);
        }

        public bool Feed()
        {
            // Feed refuses only at exactly 1 or while the cooldown runs. Example: 0.9 becomes
            // min(1, 1.05) = 1, and then a 0.7 to 1 second cooldown starts.
            if (this.UnitState == 1f || this.EatTimer > 0)
            {
                return false;
            }
            this.UnitState = System.Math.Min(1f, this.UnitState + FoodUnit);

            this.EatTimer = RandomHelper.NextFloat(MinEatInterval * 0.7f, MinEatInterval);

            return true;
        }

        public void Update(float dt)
        {
            if (!this.Owned)
            {
                return;
            }

            if (this.UnitState > 0f)
            {
                float interval = StateChangeTime / GameData.Instance.FishDefinitions[this.ID].Weight;
                // The drain rate follows a Catmull-Rom curve of the level, running from 0.7 at
                // level 0 to 0.85 at level 1. One second at full level removes 1/255, and near
                // empty it removes 1/210.
                float weightFactor = MathHelper.CatmullRom(0.25f, 0.7f, 0.85f, 1f, this.UnitState);
                this.UnitState = System.Math.Max(0f, this.UnitState - (dt / (StateChangeTime * weightFactor)));
            }

            if (this.EatTimer > 0f)
            {
                this.EatTimer -= dt;
            }
        }
    }
}
