/*
 * Runs a HUD pollution gauge. It holds an absolute pollution amount measured against
 * GameData.Instance.PollutionCapacity, eases that amount toward a target, and shows the result as
 * a needle angle, blinking life lights, shaking and a scenery tint. Callers either queue a change
 * with ChangePollutionLevel, which Update animates at a fixed rate, or jump with
 * SetPollutionLevel. A full meter calls DecreaseLives, which blocks repeats through
 * _MeterExploding until AnimationFinished sees the flare animation end and either empties the
 * meter or reports the meter full to the scene. Assemble must run before the other methods because
 * it creates every sprite they touch.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using VallaTo.Common;

namespace JalvoTra.Core
{
    public class PollutionMeter : ISceneObjectComponent
    {
        /// <summary>
        /// Easing speed in absolute units. With capacity 1000, a change of 0.05 is 50 units, which
        /// takes 1 s at time multiplier 1.
        /// </summary>
        const int PollutionUnitsPerSecond = 50;
        private HUDInterface _HUD;
        private GameScenery _Scenery;
        private PELRIVIKObject _MeterDummy;

        private PELRIVIKObject _MeterArrow;
        private PELRIVIKObject[] _MeterLights;
        private PELRIVIKObject[] _MeterLightsFlare;

        /// <summary>
        /// Current shown amount in absolute units, not a fraction.
        /// </summary>
        private float _PollutionLevel;
        /// <summary>
        /// Where Update is heading. It is floored at zero but not capped at capacity.
        /// </summary>
        private float _TargetPollutionLevel;
        /// <summary>
        /// Start level, duration and elapsed timer describe one linear ease from the level at the
        /// last ChangePollutionLevel call to the target.
        /// </summary>
        private float _StartPollutionLevel;
        private float _PollutionTargetTime;
        private float _PollutionTargetTimer;

        /// <summary>
        /// Set from DecreaseLives until a flare animation finishes, so one full meter costs only
        /// one life.
        /// </summary>
        private bool _MeterExploding;

        public PollutionMeter(HUDInterface hud, GameScenery scenery)
        {
            _HUD = hud;
            _Scenery = scenery;
        }

        public PELRIVIKObject PELRIVIKMeter { get { return _MeterDummy; } }

        /// <summary>
        /// The last shown level as a 0..1 fraction, written by ShowPollutionLevel. Update and
        /// SetPollutionLevel compare it before and after a change to detect an upward crossing of
        /// the critical level.
        /// </summary>
        public float UnitPollution { get; set; }

        /// <summary>
        /// When true, a full meter no longer calls DecreaseLives by itself, and AnimationFinished
        /// also calls PollutionMeterPopped.
        /// </summary>
        public bool NoMethodCallWhenFull { get; set; }

        public bool NoPollutionSound { get; set; }

        private void EnableMeterLights(float pUnit)
        {
            int lives = SaveData.Instance.GetLivesLeft();
            // Blink speed rises from 0 at the danger level to 2 at full. If PollutionDangerLevel
            // were 0.6, pUnit 0.8 would give (1 - 0.2/0.4) * 2 = 1.
            float fpsMultiplier = ((1f - (1f - pUnit) / (1f - Global.PollutionDangerLevel))) * 2f;

            for (int i = 0; i < Global.MaxLives; i++)
            {
                // Only the lights for lives still held blink; the others are turned off.
                if (i < lives)
                {
                    _MeterLights[i].Enable();
                    _MeterLights[i].Sprite2D.AnimationComponent.FPSMultiplier = fpsMultiplier;
                }
                else _MeterLights[i].Disable();
            }
        }

        private void DisableMeterLights()
        {
            for (int i = 0; i < Global.MaxLives; i++)
            {
                _MeterLights[i].Disable();
            }
        }

        private void ShowLives()
        {
            int lives = SaveData.Instance.GetLivesLeft();
            for (int i = 0; i < Global.MaxLives; i++)
            {
                if (i < lives)
                {
                    // Switches the animation of the light's Parent, the base it was linked under
                    // in Assemble, rather than the blinking light itself.
                    _MeterLights[i].Parent.Sprite2D.AnimationComponent.SetAnimation("Default");
                }
                else 
                {
                    _MeterLights[i].Parent.Sprite2D.AnimationComponent.SetAnimation("Off");
                }
            }
        }

        private void ShowPollutionLevel()
        {
            // The clamp is needed because the target, and so the level, can exceed capacity.
            float pollutionUnit = Math.Min(1.0f, _PollutionLevel / GameData.Instance.PollutionCapacity);
            UnitPollution = pollutionUnit;
            _MeterArrow.Transform2D.Rotation = PELRIVIKMathHelper.ArcLerp(-1.1f, 1.1f, pollutionUnit);

            if (pollutionUnit >= Global.PollutionDangerLevel)
            {
                EnableMeterLights(pollutionUnit);
            }
            else
            {
                DisableMeterLights();
            }

            // StartShaking is called on every refresh while above the critical level. Stopping
            // happens only after the level drops back while the dummy is still shaking.
            if (pollutionUnit > Global.PollutionCriticalLevel)
            {
                _MeterDummy.TransformController2D.StartShaking(2.0f, 1.0f);
            }
            else if (_MeterDummy.TransformController2D.IsShaking)
            {
                _MeterDummy.TransformController2D.StopShaking();
            }

            // Exact equality works because Math.Min makes any level at or above capacity exactly
            // 1.0.
            if (!NoMethodCallWhenFull && pollutionUnit == 1.0f)
            {
                DecreaseLives();
            }
        }

        public void DecreaseLives()
        {
            if (_MeterExploding)
                return;

            // The flag is set before anything else, so a refresh that finds the meter still full
            // during the explosion returns at once.
            _MeterExploding = true;

            _HUD.GameScene.PlaySound("MeterExplode");

            SaveData.Instance.DecreaseLivesLeft();

            int livesLeft = SaveData.Instance.GetLivesLeft();
            _HUD.GameScene.Camera.Shake(0.9f, 30.0f);
            ShowLives();

            // Compares the count after the decrement with MaxLives. Otherwise the flare at index
            // livesLeft, the light that just went out, starts exploding: 3 lives leave 2, so flare
            // 2. Any exception there is swallowed.
            if (livesLeft == Global.MaxLives)
            {
                _HUD.GameScene.PollutionMeterFull();
            }
            else
            {
                try
                {
                    _MeterLightsFlare[livesLeft].Enable();
                    _MeterLightsFlare[livesLeft].Sprite2D.AnimationComponent.SetAnimation("Explode");
                }
                catch { }
            }
        }

        public void ChangePollutionLevel(float pollution, float timeMultiplier)
        {
            // Only decreases play the cleaning sound, and only when NoPollutionSound is off.
            if (pollution < 0) if (!NoPollutionSound) _HUD.GameScene.PlaySound("CleanPollution");

            // pollution is a fraction of capacity. It is added to the pending target, so several
            // calls made before the ease ends add up.
            float absolutePollution = pollution * GameData.Instance.PollutionCapacity;
            _TargetPollutionLevel += absolutePollution;
            if (_TargetPollutionLevel < 0) _TargetPollutionLevel = 0.0f;

            _StartPollutionLevel = _PollutionLevel;
            // Duration grows with the remaining distance: level 300, target 500 and multiplier 2
            // give 200 / 100 = 2 s. The ease restarts from the current level, so the needle never
            // jumps.
            _PollutionTargetTime = Math.Abs(_TargetPollutionLevel - _PollutionLevel) / (float)(PollutionUnitsPerSecond * timeMultiplier);
            _PollutionTargetTimer = 0.0f;

        }

        public void SetPollutionLevel(float pollutionLevel)
        {
            float pStart = UnitPollution;
            // Setting both current and target leaves Update nothing to ease.
            _PollutionLevel = pollutionLevel * GameData.Instance.PollutionCapacity;
            _TargetPollutionLevel = _PollutionLevel;
            ShowPollutionLevel();

            if (pStart < Global.PollutionCriticalLevel && UnitPollution >= Global.PollutionCriticalLevel)
            {
                _HUD.GameScene.PlaySound("PollutionAlarm");
            }
        }

        #region Component Members

        public void AnimationFinished(AnimationEventArgs args)
        {
            // Flares 0 to 2 are checked by fixed index, so the flare array must have at least
            // three entries.
            if (args.ObjectRef.Equals(_MeterLightsFlare[0]) || args.ObjectRef.Equals(_MeterLightsFlare[1])
                || args.ObjectRef.Equals(_MeterLightsFlare[2]))
            {
                if (args.AnimStatus == AnimEventStatus.Finished)
                {
                    if (SaveData.Instance.GetLivesLeft() == 0)
                    {
                        _HUD.GameScene.PollutionMeterFull();
                    }
                    else
                    {
                        // While lives remain, the meter empties at once after the explosion.
                        _PollutionLevel = 0.0f;
                        _TargetPollutionLevel = 0.0f;
                        ShowPollutionLevel();
                    }

                    for (int i = 0; i < Global.MaxLives; i++)
                    {
                        _MeterLightsFlare[i].Disable();
                    }

                    if (NoMethodCallWhenFull) _HUD.GameScene.PollutionMeterPopped();

                    // Clearing the flag here lets the next full meter cost another life.
                    _MeterExploding = false;
                }
            }
        }

        public void Assemble(ResourceManager gameResource, SceneLayer layer)
        {
            string resGROUP = "HUD";
            TextureResource res = gameResource.GetTextureResource(resGROUP);

            //Create the meter visual parts
            PELRIVIKObject meter = PELRIVIKObjectFactory.Create2DSprite("Meter", res, "Meter",
                Vector2.Zero, 0.0f, Vector2.One);

            // The nozzle gets an inert physics body of mass 1000 under PhysicsIDS.Meter and is
            // registered with the scene physics.
            PELRIVIKObject nozzleLinked = PELRIVIKObjectFactory.Create2DLinkedSprite(meter, "MeterNozzle", res, "MeterNozzle", Vector2.Zero,
                0.0f, Vector2.One, Vector4.Zero);
            Physics2DObject nozzlePhysics = new Physics2DObject(nozzleLinked, (int)PhysicsIDS.Meter);
            nozzlePhysics.Inert = true; nozzlePhysics.Mass = 1000f;
            _HUD.GameScene.Physics.AddObject(nozzleLinked);

            _MeterArrow = PELRIVIKObjectFactory.Create2DLinkedSprite(meter, "MeterArrow", res, "MeterArrow", Vector2.Zero,
                0.0f, Vector2.One, Vector4.One);
            PELRIVIKObject glassLinked = PELRIVIKObjectFactory.Create2DLinkedSprite(meter, "MeterGlass", res, "MeterGlass", Vector2.Zero,
                0.0f, Vector2.One, Vector4.One);

            _MeterLights = new PELRIVIKObject[Global.MaxLives];
            _MeterLightsFlare = new PELRIVIKObject[Global.MaxLives];

            // The container copies the meter's position, handle and size. The meter and every
            // light base are linked under it, so shaking the dummy moves the whole gauge.
            _MeterDummy = PELRIVIKObjectFactory.CreateContainerObject("MeterDummy", meter.Transform2D.Position, 
                meter.Sprite2D.DrawRegion.Handle, new Vector2(meter.Sprite2D.DrawRegion.Region.Width,
                    meter.Sprite2D.DrawRegion.Region.Height));

            TransformController2D controllerA = new TransformController2D(_MeterDummy);

            // For each life there is a static base linked to the dummy, a blinking light linked
            // under that base at an offset read from the resource, and a hidden explosion flare
            // also linked to the base.
            for (int i = 0; i < Global.MaxLives; i++)
            {
                PELRIVIKObject lightLinked = PELRIVIKObjectFactory.Create2DLinkedSprite(_MeterDummy, "LightBase" + i.ToString(), res, "Light" + (i + 1).ToString(),
                    Vector2.Zero, 0.0f, Vector2.One, Vector4.One);
                _MeterLights[i] = PELRIVIKObjectFactory.Create2DAnimatedSprite("Light" + i.ToString(), res, "MeterLight" + (i + 1).ToString(),
                    Vector2.Zero, 0.0f, Vector2.One);
                PELRIVIKObjectHelper.SetObjectRelativeOffset(_MeterLights[i], res, "MeterLight" + (i + 1).ToString());

                _MeterLightsFlare[i] = PELRIVIKObjectFactory.Create2DLinkedSprite(lightLinked, "LightFlare" + i.ToString(), res, "MeterExplosion" + (i + 1).ToString(),
                Vector2.Zero, 0.0f, Vector2.One, Vector4.One);
                TransformController2D controllerB = new TransformController2D(_MeterLightsFlare[i]);
                _MeterLightsFlare[i].Disable();

                lightLinked.AddLinkedObject(_MeterLights[i]);
            }
            _MeterDummy.AddLinkedObject(meter);

            DisableMeterLights();
            ShowLives();

            layer.AddObject(_MeterDummy);

            // Starts at half capacity. The target field is still 0, so ChangePollutionLevel(0, 1)
            // sets up an ease down to empty: capacity 1000 gives 500 / 50 = 10 s.
            _PollutionLevel = GameData.Instance.PollutionCapacity / 2.0f;
            ChangePollutionLevel(0, 1.0f);
        }

        public void HandleInput(InputState input)
        {
        }

        public void Update(float dt)
        {
            // Easing runs only while the level and target differ, which also avoids dividing by a
            // zero duration.
            if (_TargetPollutionLevel != _PollutionLevel)
            {
                _PollutionTargetTimer += dt;

                float lerpUnit = Math.Min(1.0f, _PollutionTargetTimer / _PollutionTargetTime);
                float pStart = UnitPollution;
                _PollutionLevel = MathHelper.Lerp(_StartPollutionLevel, _TargetPollutionLevel, lerpUnit);

                ShowPollutionLevel();

                if (pStart < Global.PollutionCriticalLevel && UnitPollution >= Global.PollutionCriticalLevel)
                {
                    _HUD.GameScene.PlaySound("PollutionAlarm");
                }

            }

            // Above 0.4 the red and blue channels drop as 0.9 - (U - 0.5) while green stays 1. U
            // 0.5 gives 0.9, U 1.0 gives 0.4, and just above 0.4 gives about 1.0.
            if (UnitPollution > 0.4f)
            {
                float start = 0.9f - (UnitPollution - 0.5f);
                _Scenery.SetColours(start, 1.0f, start);
            }
            else
            {
                // At or below 0.4, white is restored only while the scenery reports that its base
                // colour is not set.
                if (!_Scenery.BaseColourSet)
                {
                    _Scenery.SetColours(1.0f, 1.0f, 1.0f);
                }
            }
        }

        #endregion
    }
}
