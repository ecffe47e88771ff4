/*
 * Describes one fish type as plain data: resource group, texture and region names, health,
 * movement impulses, pollution values, minimum scale, colour and weight. GameData keys these
 * definitions by fish name.
 */
using Microsoft.Xna.Framework;

namespace JalvoTra.Core
{
    public struct FishDefinition
    {
        public string ResourceGroup;
        public string TextureID;
        public string RegionID;

        public int Health;

        public float InitialHealthUnit;

        public bool IsSpecial;

        /// <summary>
        /// A flags value, so several behaviours combine with |.
        /// </summary>
        public FishBehaviour Behaviours;

        public FishBehaviour DefaultBehaviour;

        public float MinVelocityImpulse;

        public float VelocityImpulse;
        public float PollutionTime;
        public float PollutionModifier;
        public Vector2 MinScale;
        public BubbleColour Colour;
        public int Weight;
    }
}
