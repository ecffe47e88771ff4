/*
 * Moves one collectible bubble that carries an inner icon. Reset picks the icon type and rise time
 * by game mode and places the bubble just below the screen. Update then floats it up with a sine
 * sway and disables it once it reaches the top. Explode stops the rise and lets the bubble fall
 * with growing velocity. Once it falls past the bottom edge, it either grants its bonus through
 * the controller's scene or, for a waste container, raises pollution and emits particles.
 * InnerObjectHit instead cancels the fall and fades the icon for one second. Every ending in
 * Update goes through DisableBubble, which turns off both sprites and removes the bubble from the
 * layer.
 */
using System;
using System.Collections.Generic;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace JalvoTra.Core
{
    public class FloatingBubble
    {
        FloatingBubblesController _Controller;
        SceneLayer _Layer;
        PELRIVIKObject _PELRIVIKBubble;
        int _BubbleHeight;
        
        PELRIVIKObject _PELRIVIKInnerObject;
        FloatingBubbleObjects _BubbleObjectType;
        
        List<string> _Regions;
        
        float _FloatTime;
        float _FloatTimer;

        Vector2 _StartPos;
        float _Angle;
        float _SwayTimer;      
        float _SwayAmount;
        float _SwayTime;

        bool _Falling;
        const int MinCosProjection = 50;
        const int MaxCosProjection = 250;
        const float MinSwayTime = 0.5f;
        const float MaxSwayTime = 2.5f;
        
        float _DeactivationTimer;
        public FloatingBubble(FloatingBubblesController controller, TextureResource bubbleTexture, SceneLayer layer)
        {
            _Controller = controller;            
            
            _PELRIVIKBubble = PELRIVIKObjectFactory.Create2DAnimatedSprite("FloatingBubble", bubbleTexture, "Bubble", Vector2.Zero, 0, new Vector2(0.6f,0.6f));
            _PELRIVIKBubble.DrawLinkedObjectsFirst = true;
            _PELRIVIKBubble.IndependentEnablement = true;
                       
            new TransformController2D(_PELRIVIKBubble);
            new Physics2DObject(_PELRIVIKBubble, 0);
            
            // The extent below the sprite's origin. Reset and Update use it as the off-screen
            // margin, so the bubble starts and ends fully out of view.
            _BubbleHeight = _PELRIVIKBubble.BoundingShape.Bounds.Height + _PELRIVIKBubble.BoundingShape.Bounds.Y;

            _PELRIVIKBubble.Disable();
            
            _PELRIVIKInnerObject = PELRIVIKObjectFactory.Create2DLinkedSprite(_PELRIVIKBubble, "InnerObject", bubbleTexture, "WasteContainer",
                                        Vector2.Zero, 0, Vector2.One, Vector4.One);
            new TransformController2D(_PELRIVIKInnerObject);
            _PELRIVIKInnerObject.Disable();
            
            // Indexed by (int)_BubbleObjectType in Reset, so the order of these names must match
            // the enum's numeric values. They are used as texture region names.
            _Regions = ReflectionHelper.GetNames(typeof(FloatingBubbleObjects));
            _Layer = layer;
        }
        
        public PELRIVIKObject PELRIVIKBubble
        {
            get { return _PELRIVIKBubble; }
        }
        
        public PELRIVIKObject PELRIVIKInnerObject
        {
            get { return _PELRIVIKInnerObject; }
        }
        
        public FloatingBubbleObjects BubbleObjectType
        {
            get { return _BubbleObjectType; }
        }
        
        public bool Active
        {
            get { return _PELRIVIKBubble.Active; }
        }
        
        public bool Enabled
        {
            // Counts as enabled while either the bubble or its inner icon is enabled.
            get { return _PELRIVIKBubble.Enabled || _PELRIVIKInnerObject.Enabled; }
        }
        
        public bool Falling
        {
            get { return _Falling;}
        }
        
        void DisableBubble()
        {
            DisableBubble(true);
        }
        
        void DisableBubble(bool remove)
        {
            _PELRIVIKBubble.Disable();
            _PELRIVIKInnerObject.Disable();
            if (remove)
            {
                _Layer.RemoveObject(_PELRIVIKBubble);
            }
            _Falling = false;
        }
        
        public void Explode()
        {
            // Clearing Active halts the rise in Update. Zeroed velocity plus _Falling then hand
            // the bubble to the falling step.
            _PELRIVIKBubble.Active = false;
            _PELRIVIKBubble.Sprite2D.SetTextureRegion("BubblePop");
            _PELRIVIKBubble.Sprite2D.AnimationComponent.SetAnimation("Explode");
            _PELRIVIKBubble.PhysicsObject2D.Velocity = Vector2.Zero;
            _Falling = true;
        }
        
        public void InnerObjectHit()
        {
            // Clearing _Falling means the bottom-edge payoff never runs. The icon doubles in size
            // and fades to transparent while the one-second timer counts down to disabling.
            _Falling = false;
            _PELRIVIKInnerObject.TransformController2D.SetScaleTransform(new Vector2(2, 2), 1);
            _PELRIVIKInnerObject.TransformController2D.SetColourTransform(Vector4.Zero, 1, false);
            _DeactivationTimer = 1;
        }
        
        public void Reset()
        {
            float posX = RandomHelper.NextFloat(100, 700);
			if (SaveData.Instance.CurrentGameType == GameType.FishHunt)
			{
			    // In FishHunt, bubbles start at either edge band, 100-250 or 550-700, and never in
			    // the middle.
			    if (RandomHelper.NextInt(0, 100) > 50)
				{
					posX = RandomHelper.NextFloat(100, 250);
				}
				else
				{
					posX = RandomHelper.NextFloat(550, 700);
				}
			}
			// If no branch below sets _FloatTime, it stays 0. The first Update with positive dt
			// then divides to infinity, clamps progress to 1 and disables the bubble.
			_FloatTime = 0;
			// A waste container comes from a roll above 40 in TimeAttack or above 50 in FishHunt.
			// Because || short-circuits, the second roll is drawn only when the first clause
			// fails. Endurance never takes this branch.
			if (RandomHelper.NextInt(0, 100) > 40 && SaveData.Instance.CurrentGameType == GameType.TimeAttack ||
			    RandomHelper.NextInt(0, 100) > 50 && SaveData.Instance.CurrentGameType == GameType.FishHunt)
			{
				_BubbleObjectType = FloatingBubbleObjects.WasteContainer;
				_FloatTime = RandomHelper.NextFloat(3.5f, 5);
			}
			else
			{
				if (SaveData.Instance.CurrentGameType == GameType.TimeAttack)
				{
					// Ranges of a roll from NextInt(0, 1000): up to 650 gives score, up to 750
					// clean pollution, up to 900 slow time, and the rest bombs. The rarer types
					// get shorter rise times.
					int rand = RandomHelper.NextInt(0, 1000);
					if (rand <= 650)
					{
						_BubbleObjectType = FloatingBubbleObjects.BubbleFishScore;
						_FloatTime = RandomHelper.NextFloat(3, 4.5f);
					}
					else if (rand <= 750)
					{
						_BubbleObjectType = FloatingBubbleObjects.BubbleFishCleanPollution;
						_FloatTime = RandomHelper.NextFloat(2.5f, 3);
					}
					else if (rand <= 900)
					{
						_BubbleObjectType = FloatingBubbleObjects.BubbleFishSlowTime;
						_FloatTime = RandomHelper.NextFloat(2, 2.5f);
					}
					else
					{
						_BubbleObjectType = FloatingBubbleObjects.BubbleFishBomb;
						_FloatTime = RandomHelper.NextFloat(2, 2.5f);
					}
				}
				else if (SaveData.Instance.CurrentGameType == GameType.FishHunt)
				{
					int rand = RandomHelper.NextInt(0, 1000);
					if (rand <= 750)
					{
						_BubbleObjectType = FloatingBubbleObjects.BubbleFishScore;
						_FloatTime = RandomHelper.NextFloat(3, 4.5f);
					}
					else
					{
						_BubbleObjectType = FloatingBubbleObjects.BubbleFishCleanPollution;
						_FloatTime = RandomHelper.NextFloat(3, 4.5f);
						
					}
				}
				else if (SaveData.Instance.CurrentGameType == GameType.Endurance)
				{
					int rand = RandomHelper.NextInt(0, 1000);
					if (rand <= 850)
					{
						_BubbleObjectType = FloatingBubbleObjects.BubbleFishScore;
						_FloatTime = RandomHelper.NextFloat(3, 4.5f);
					}
					else
					{ 
						_BubbleObjectType = FloatingBubbleObjects.BubbleFishBomb;
						_FloatTime = RandomHelper.NextFloat(3, 4.5f);
						
					}
				}
			}

            // Starts one bubble height below the bottom edge, which matches the start point of the
            // lerp in Update.
            Vector2 pos = new Vector2(posX, PELRIVIKGlobal.Resolution.Y + _BubbleHeight);
            _StartPos = pos;
            _PELRIVIKBubble.Transform2D.Position = pos;
           
            _FloatTimer = 0;
            _Angle = 0;
            _SwayTimer = 0;
            // Amplitude either side of the start X. _SwayTime scales the angle's growth, so a full
            // sway cycle takes 2 / _SwayTime of accumulated dt; for example, 0.5 gives 4.
            _SwayAmount = RandomHelper.NextInt(MinCosProjection, MaxCosProjection);
            _SwayTime = RandomHelper.NextFloat(MinSwayTime,MaxSwayTime);
            
            _PELRIVIKInnerObject.Sprite2D.SetTextureRegion(_Regions[(int)_BubbleObjectType]);
            // Undoes the scale and fade left by InnerObjectHit, so a reused bubble shows its icon
            // at full size and colour.
            _PELRIVIKInnerObject.TransformController2D.StopAllTransforms();
            _PELRIVIKInnerObject.Transform2D.Scale = Vector2.One;
            _PELRIVIKInnerObject.Sprite2D.ComponentColor = Vector4.One;
            _PELRIVIKInnerObject.Enable();
            _PELRIVIKBubble.Sprite2D.SetTextureRegion("Bubble");
            _PELRIVIKBubble.Enable();
            
            // Added to the layer again on every Reset, because DisableBubble removes it.
            _Layer.AddObject(_PELRIVIKBubble);
            
            _Falling = false;
            _DeactivationTimer = 0;
        }
        
        public void Update(float dt)
        {
            if (this.Active)
            {
                _FloatTimer += dt;
                // Progress runs from 0 to 1 over _FloatTime. With _FloatTime 4 and 2 elapsed, the
                // bubble is halfway between one height below the screen and one height above it.
                float floatProgress = Math.Min(1, (_FloatTimer / _FloatTime));

                Vector2 pos = _StartPos;

                //Sway the bubble
                _SwayTimer += dt;
                float swayTimer = Math.Min(1, (_SwayTimer / 2f));
                _Angle += MathHelper.Pi * dt * _SwayTime;
                pos.X = pos.X + (float)Math.Sin(_Angle) * _SwayAmount;
                if (swayTimer == 1)
                {
                  _SwayTimer = 0;
                }

                pos.Y = MathHelper.Lerp((PELRIVIKGlobal.Resolution.Y + _BubbleHeight), -_BubbleHeight, floatProgress);
                _PELRIVIKBubble.Transform2D.Position = pos;
                if (floatProgress == 1)
                {
                    DisableBubble();
                }
            }
            if (_Falling)
			{
			    // Adds Resolution.Y times dt to the downward velocity, a constant acceleration of
			    // one screen height per time unit squared.
			    _PELRIVIKBubble.PhysicsObject2D.Velocity += new Vector2(0, PELRIVIKGlobal.Resolution.Y * dt);
			    // Once the bubble's top sits more than one bubble height below the screen, the
			    // payoff runs. DisableBubble then clears _Falling, so the payoff runs only once.
			    if (_PELRIVIKBubble.BoundingShape.PositionBounds.Top > PELRIVIKGlobal.Resolution.Y + _BubbleHeight)
			    {
			        if (_BubbleObjectType != FloatingBubbleObjects.WasteContainer)
			        {
			            _Controller.GameScene.ActivateBonus(this);
			        }
			        else
			        {
			            _Controller.GameScene.PlaySound("WasteCan");
			            _Controller.GameScene.ChangePollutionLevel(0.1f, 1);
			            Vector2 pollPos =  _PELRIVIKBubble.Transform2D.Position;
			            pollPos.Y = PELRIVIKGlobal.Resolution.Y;
			            // Six particles spread 40 either side of the bubble and up to 20 above the
			            // bottom edge. Each moves in a random direction at a speed from 50 to 100.
			            for (int i = 0; i < 6; i++)
			            {
			                Vector2 particlePos= new Vector2(pollPos.X + RandomHelper.NextFloat(-40f, 40f), pollPos.Y + RandomHelper.NextFloat(-20, 0));
                        
			                Vector2 vel = RandomHelper.NextUnitVector() * RandomHelper.NextFloat(50f, 100f);
			                _Controller.GameScene.ActivatePollution(particlePos, Vector2.One, vel);
			            }
			        }
			        DisableBubble();
			    }
			}
			// Set positive only by InnerObjectHit. Counts down the one-second fade before
			// disabling.
			if (_DeactivationTimer > 0)
		    {
		    	_DeactivationTimer -= dt;
		    	if (_DeactivationTimer <= 0)
		    	{
		    		DisableBubble();
		    	}
		    }
        }
    }
}
