/*
 * Animates an octopus whose tube launches bubbles from the HUD bubble pool. ResetBubble loads a
 * pool bubble onto the tube lid, picks the next aim angle and rotation time, and starts
 * _RotationTimer. When Update sees that timer run out, it fires the bubble along the tube, and it
 * loads another once the active count and total active mass allow. Loaded bubbles stay linked to
 * the lid, outside the bubble layer, until they are 100 units from the tube; Update then hands
 * them back as active bubbles. The eyes blink on random timers that AnimationFinished restarts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using VallaTo.SceneManagement;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class Octopus2 : ISceneObjectComponent
    {
        const int TimeSegments = 4;
        const float BubbleTime = 1.5f;

        #region Private Data

        HUDInterface _HUD;
        SceneLayer _Layer;
        PELRIVIKObject _EyeBig, _EyeSmall, _Tube, _TubeLid;

        /// <summary>
        /// Rotation durations, one per launch, read in sequence; the order of the lists is shuffled
        /// once in the constructor.
        /// </summary>
        List<float[]> _TimeSections;

        int _SectionIndex, _TimeIndex;
        int _BubblesLayerInsertIndex;

        int _Segment;
        /// <summary>
        /// Aim slots cycled in this order by _Segment. Each slot becomes an angle of -10 - 20 ×
        /// slot, so slot 2 gives -50 and slot 4 gives -90.
        /// </summary>
        int[] SegmentOrder = new int[] { 2, 0, 4, 1, 3 };

        float _RotationTimer;
        /// <summary>
        /// Countdown per eye: index 0 for the big eye, 1 for the small one.
        /// </summary>
        float[] _BlinkTimer;

        /// <summary>
        /// Counts loaded bubbles; every third one gets a random colour and the count restarts.
        /// </summary>
        int _ColourBubbleCounter;

        Bubble _CurrentBubble;

        #endregion

        public Octopus2(HUDInterface hud)
        {
            _HUD = hud;

            _TimeSections = new List<float[]>();
            _TimeSections.Add(new float[] { 0.1f, 0.45f, 0.35f, 3.2f, 0.25f, 0.6f, 3.15f, 0.3f, 0.3f, 3.4f });
            _TimeSections.Add(new float[] { 0.1f, 0.55f, 0.45f, 3.0f, 0.65f, 0.2f, 3.15f, 0.45f, 0.2f, 3.35f });
            _TimeSections.Add(new float[] { 0.1f, 0.65f, 0.35f, 3.0f, 0.75f, 0.5f, 2.75f, 0.25f, 0.6f, 3.15f });
            _TimeSections.Add(new float[] { 0.1f, 0.25f, 0.75f, 3.0f, 0.45f, 0.35f, 3.2f, 0.15f, 0.4f, 3.45f });
            _TimeSections.Add(new float[] { 0.1f, 0.65f, 0.25f, 3.1f, 0.35f, 0.75f, 2.9f, 0.75f, 0.3f, 2.95f });
            RandomHelper.Shuffle<float[]>(_TimeSections);
        }

        private void ResetBubble()
        {
            _ColourBubbleCounter++;

            int index = _HUD.Bubbles.GetAvailableBubbleIndex();

            // The pool must have a free bubble, as the returned index is used directly.
            _CurrentBubble = _HUD.Bubbles.Bubbles[index];
            _CurrentBubble.Active = false;
            _CurrentBubble.Reset();

            _CurrentBubble.PELRIVIKBubble.Transform2D.Position = Vector2.Zero;
            _CurrentBubble.PELRIVIKBubble.PhysicsObject2D.Stop();

            // The colour is pick + 1, so the enum values chosen start at 1.
            if (_ColourBubbleCounter == 3)
            {
                int pick = RandomHelper.NextInt(0, 4);
                _CurrentBubble.Colour = (BubbleColour)(pick+1);
                _ColourBubbleCounter = 0;
            }            
    
            // The bubble is linked under the lid and removed from the bubble layer, so it moves
            // with the tube until Update returns it to the layer.
            _CurrentBubble.PELRIVIKBubble.PhysicsObject2D.ChangeOffsetOnly = true;
            _CurrentBubble.PELRIVIKBubble.Enabled = true;
            _CurrentBubble.PELRIVIKBubble.Active = false;

            _TubeLid.InsertLinkedObject(_CurrentBubble.PELRIVIKBubble, 0);
            _HUD.Bubbles.Layer.RemoveObject(_CurrentBubble.PELRIVIKBubble);

            _CurrentBubble.AttachedToOctopus = true;
                        
            //rotation amounts
            float angle = -10 + -(20 * SegmentOrder[_Segment]);
            // Jitter of ±7 around the slot angle; slot 2, for example, gives between -57 and -43.
            angle += RandomHelper.NextFloat(-7f, 7f);
            // _Segment wraps after the fifth slot, so the aim pattern repeats every five launches.
            _Segment++;
            if (_Segment == SegmentOrder.Length)
            {
                _Segment = 0;
            }

            // The same time drives the tube's rotation and the launch countdown, so the launch
            // comes once that time has elapsed.
            float time = _TimeSections[_SectionIndex][_TimeIndex];
            _Tube.TransformController2D.SetTargetRotation(angle, time);
            _RotationTimer = time;

            _TimeIndex++;
            // After a section's last entry, the next section (wrapping to the first) starts at
            // index 1, so entry 0 is used only for the very first launch. With 10 entries, launch
            // 11 uses the second section's entry 1.
            if (_TimeIndex == _TimeSections[_SectionIndex].Length)
            {
                _SectionIndex++;
                if (_SectionIndex == _TimeSections.Count)
                {
                    _SectionIndex = 0;
                }
                _TimeIndex = 1;
            }
        }

        #region ISceneObjectComponent Members

        public void AnimationFinished(AnimationEventArgs args)
        {
            // A finished blink puts the eye back on its Default animation and restarts its
            // countdown: 1–4 for the big eye and 2–5 for the small one.
            if (args.PELRIVIKObjectID.Equals(_EyeBig.ID) && args.AnimStatus == AnimEventStatus.AnimationFinished)
            {
                _EyeBig.Sprite2D.AnimationComponent.SetAnimation("Default");
                _BlinkTimer[0] = RandomHelper.NextFloat(1f, 4f);
            }
            if (args.PELRIVIKObjectID.Equals(_EyeSmall.ID) && args.AnimStatus == AnimEventStatus.AnimationFinished)
            {
                _EyeSmall.Sprite2D.AnimationComponent.SetAnimation("Default");
                _BlinkTimer[1] = RandomHelper.NextFloat(2f, 5f);
            }
        }

        public void Assemble(ResourceManager gameResource, SceneLayer layer)
        {
            _Layer = layer;

            string resID = "HUD";
            TextureResource tex = gameResource.GetTextureResource(resID);

            PELRIVIKObject octopus = PELRIVIKObjectFactory.Create2DAnimatedSprite("Octopus", tex, "Octopus", Vector2.Zero, 0, Vector2.One);
            _EyeBig = PELRIVIKObjectFactory.Create2DAnimatedSprite("OctoEyeBig", tex, "OctopusEye", Vector2.Zero, 0, Vector2.One);
            PELRIVIKObjectHelper.SetObjectRelativeOffset(_EyeBig, tex, "OctopusEye"); 
            octopus.AddLinkedObject(_EyeBig);

            _EyeSmall = PELRIVIKObjectFactory.Create2DAnimatedSprite("OctoEyeSmall", tex, "OctopusSmallEye", Vector2.Zero, 0, Vector2.One);
            PELRIVIKObjectHelper.SetObjectRelativeOffset(_EyeSmall, tex, "OctopusSmallEye");
            octopus.AddLinkedObject(_EyeSmall);

            _Tube = PELRIVIKObjectFactory.Create2DAnimatedSprite("OctoTube", tex, "OctoTube", Vector2.Zero, 0, Vector2.One);
            TransformController2D controller = new TransformController2D(_Tube);
            PELRIVIKObjectHelper.SetObjectRelativeOffset(_Tube, tex, "OctoTube");
            octopus.AddLinkedObject(_Tube);

            _Layer.AddObjects(octopus);
            _BubblesLayerInsertIndex = layer.Objects.Count;

            _TubeLid = PELRIVIKObjectFactory.Create2DAnimatedSprite("OctoLid", tex, "OctoLid", Vector2.Zero, 0, Vector2.One);
            PELRIVIKObjectHelper.SetObjectRelativeOffset(_TubeLid, tex, "OctoLid");
            _TubeLid.DrawLinkedObjectsFirst = true;
            _Tube.AddLinkedObject(_TubeLid);
            // The tube starts turned to -80 degrees, converted to radians for Rotation.
            _Tube.Transform2D.Rotation = MathHelper.ToRadians(-80f);

            layer.AddObject(_TubeLid);

            _BlinkTimer = new float[2];
            // First blink waits are drawn here, 1–3 for the big eye and 2–4 for the small one.
            _BlinkTimer[0] = RandomHelper.NextFloat(1f,3f);
            _BlinkTimer[1] = RandomHelper.NextFloat(2f, 4f);
        }

        public void HandleInput(InputState input)
        {
        }

        public void Update(float dt)
        {
            // _RotationTimer is 0 before any bubble exists, so the first Update loads a bubble
            // without firing.
            if (_RotationTimer > 0f)
            {
                _RotationTimer -= dt;
                if (_RotationTimer <= 0f)
                {
                    // Speed is 3–8 × 128, that is 384 to 1024, along the tube direction. The
                    // direction is Rotation minus π/2, so a rotation of 0 fires straight toward
                    // negative Y.
                    float power = RandomHelper.NextFloat(3f, 8f) * 128f;
                    Vector2 vel = new Vector2((float)Math.Cos(_Tube.Transform2D.Rotation - MathHelper.PiOver2) * power, (float)Math.Sin(_Tube.Transform2D.Rotation - MathHelper.PiOver2) * power);
                    _HUD.GameScene.PlaySound("BubbleLaunch");
                    _HUD.Bubbles.ActivateBubble(_CurrentBubble, vel);
                    _CurrentBubble = null;
                }
            }

            // While _RotationTimer stays at or below 0, this check repeats every frame. A bubble
            // loads as soon as the active count is under Global.MaxEnduranceBubbles and the summed
            // mass of active bubbles is under 350, even on the frame a launch fired.
            if (_RotationTimer <= 0f && _HUD.Bubbles.ActiveBubbleCount < Global.MaxEnduranceBubbles)
            {                
                float mass = 0f;                
                for (int i = 0; i < _HUD.Bubbles.Bubbles.Length; ++i)
                {
                    if(_HUD.Bubbles.Bubbles[i].Active)
                    {
                        mass += _HUD.Bubbles.Bubbles[i].PELRIVIKBubble.PhysicsObject2D.Mass;
                    }
                }

                if (mass < 350f)
                {
                    this.ResetBubble();
                }
            }

            // Attached bubbles 100 units or more from the tube (squared distance 10000) are
            // unlinked from the lid. Their position becomes NonOffsetPosition plus Offset, the
            // offset is cleared, and they return to the bubble layer as active.
            for (int i = 0; i < _HUD.Bubbles.Bubbles.Length; ++i)
            {
                if (!_HUD.Bubbles.Bubbles[i].AttachedToOctopus)
                {
                    continue;
                }
                Bubble b = _HUD.Bubbles.Bubbles[i];
                float lengthSqrd = (b.PELRIVIKBubble.Transform2D.Position - _Tube.Transform2D.Position).LengthSquared();
                if (lengthSqrd >= 10000f)
                {
                    _TubeLid.RemoveLinkedObject(b.PELRIVIKBubble);
                    b.PELRIVIKBubble.Transform2D.Position = b.PELRIVIKBubble.Transform2D.NonOffsetPosition + b.PELRIVIKBubble.Transform2D.Offset;
                    b.PELRIVIKBubble.Transform2D.Offset = Vector2.Zero;
                    b.PELRIVIKBubble.PhysicsObject2D.ChangeOffsetOnly = false;

                    _HUD.Bubbles.Layer.AddObject(b.PELRIVIKBubble);

                    b.Active = true;
                    b.AttachedToOctopus = false;
                }
            }

            // Each countdown starts the Blink animation once on reaching 0. It then stays at or
            // below 0 until AnimationFinished sets a new wait.
            if (_BlinkTimer[0] > 0f)
            {
                _BlinkTimer[0] -= dt;
                if (_BlinkTimer[0] <= 0f)
                {
                    _EyeBig.Sprite2D.AnimationComponent.SetAnimation("Blink");
                }
            }

            if (_BlinkTimer[1] > 0f)
            {
                _BlinkTimer[1] -= dt;
                if (_BlinkTimer[1] <= 0f)
                {
                    _EyeSmall.Sprite2D.AnimationComponent.SetAnimation("Blink");
                }
            }
        }

        #endregion
    }
}
