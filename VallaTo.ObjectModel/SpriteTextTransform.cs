/*
 * Base for animations that drive a SpriteText: text changes go to TextChanged and frame time goes
 * to Update, while subclasses expose their current Scale, Colour and TransitionText. Reset
 * restores the base colour, zero rotation and the parent's initial scale, and clears Active.
 */
using Microsoft.Xna.Framework;

namespace VallaTo.ObjectModel
{
    public abstract class SpriteTextTransform
    {
        protected SpriteText _SpriteText;
        protected float _TransitionTime;

        public SpriteTextTransform(SpriteText spriteText, float transitionTime)
        {
            _SpriteText = spriteText;
            _TransitionTime = transitionTime;
            // Registering here means a second transform built for the same text replaces the first
            // one.
            spriteText.TextTransform = this;
        }

        public bool Active { get; set; }
        public float TransitionTime { get { return _TransitionTime; } }
        public bool OverrideSpriteTextProperties { get; set; }
        public Vector2 Scale { get; protected set; }
        public Vector4 Colour { get; protected set; }
        public string TransitionText { get; protected set; }

        public abstract void TextChanged(string text);
        public abstract void Update(float dt);

        public virtual void Reset()
        {
            _SpriteText.ComponentColor = _SpriteText.BaseComponentColor;
            _SpriteText.PELRIVIKObject.Transform2D.Rotation = 0.0f;
            _SpriteText.PELRIVIKObject.Transform2D.Scale = _SpriteText.PELRIVIKObject.Transform2D.InitialScale;
            Active = false;
        }
    }
}
