/*
 * Plays in new text: over the transition time, Colour rises from 0 to 1, Scale shrinks from 3.5 to
 * 1, and the parent spins one turn. After a hold, it clears the text, or with fly-out set it first
 * plays the reverse, which fades out, grows back to 3.5 and spins the other way.
 */
using System;

using Microsoft.Xna.Framework;
using VallaTo.Common;

namespace VallaTo.ObjectModel
{
    public class TextFadeAndScaleIn : SpriteTextTransform
    {
        private float _Timer = 0.0f;
        private float _Delay = 0.0f;
        private float _DelayTime;
        private float _Angle = 0.0f;
        
        private bool _FlyOut;
        private int _Direction;

        /// <summary>
        /// Uses a hold of 1.0 and no fly-out.
        /// </summary>
        public TextFadeAndScaleIn(SpriteText spriteText, float transitionTime)
            : this(spriteText, transitionTime, 1.0f, false)
        {
        }

        public TextFadeAndScaleIn(SpriteText spriteText, float transitionTime, float delayTime, bool flyOut) 
            : base(spriteText, transitionTime)
        {
            Colour = Vector4.Zero;
            _DelayTime = delayTime;
            _FlyOut = flyOut;
        }

        public override void TextChanged(string text)
        {
            _SpriteText.SetText(text);
            Colour = Vector4.Zero;
            Scale = new Vector2(2.0f, 2.0f);
            
            _Timer = 0.0f;
            _Delay = 0.0f;
            Active = true;
            _Direction = 0;
        }

        public override void Update(float dt)
        {
            if (Active)
            {
                _Timer += dt;
                // Progress is clamped to 1. For example, with transitionTime 0.5 and 0.25 elapsed
                // on the way in, time is 0.5, colour is 0.5 and scale is 1 + 2.5 * 0.5 = 2.25.
                float time = Math.Min(1.0f, _Timer / _TransitionTime);
                float col = time;

                if (_Direction < 0)
                {
                    col = 1.0f - time;
                }

                Colour = new Vector4(col, col, col, col);
                float scale = (2.5f * (_Direction == 0 ? 1.0f - time : time));
                Scale = new Vector2(1 + scale, 1 + scale);

                // The angle advances 2π per transitionTime, so each pass is about one turn; it
                // stops advancing once time reaches 1.
                if (time < 1.0f)
                {
                    if (_Direction == 0)
                    {
                        _Angle += MathHelper.TwoPi * (dt * (1.0f / _TransitionTime));
                    }
                    else
                    {
                        _Angle -= MathHelper.TwoPi * (dt * (1.0f / _TransitionTime));
                    }
                }

                _SpriteText.PELRIVIKObject.Transform2D.Rotation = _Angle;

                // The exact test holds because Math.Min returns exactly 1.0 once the timer passes
                // the transition time; the hold then builds up frame by frame.
                if (time == 1.0f)
                {
                    _Angle = 0.0f;
                    _Delay += dt;
                    if (_Delay >= _DelayTime)
                    {
                        // With fly-out set, the first finished hold starts the reverse pass; the
                        // next one deactivates the transform and clears the text directly through
                        // SetText.
                        if (_FlyOut && _Direction == 0)
                        {
                            _Direction = -1;
                            _Delay = 0.0f;
                            _Timer = 0.0f;
                        }
                        else
                        {
                            Active = false;
                            _SpriteText.SetText(string.Empty);
                        }
                    }
                }
            }
        }
    }
}
