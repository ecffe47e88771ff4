/*
 * Animates each text change as a pulse: Colour and Scale rise from 0 over the transition time,
 * then fall back to 0, and only then is the pending string written to the SpriteText. The parent
 * keeps rotating at one turn per transition time throughout. Later strings are taken in arrival
 * order, each starting its own pulse after the previous swap; once none remain, updates stop and
 * rotation returns to zero.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using VallaTo.Common;

namespace VallaTo.ObjectModel
{
    public class TextScaleFadeSwap : SpriteTextTransform
    {
        private Queue<string> _NextTransitionTexts;
        private float _Timer = 0.0f;
        private int _Dir = 0;
        private float _Angle = 0.0f;

        public TextScaleFadeSwap(SpriteText spriteText, float transitionTime)
            : base(spriteText, transitionTime)
        {
            Colour = Vector4.Zero;
            _NextTransitionTexts = new Queue<string>(8);
        }

        public override void TextChanged(string newText)
        {
            // An empty current text is replaced at once, so the first string shows immediately and
            // its pulse later swaps in the same string.
            if (string.IsNullOrEmpty(_SpriteText.Text))
            {
                _SpriteText.SetText(newText);
            }

            // Text set while a transition runs is queued and swapped in after it.
            if (string.IsNullOrEmpty(TransitionText))
            {
                TransitionText = newText;
                _Timer = 0;
                _Dir = 1;
            }
            else
            {
                _NextTransitionTexts.Enqueue(newText);
            }
        }

        public override void Update(float dt)
        {
            if (_Dir != 0)
            {
                _Timer += (dt * _Dir);
                // Clamping lets the exact 1 and 0 checks below fire. For example, with
                // transitionTime 0.5 and the timer at 0.6 on the way up, time is 1, so the
                // direction turns to falling.
                float time = MathHelper.Clamp(_Timer / _TransitionTime, 0.0f, 1.0f);

                float col = Math.Min(_SpriteText.MaxColorValue, time);
                Colour = new Vector4(col, col, col, col);
                Scale = new Vector2(0.75f * time, 0.75f * time);

                _Angle += MathHelper.TwoPi * (dt * (1.0f / _TransitionTime));
                _SpriteText.PELRIVIKObject.Transform2D.Rotation = _Angle;

                if ((time == 1.0f && _Dir > 0) || (time == 0.0f && _Dir < 0))
                {
                    _Dir = -_Dir;
                    if (_Dir > 0)
                    {
                        _SpriteText.SetText(TransitionText);
                        if (_NextTransitionTexts.Count() > 0)
                        {
                            TransitionText = _NextTransitionTexts.Dequeue();
                            _Timer = 0;
                            _Dir = 1;
                        }
                        else
                        {
                            _Dir = 0;
                            TransitionText = null;
                            _SpriteText.PELRIVIKObject.Transform2D.Rotation = 0.0f;
                        }
                    }
                }
            }
        }
    }
}
