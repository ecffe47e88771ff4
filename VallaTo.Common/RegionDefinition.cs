/*
 * Serializable named rectangle with a handle point, a table of named float parameters, and a table
 * of animation definitions keyed by name. Both tables start empty, and the Add methods insert a
 * new key or overwrite an existing one. ToString returns the name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;

namespace VallaTo.Common
{
    [DataContract()]
    public class RegionDefinition
    {
        [DataMember()]
        public String Name;
        [DataMember()]
        public Rectangle Region;
        [DataMember()]
        public Vector2 Handle;

        [DataMember()]
        public Dictionary<string, float> CustomParams = new Dictionary<string, float>();

        [DataMember()]
        public Dictionary<String, Animation2DDefinition> Animations = new Dictionary<string, Animation2DDefinition>();

        public RegionDefinition()
        {

        }

        public RegionDefinition(string name, Rectangle region, Vector2 handle)
        {
            Name = name;
            Region = region;
            Handle = handle;
        }

        public RegionDefinition(string name, Rectangle region, Vector2 handle, Dictionary<string, Animation2DDefinition> anims)
        {
            Name = name;
            Region = region;
            Handle = handle;
            // Copies the caller's dictionary, so later adds or removes on either one do not affect
            // the other. The Animation2DDefinition objects themselves are still shared.
            Animations = new Dictionary<string, Animation2DDefinition>(anims);
        }

        public void AddAnimation(string key, Animation2DDefinition animDefinition)
        {
            if (Animations.ContainsKey(key))
            {
                Animations[key] = animDefinition;
            }
            else
            {
                Animations.Add(key, animDefinition);
            }
        }

        public void AddCustomParam(string key, float value)
        {
            if (CustomParams.ContainsKey(key))
            {
                CustomParams[key] = value;
            }
            else
            {
                CustomParams.Add(key, value);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
