using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VallaTo.Audio;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.SceneManagement;

namespace JalvoTra.Core
{
	/// <summary>
	/// Lists the signed-in player's achievements in a scrollable layer below a fixed header holding
	/// the totals, the scroll chevrons and the back button.
	/// </summary>
	public class AchievementScene : Scene
	{
		#region Constants
		/// <summary>
		/// Height in pixels of the fixed header; the achievement layer's viewport and the list's
		/// scroll limit both start at this Y.
		/// </summary>
		private const int TopSectionHeight = 120;
		
		/// <summary>
		/// The time it takes, in seconds, to run the menu function after an option is selected.
		/// </summary>
		private const float FunctionTime = 0.25f;
		
		/// <summary>
		/// The amount to scale option text when selected.
		/// </summary>
		private const float FunctionScale = 1.5f;
		#endregion
		
		#region Instance Fields
		/// <summary>
		/// The text header 1.
		/// </summary>
		private PELRIVIKObject _TextHeader1;
		
		/// <summary>
		/// The text header 2.
		/// </summary>
		private PELRIVIKObject _TextHeader2;
		
		/// <summary>
		/// The up scroll chevron
		/// </summary>
		private PELRIVIKObject _UpScroll;
		
		/// <summary>
		/// The down scroll chevron.
		/// </summary>
		private PELRIVIKObject _DownScroll;
		
		/// <summary>
		/// The texture for a locked achievement.
		/// </summary>
		private Texture2D _Padlock;
		
		/// <summary>
		/// The achievement scene layer.
		/// </summary>
		private SceneLayer _AchievementLayer;
		
		/// <summary>
		/// The achievements container.
		/// </summary>
		private PELRIVIKObject _AchievementsContainer;
		
		/// <summary>
		/// The back menu.
		/// </summary>
		private MenuItem _BackMenu;
		
		/// <summary>
		/// The run function identifier.
		/// </summary>
		private int? _RunFunctionID = null;
		
		/// <summary>
		/// The run function timer.
		/// </summary>
		private float _RunFunctionTimer = 0;
		
		/// <summary>
		/// The finished achievements request, handed from the service's thread to Update.
		/// </summary>
		private IAsyncResult _AchievementsResult;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="JalvoTra.Core.AchievementScene"/> class.
		/// </summary>
		/// <param name='manager'>
		/// The Scene Manager
		/// </param>
		public AchievementScene(SceneManager manager) : base(manager)
		{

		}
		#endregion
		
		#region Private Methods
		/// <summary>
		/// Setups the display elements.
		/// </summary>
		/// <param name='res'>
		/// The resource manager.
		/// </param>
		private void SetupDisplay(ResourceManager res)
		{
			// SetupDisplay is called with the menu resource manager, so every sprite here is taken
			// from its "MenuIcons" sheet.
			TextureResource spriteSheet = res.GetTextureResource("MenuIcons");
			
			// The header text is placed relative to this icon, so the icon has to exist before its
			// size is read.
			PELRIVIKObject iconSprite = PELRIVIKObjectFactory.Create2DSprite("AchievementDisplay", spriteSheet, "Achievements", new Vector2(100, 60), 0, new Vector2(0.55f, 0.55f));
			Vector2 iconSize = new Vector2(iconSprite.BoundingShape.Bounds.Width, iconSprite.BoundingShape.Bounds.Height);
			
			// The height of a single digit in the large font spaces the two header lines, one that
			// far above the icon's centre line and one that far below it.
			Vector2 textOffset = Fonts[(int)FontIDS.LargeDisplayFont].MeasureString("0");
			_TextHeader1 = PELRIVIKObjectFactory.CreateLinkedTextSprite("AchievementText1", Fonts[(int)FontIDS.LargeDisplayFont], new Vector2(iconSize.X, -textOffset.Y), 0, new Vector2(0, 0.5f), Vector2.One, new Vector4(0.9f, 1, 0.8f, 1));
			_TextHeader2 = PELRIVIKObjectFactory.CreateLinkedTextSprite("AchievementText2", Fonts[(int)FontIDS.LargeDisplayFont], new Vector2(iconSize.X, textOffset.Y), 0, new Vector2(0, 0.5f), Vector2.One, new Vector4(0.9f, 1, 0.8f, 1));
			
			iconSprite.AddLinkedObject(_TextHeader1);
			iconSprite.AddLinkedObject(_TextHeader2);
			
			// setup the scroll chevrons
			_UpScroll = PELRIVIKObjectFactory.Create2DAnimatedSprite("UpScroll", spriteSheet, "UpChevrons", Vector2.Zero, 0, Vector2.One);
			// The chevron bounds plus their offset, grown by 10%, act as a margin from the
			// screen's right edge; this reuses textOffset, which the header text no longer needs.
			textOffset = new Vector2(_UpScroll.BoundingShape.Bounds.Width + _UpScroll.BoundingShape.Bounds.X, _UpScroll.BoundingShape.Bounds.Height + _UpScroll.BoundingShape.Bounds.Y) * 1.1f;
			_UpScroll.Transform2D.Position = new Vector2(PELRIVIKGlobal.Resolution.X - textOffset.X, TopSectionHeight + textOffset.Y);
			// The up chevron starts disabled because the list starts at its top position; Update
			// turns it on once the list has scrolled.
			_UpScroll.Disable();
			
			// The down chevron reuses the up chevron's margin, which assumes both chevron regions
			// are the same size.
			_DownScroll = PELRIVIKObjectFactory.Create2DAnimatedSprite("UpScroll", spriteSheet, "DownChevrons", Vector2.Zero, 0, Vector2.One);
			_DownScroll.Transform2D.Position = new Vector2(PELRIVIKGlobal.Resolution.X - textOffset.X, PELRIVIKGlobal.Resolution.Y - textOffset.Y);
			
			SceneLayer sceneLayer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y), iconSprite, _UpScroll, _DownScroll);
			SceneLayers.Add(sceneLayer);
			
