/*
 * Groups emitters so that one call triggers or advances all of them, in list order, at a shared
 * position and time step.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;

namespace VallaTo.Particles2D
{
    [DataContract]
    public class ParticleEffect2D
    {
        [DataMember]
        private List<Emitter2D> mEmitters;

        public ParticleEffect2D()
        {
            mEmitters = new List<Emitter2D>();
        }

        public List<Emitter2D> Emitters
        {
            get { return mEmitters; }
        }

        /// <summary>
        /// Each emitter still applies its own Enabled check and ReleaseQuantity.
        /// </summary>
        public void Trigger(Vector2 triggerPos)
        {
            for (int i = 0; i < mEmitters.Count; i++)
                mEmitters[i].Trigger(triggerPos);
        }

        public void AddEmitter(Emitter2D emitter)
        {
            mEmitters.Add(emitter);
        }

        /// <summary>
        /// Emitters keep their own clocks, so every emitter must receive each dt.
        /// </summary>
        public void Update(float dt)
        {
            for (int i = 0; i < mEmitters.Count; i++)
                mEmitters[i].Update(dt);
        }
    }
}