			// Setup the back menu
			_BackMenu = new MenuItem(sceneLayer, Fonts[(int)FontIDS.MenuFont], spriteSheet, MenuFunction.Back, Vector2.Zero, new Vector2(0.8f, 0.8f), Vector4.One, true, Strings.Menu_Back);
			_BackMenu.SetTextScale(new Vector2(0.8f,0.8f));
			// Fixed at 65 pixels from the right edge and 60 down, inside the header strip.
			_BackMenu.PELRIVIKMenu.Transform2D.Position = new Vector2(PELRIVIKGlobal.Resolution.X - 65, 60);
			
			// Setup achievement layer
			_AchievementLayer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, TopSectionHeight, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y - TopSectionHeight), new Rectangle(0, TopSectionHeight, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y - TopSectionHeight), 
			                                                    SamplerMode.LinearClamp);
			// This layer is added after the header layer, and its viewport and clip rectangle both
			// start at TopSectionHeight, so rows that scroll up are cut off at the header.
			SceneLayers.Add(_AchievementLayer);
		}
		
		/// <summary>
		/// Creates the padlock texture.
		/// </summary>
		/// <param name='res'>
		/// The resource manager.
		/// </param>
		private void CreatePadlockTexture(ResourceManager res)
		{
			// The padlock region is copied into its own texture because each row is given a
			// texture whose single region covers the whole image.
			TextureResource spriteSheet = res.GetTextureResource("MenuIcons");
			
			Rectangle region = spriteSheet.Regions["PadLock"].Region;
			_Padlock = new Texture2D(Manager.GraphicsDevice, region.Width, region.Height);
			Color[] data = new Color[region.Width * region.Height];
            // Copies exactly region.Width * region.Height pixels, which matches the size of the
            // buffer.
            spriteSheet.Texture.GetData<Color>(0, region, data, 0, region.Width * region.Height);
			_Padlock.SetData<Color>(data);
		}
		
		/// <summary>
		/// Shows the could not connect messagebox.
		/// </summary>
		private void ShowCouldNotConnect()
		{
			// The message box is shown only while an AchievementScene is still in the manager's
			// list, so a late callback after leaving the screen shows nothing.
			bool showScene = false;
			for(int i = 0; i < Manager.Scenes.Count; i++)
			{
				if(Manager.Scenes[i].GetType() == typeof(AchievementScene)) {
					showScene = true; 
					break;
				}
			}
			
			if(showScene)
			{
				// The ID 5 passed here is the one EventManager_MessageBoxSceneEvent checks for to
				// return to the menu.
				MessageBoxScene scene = new MessageBoxScene(Manager, "Res_MessageBoxSmall", (int)MessageBoxIDS.CouldNotConnect, 3, "MenuFont", -1, Strings.XBI_CouldNotConnect, false, Strings.Misc_OK);
				scene.ButtonScale = new Vector2(0.65f, 0.65f);
				Manager.AddScene(scene);
			}
		}
		
		/// <summary>
		/// Callback for when the achievements are fetched, run by Update on the game thread.
		/// </summary>
		/// <param name='result'>
		/// The asynchronous result.
		/// </param>
		private void GetAchievementsCallback(IAsyncResult result)
		{
			// When an update is required, no achievements are read at all and the connection error
			// is shown instead.
			if(Global.UpdateRequired) {
				ShowCouldNotConnect();
				return;
			}
			
			SignedInGamer gamer = result.AsyncState as SignedInGamer;
			
			// A new object is locked on each call, so this lock never blocks another thread.
			lock(new object())
			{
				if(gamer != null)
				{
					// EndGetAchievements is called only when the state passed to
					// BeginGetAchievements is a SignedInGamer; a failed request shows the
					// connection error.
					AchievementCollection achievements;
					try { achievements = gamer.EndGetAchievements(result); }
					catch(Exception) { ShowCouldNotConnect(); return; }
					int index = 0;
					int ownedCount = 0;
					int achieveAmount = 0;
					int totalAmount = 0;
					
					// Retrieve the fonts
					SpriteFont titleFont = Fonts[(int)FontIDS.LargeDisplayFont];
					SpriteFont descFont = Fonts[(int)FontIDS.SmallDisplayFont];
					
					// Starting X and Y positions
					int startX = 50;
					Vector2 pos = new Vector2(startX, 0);
					
					// Max width for strings
					int width = 600;
					
					// Create the main container for the scoll
					_AchievementsContainer = PELRIVIKObjectFactory.CreateContainerObject("AchievementsContainer", new Vector2(0, TopSectionHeight), Vector2.Zero, Vector2.Zero);
					// Per the inline note, the physics component is what makes the container
					// respond to touch; the transform controller is what the chevron scroll
					// animations use.
					new Physics2DObject(_AchievementsContainer);	// ensure it can touch
					new TransformController2D(_AchievementsContainer);
					
					foreach(Achievement a in achievements)
					{
						PELRIVIKObject achieveParent = PELRIVIKObjectFactory.CreateContainerObject("AchievementContainer" + index.ToString(), pos, Vector2.Zero, new Vector2(width, 96));
						// The start position is moved into RelativeOffset so each row is placed
						// relative to the container; pos.Y adds up the height of the rows above
						// it.
						achieveParent.Transform2D.RelativeOffset = achieveParent.Transform2D.Position;
						achieveParent.Transform2D.Position = Vector2.Zero;
						achieveParent.ExtendsBoundary = true;
						
						TextureResource tex = new TextureResource();
						if(a.IsEarned)
						{
							// Only earned achievements have their picture loaded; a locked one
							// shares the single padlock texture.
							using(Stream picture = a.GetPicture()) tex.Texture = Texture2D.FromStream(Manager.GraphicsDevice, picture);
							PELRIVIKTextureHelper.PremultiplyAlpha(tex.Texture);
							ownedCount++;
							achieveAmount += a.GamerScore;
						}
						else tex.Texture = _Padlock;
						
						// The origin is at the horizontal centre and top edge, so the icon hangs
						// centred under the row's left point.
						tex.AddRegion("main", new Rectangle(0, 0, tex.Texture.Width, tex.Texture.Height), new Vector2(0.5f, 0));
						PELRIVIKObject tile = PELRIVIKObjectFactory.Create2DLinkedSprite(achieveParent, "achieve", tex, "main", Vector2.Zero, 0, Vector2.One, Vector4.One);
						tile.ExtendsBoundary = true;
						
						PELRIVIKObject titleSprite = PELRIVIKObjectFactory.CreateLinkedTextSprite("title" + index.ToString(), titleFont, new Vector2(40, 0), 0, new Vector2(0, 0), Vector2.One, new Vector4(1, 1, 0.4f, 1));
						titleSprite.ExtendsBoundary = true;
						// For example, "Name: 20G".
						titleSprite.SpriteText.Text = a.Name + ": " + a.GamerScore + "G";
						titleSprite.RecalculateBoundingShape();
						
						float yOffset = titleFont.MeasureString(titleSprite.SpriteText.Text).Y;
						PELRIVIKObject descSprite = PELRIVIKObjectFactory.CreateLinkedTextSprite("desc" + index.ToString(), descFont, new Vector2(55, yOffset), 0, new Vector2(0, 0), Vector2.One, Vector4.One);
						descSprite.ExtendsBoundary = true;
						// The description is wrapped to the same 600-pixel width as the row.
						descSprite.SpriteText.Text = PELRIVIKStringHelper.ConstrainWidth(descFont, a.Description, width);
						descSprite.RecalculateBoundingShape();
						
						yOffset += descFont.MeasureString(descSprite.SpriteText.Text).Y;
						
						achieveParent.AddLinkedObjects(tile, titleSprite, descSprite);
						_AchievementsContainer.AddLinkedObject(achieveParent);
						
						// Row step = title height + wrapped description height + a 32-pixel gap;
						// for example, 40 + 60 + 32 moves the next row down by 132.
						yOffset += 32;
						pos.Y += yOffset;
						// The total includes locked achievements, so the header shows earned
						// versus possible points.
						totalAmount += a.GamerScore;
						
						index++;
					}
					
					// Add the container to the layer
					_AchievementLayer.AddObject(_AchievementsContainer);
					
					// Update the header text
					_TextHeader1.SpriteText.Text = Strings.Menu_Achievements + " " + ownedCount + "/" + achievements.Count;
					// An empty collection gives "0/0" on both lines.
					_TextHeader2.SpriteText.Text = Strings.XBI_Gamerscore + " " + achieveAmount + "/" + totalAmount;
				}
			}
		}
		
		/// <summary>
		/// Executes the menu function when a transition is complete.
		/// </summary>
		private void ExecuteFunction()
		{
			// Run the menu function
			switch(_RunFunctionID.Value)
			{
			// ID 0 is the back action; no other IDs are set anywhere.
			case 0:
				MFLoadingScene.Load(Manager, true, "", "", false, 0.15f, new MenuScene(Manager));
				break;
			}
			
			// Clear the run identifier
			_RunFunctionID = null;
		}
		#endregion
		
		#region Event Handlers
		/// <summary>
		/// Event callback for messagebox interactions.
		/// </summary>
		/// <param name='sender'>
		/// Sender.
		/// </param>
		/// <param name='e'>
		/// arguments
		/// </param>
		void EventManager_MessageBoxSceneEvent (object sender, MessageBoxSceneEventArgs e)
		{
			// Only the could-not-connect box (ID 5) sends the player back to the menu.
			if(e.MessageBoxID == (int)MessageBoxIDS.CouldNotConnect)
			{
				MFLoadingScene.Load(Manager, true, "", "", false, 0.15f, new MenuScene(Manager));
			}
		}
		#endregion
		
		#region Scene Implementation
		public override void UnhookEvents ()
		{
			EventManager.Instance.MessageBoxSceneEvent -= new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
		}
		
		/// <summary>
		/// Handles input.
		/// </summary>
		/// <param name='input'>
		/// The input.
		/// </param>
		public override void HandleInput(InputState input)
		{
			base.HandleInput(input);
			
			// The hardware Back button or Esc leaves at once, with no delay for the press
			// animation.
			if((GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || input.EscPressed)) {
				MFLoadingScene.Load(Manager, true, "", "", false, 0.15f, new MenuScene(Manager));
			}
			
			if(input.TapSample.HasValue)
			{
				if(_BackMenu.PELRIVIKMenu.PositionOverlap(input.TapSample.Value.Position))
				{
					AudioManager.Instance.PlaySound(this, "MenuPress");
					_BackMenu.PELRIVIKMenu.TransformController2D.SetScaleTransform(new Vector2(FunctionScale, FunctionScale), 0.125f);
					
					// The menu is loaded by Update once FunctionTime has run out, so the 0.125 s
					// scale-up can play first.
					_RunFunctionID = 0;
					_RunFunctionTimer = FunctionTime;
				}
			}
			
			// The scroll checks are skipped until the callback has built the container.
			if(input.TouchPositionRead && _AchievementsContainer != null)
			{
				// Tapping the up chevron moves the list down 20 pixels over 0.05 s; Update clamps
				// the result.
				if(_UpScroll.PositionOverlap(input.TouchPosition.Value))
				{
					_AchievementsContainer.TransformController2D.SetPositionTransform(_AchievementsContainer.Transform2D.Position, _AchievementsContainer.Transform2D.Position + new Vector2(0, 20), 0.05f);
				}
				
				if(_DownScroll.PositionOverlap(input.TouchPosition.Value))
				{
					_AchievementsContainer.TransformController2D.SetPositionTransform(_AchievementsContainer.Transform2D.Position, _AchievementsContainer.Transform2D.Position + new Vector2(0, -20), 0.05f);
				}
			}
			
			if(input.FreeDragSample.HasValue && _AchievementsContainer != null)
			{
				// The drag is doubled and only its vertical part is applied, so the list moves
				// twice as far as the finger.
				Vector2 delta = input.FreeDragSample.Value.Delta * 2;
				
				_AchievementsContainer.Transform2D.Position = new Vector2(0, _AchievementsContainer.Transform2D.Position.Y + delta.Y);
			}
		}
		
		/// <summary>
		/// Initialise this instance.
		/// </summary>
		public override void Initialise ()
		{
			base.Initialise ();
			
			EventManager.Instance.MessageBoxSceneEvent += new EventHandler<MessageBoxSceneEventArgs>(EventManager_MessageBoxSceneEvent);
		}
		
		/// <summary>
		/// Loads the content.
		/// </summary>
		public override void LoadContent ()
		{
			base.LoadContent ();
			
			SceneHelper.AddFont(this, FontIDS.LargeDisplayFont);
			SceneHelper.AddFont(this, FontIDS.SmallDisplayFont);
			SceneHelper.AddFont(this, FontIDS.MenuFont);
			
			// The scenery name is read before "Night" is added, because the background positions
			// are keyed by the plain name.
			string sceneryName = SaveData.Instance.CurrentSceneryName();
			ResourceManager texMgr = _Content.Load<ResourceManager>("Res_GameObjects_Night");
			
			// Create the background
			List<ObjectPositions> bgPositions = SceneryObjectData.Instance.LevelBGObjectPositions[sceneryName];
			sceneryName += "Night";
		
		    ResourceManager sceneryTextureMgr = _Content.Load<ResourceManager>("Scenery\\Res_" + sceneryName);
			GameScenery gameScenery = new GameScenery(this, bgPositions, sceneryTextureMgr, texMgr);
			AddSceneObject(gameScenery);
			// The background is drawn at half brightness behind the list.
			gameScenery.SetColours(0.5f, 0.5f, 0.5f);
			
			// Load the sound resources
			ResourceManager menuResManager = _Content.Load<ResourceManager>("Res_Menu");
			AudioManager.Instance.AddSoundResources(this, menuResManager);
			
			// Both calls need the menu sheet from Res_Menu, and SetupDisplay must run first so
			// _AchievementLayer exists when the callback fills it.
			SetupDisplay(menuResManager);
			CreatePadlockTexture(menuResManager);
			
			// Request the achievements
			SignedInGamer g = Gamer.SignedInGamers[PlayerIndex.One];
			// With no signed-in gamer, no request is made and the list stays empty.
			if(g != null)
			{
				// The service calls back on its own thread, so the result is kept for Update.
				g.BeginGetAchievements(new AsyncCallback(result => _AchievementsResult = result), g);
			}
		}
		
		/// <summary>
		/// Update the Scene.
		/// </summary>
		/// <param name="dt">Frame Step</param>
		public override void Update(float dt)
		{
			base.Update(dt);
			
			// The list is built here, on the game thread that also draws and scrolls it.
			if(_AchievementsResult != null)
			{
				IAsyncResult result = _AchievementsResult;
				_AchievementsResult = null;
				GetAchievementsCallback(result);
			}
			
			if(_AchievementsContainer != null)
			{
				// totalY is how far the list may scroll upward, so the Y position is kept between
				// -totalY and TopSectionHeight.
				float totalY = _AchievementsContainer.FullBounds.Height - PELRIVIKGlobal.Resolution.Y;
				_AchievementsContainer.Transform2D.Position = new Vector2(0, MathHelper.Clamp(_AchievementsContainer.Transform2D.Position.Y, -totalY, TopSectionHeight));
				
				// Each chevron is enabled only while scrolling is possible in its direction.
				if(_AchievementsContainer.Transform2D.Position.Y < TopSectionHeight) _UpScroll.Enable();
				else _UpScroll.Disable();
				
				if(_AchievementsContainer.Transform2D.Position.Y > -totalY) _DownScroll.Enable();
				else _DownScroll.Disable();
			}
			
			// Check for a menu function running
			if(_RunFunctionTimer > 0f)
			{
				_RunFunctionTimer -= dt;
				// Runs once, because the timer is only counted down while it is positive.
				if(_RunFunctionTimer <= 0f) ExecuteFunction();
			}
		}
		#endregion
	}
}
