/*
 * Shows a paged online leaderboard over a dimmed night scenery background. Tapping a chevron or
 * the back item plays a sound and a scale pulse, then queues an action ID that Update runs after a
 * short delay. Board switches start a fresh asynchronous read, and page moves ask the current
 * LeaderboardReader for the next or previous page. Every completed request ends in
 * LeaderboardReadCallback, which fills a reused grid of text sprites. Initialise must run before
 * LoadContent: it picks the starting board and hooks the message box event that LoadContent's
 * first read may need.
 */
#region Using

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using InputState = VallaTo.SceneManagement.InputState;
using VallaTo.SceneManagement;
using VallaTo.ObjectModel;
using VallaTo.ResourceComponent;
using VallaTo.Physics;
using VallaTo.Common;
using VallaTo.Audio;

#endregion

namespace JalvoTra.Core
{
    public class LeaderboardScene : Scene
    {
		#region Variables

		/// <summary>
		/// Used both as the page size requested from the reader and as the number of rows in the
		/// entry grid.
		/// </summary>
		private const int LeaderboardPageSize = 6;
		/// <summary>
		/// Board indices wrap within 0 to 3. ShowLeaderboard maps them to Endurance, FishHook,
		/// FishHunt and TimeAttack, and Initialise uses the same mapping.
		/// </summary>
		private const int TotalLeaderboards = 4;
		private const float ItemScale = 1f;
		/// <summary>
		/// Scale of the pulse played on a tapped button.
		/// </summary>
		private const float FunctionScale = 1.5f;
		/// <summary>
		/// Seconds between a tap and its action running in ExecuteFunction.
		/// </summary>
		private const float FunctionTime = 0.25f;
		private const int PageLeft = 20;
		private const int PageTop = 130;

		/// <summary>
		/// Set by CreateColumnHeaders. The first entry row starts this far below PageTop.
		/// </summary>
		private float _HeaderHeight;
		
		private int _BoardIndex;
		/// <summary>
		/// Enabled while a read is in flight. HandleInput refuses board switches while it shows.
		/// </summary>
		private PELRIVIKObject _Connecting;
		private PELRIVIKObject _BoardPrev;
		private PELRIVIKObject _BoardNext;
		private PELRIVIKObject _PagePrev;
		private PELRIVIKObject _PageNext;
		private SpriteText _PageText;
		private ResourceManager _UIRes;

		private int _PageIndex;
        private LeaderboardReader _Reader;
		private MenuItem _BackMenu;
		/// <summary>
		/// Grid indexed [column, row]. It is built on the first successful read, and its sprites
		/// are reused for every later page.
		/// </summary>
		private PELRIVIKObject[,] _PageEntries;
		private SpriteFont _EntryFont;
		private SceneLayer _Layer;
		private PELRIVIKObject _Icon;
		/// <summary>
		/// Pending action ID from 0 to 4, or null when none is pending. While set, HandleInput
		/// ignores taps.
		/// </summary>
		private int? _RunFunctionID;
		private float _RunFunctionTimer;
		private string[] ColumnHeaders = 
			{ "Gamertag", "Score", Strings.XBI_GamesPlayed, Strings.XBI_Date };

		/// <summary>
		/// X offsets from PageLeft, one per header. For example, column 2 is drawn at 20 + 420 =
		/// 440.
		/// </summary>
		private int[] ColumnOffsets =
			{ 0, 250, 420, 600 };


		#endregion

		#region Constructor

		public LeaderboardScene(SceneManager manager)
			: base(manager, 0f, 0f, default(TransitionStyle))
		{
		}

		#endregion

		#region Interface

		private void ExecuteFunction()
		{
			SignedInGamer currentGamer = null;

			// 0 and 1 switch board, 2 and 3 move page, and 4 goes back to the menu.
			switch (_RunFunctionID.Value)
			{
				case 0:
					// Wraps downward: from board 0 the index becomes -1 and then 3.
					_BoardIndex--;
					if (_BoardIndex < 0)
					{
						_BoardIndex = TotalLeaderboards - 1;
					}
					ShowLeaderboard();
					break;

				case 1:
					_BoardIndex++;
					if (_BoardIndex > TotalLeaderboards - 1)
					{
						_BoardIndex = 0;
					}
					ShowLeaderboard();
					break;

				case 2:
					_PageIndex--;
					// The page label changes at once, before the new page arrives. The page
					// callbacks then show the new page's entries.
					SetPageDisplay();
					// Paging needs a gamer signed in as player one. With none, only the label
					// changes and no request is made.
					currentGamer = Gamer.SignedInGamers[PlayerIndex.One];
					if (currentGamer != null)
					{						_Reader.BeginPageUp(new AsyncCallback(LeaderboardPageUpCallback), currentGamer);
					}
					break;

				case 3:
					_PageIndex++;
					SetPageDisplay();
					currentGamer = Gamer.SignedInGamers[PlayerIndex.One];
					if (currentGamer != null)
					{
                        _Reader.BeginPageDown(new AsyncCallback(LeaderboardPageDownCallback), currentGamer);
					}
					break;

				case 4:
					// Loads the menu scene through the loading scene.
					MFLoadingScene.Load(Manager, true, "", "", false, 0.15f, new MenuScene(Manager));
					break;
			}

			// Clearing the ID lets HandleInput accept taps again.
			_RunFunctionID = null;
		}


		/// <summary>
		/// Sets the board icon and title from _BoardIndex, resets the page and starts a read with
		/// the signed-in gamer as async state. The read's answer arrives in
		/// LeaderboardReadCallback.
		/// </summary>
		private void ShowLeaderboard()
		{
			// Update the board graphic
			string animKey = "Endurance";
			string text = Strings.Menu_Endurance;
			// Board 0 keeps the Endurance defaults set above.
			switch (_BoardIndex)
			{
				case 1:
					animKey = GameType.FishHook.ToString();
					text = Strings.Menu_FishHook;
					break;
				case 2:
					animKey = GameType.FishHunt.ToString();
					text = Strings.Menu_FishHunt;
					break;
				case 3:
					animKey = GameType.TimeAttack.ToString();
					text = Strings.Menu_TimeAttack;
					break;
			}
			_Icon.Sprite2D.SetTextureRegion(animKey);
			// Linked object 0 is the title text attached in SetupDisplay.
			_Icon.LinkedObjects[0].SpriteText.Text = text;
			// A new read starts again at its first page.
			_PageIndex = 0;
			SetPageDisplay();

			SignedInGamer signedInGamer = Gamer.SignedInGamers[PlayerIndex.One];
			if (signedInGamer != null)
			{
				// Stays visible until LeaderboardReadCallback disables it.
				_Connecting.Enable();
				// The board index serves as the game mode of the lifetime best score board.
				LeaderboardIdentity boardId =
					LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, _BoardIndex);

				LeaderboardReader.BeginRead(
					   boardId,
					   signedInGamer,
					   LeaderboardPageSize,
					   new AsyncCallback(LeaderboardReadCallback),
					   signedInGamer);
			}
		}

		/// <summary>
		/// Adds the could-not-connect box only when a LeaderboardScene is still in the manager's
		/// scene list, so a late failure after leaving shows nothing. Dismissing the box reaches
		/// EventManager_MessageBoxSceneEvent, which returns to the menu.
		/// </summary>
		private void ShowCouldNotConnect()
		{
			bool leaderboardSceneActive = false;
			for (int i = 0; i < Manager.Scenes.Count; i++)
			{
				if (Manager.Scenes[i].GetType() == typeof(LeaderboardScene))
				{
					leaderboardSceneActive = true;
					break;
				}
			}
			if (leaderboardSceneActive)
			{
				Manager.AddScene(new MessageBoxScene(Manager, "Res_MessageBoxSmall", (int)MessageBoxIDS.CouldNotConnect, 3, "MenuFont", -1, Strings.XBI_CouldNotConnect, false, new string[] { Strings.Misc_OK })
				{
					ButtonScale = new Vector2(0.65f, 0.65f),

				});
			}
		}

		/// <summary>
		/// Reuses the sprite at [column, row], creating it and adding it to the layer on first use.
		/// Position only matters at creation, so rows keep their first placement. It writes X into
		/// the caller's position through ref, so the caller must reset X after each row.
		/// </summary>
		private void AddEntry(int column, int entryIndex, ref Vector2 position, string text, Vector2 scale, Vector4 colour)
		{
			PELRIVIKObject e = _PageEntries[column, entryIndex];

			position.X = PageLeft + ColumnOffsets[column];

			// Colour is set again below, so created and reused sprites end up alike.
			if (e == null)
			{
				e = PELRIVIKObjectFactory.CreateTextSprite("item0_" + entryIndex, _EntryFont, position, 0f, Vector2.Zero, scale, text);
				e.SpriteText.ComponentColor = colour;
				_Layer.AddObject(e);
			}

			e.SpriteText.Text = text;
			e.SpriteText.ComponentColor = colour;
			e.Enable();
			_PageEntries[column, entryIndex] = e;
		}

		/// <summary>
		/// Places one header per column at PageTop at scale 1.1, then records the header height
		/// that entry rows are offset by.
		/// </summary>
		private void CreateColumnHeaders()
		{
			Vector2 position = new Vector2(PageLeft, PageTop);
			float scale = 1.1f;
			for (int i = 0; i < ColumnHeaders.Length; i++)
			{
				position.X = PageLeft + ColumnOffsets[i];
				PELRIVIKObject itemObj = PELRIVIKObjectFactory.CreateTextSprite("Column" + i.ToString(),_EntryFont, position, 0, Vector2.Zero, new Vector2(scale, scale));
				itemObj.SpriteText.Text = ColumnHeaders[i];
				_Layer.AddObject(itemObj);
			}
			// The height of "0" in the entry font times 1.1, so rows begin just under the headers.
			_HeaderHeight = _EntryFont.MeasureString("0").Y * scale;
		}

		/// <summary>
		/// Setup the leaderboard display
		/// </summary>
		private void SetupDisplay()
		{
			// Builds the back item, board icon and title, board chevrons, page label and page
			// chevrons, all on _Layer.
			ResourceManager menuResources = _Content.Load<ResourceManager>("Res_Menu");
			TextureResource iconTex = menuResources.GetTextureResource("MenuIcons");
			_BackMenu = new MenuItem(_Layer, Fonts[(int)FontIDS.MenuFont], iconTex, 
									MenuFunction.Back, Vector2.Zero, new Vector2(0.8f, 0.8f), Vector4.One, true, Strings.Menu_Back);
			_BackMenu.SetTextScale(new Vector2(0.8f, 0.8f));
			// Back item sits 65 pixels from the right edge and 40 from the bottom.
			_BackMenu.PELRIVIKMenu.Transform2D.Position = new Vector2(PELRIVIKGlobal.Resolution.X - 65, PELRIVIKGlobal.Resolution.Y - 40);

			_Icon = PELRIVIKObjectFactory.Create2DSprite("BoardIcon", iconTex, "Endurance",new Vector2(155, 60), 0, new Vector2(0.55f, 0.55f));
			Vector2 size = new Vector2(_Icon.BoundingShape.Bounds.Width, _Icon.BoundingShape.Bounds.Height);
			// Title starts one icon width to the right, with origin (0, 0.5) so it is vertically
			// centred on the icon.
			PELRIVIKObject textObj = PELRIVIKObjectFactory.CreateLinkedTextSprite("BoardText", Fonts[(int)FontIDS.MenuFont], new Vector2(size.X, 0), 0, new Vector2(0f, 0.5f), Vector2.One, Vector4.One, Strings.Menu_Endurance);
			_Icon.AddLinkedObject(textObj);
			_Layer.AddObject(_Icon);

			// The previous chevron is the right chevron flipped. HandleInput later uses each
			// chevron's TransformController2D for the tap pulse.
			_BoardPrev = PELRIVIKObjectFactory.Create2DAnimatedSprite("PrevBoard", iconTex, "RightChevrons", new Vector2(45, 60), 0, Vector2.One);
			_BoardPrev.SpriteEffect = SpriteEffects.FlipHorizontally;
			new TransformController2D(_BoardPrev);

			_BoardNext = PELRIVIKObjectFactory.Create2DAnimatedSprite("NextBoard", iconTex, "RightChevrons", new Vector2(755, 60), 0, Vector2.One);
			new TransformController2D(_BoardNext);

			_Layer.AddObjects(_BoardPrev, _BoardNext);

			// Now the page text
			float width = PELRIVIKGlobal.Resolution.X / 2;
			float height = PELRIVIKGlobal.Resolution.Y - 40;
			PELRIVIKObject pageText = PELRIVIKObjectFactory.CreateTextSprite("Page", Fonts[(int)FontIDS.MenuFont], new Vector2(width, height), 0, new Vector2(0.5f, 0.5f), Vector2.One);
			// The width of a three-digit page label. The page chevrons sit that far either side of
			// the centre.
			Vector2 pageSize = Fonts[(int)FontIDS.MenuFont].MeasureString(Strings.Misc_Page + " 100");
			_PageText = pageText.SpriteText;

			_PagePrev = PELRIVIKObjectFactory.Create2DAnimatedSprite("PagePrev", iconTex, "RightChevrons", new Vector2(-pageSize.X + width, height), 0, Vector2.One);
			_PagePrev.SpriteEffect = SpriteEffects.FlipHorizontally;
			new TransformController2D(_PagePrev);

			_PageNext = PELRIVIKObjectFactory.Create2DAnimatedSprite("PageNext", iconTex, "RightChevrons", new Vector2(pageSize.X + width, height), 0, Vector2.One);
			new TransformController2D(_PageNext);

			_Layer.AddObjects(_PagePrev, pageText, _PageNext);
		}

		private void SetPageDisplay()
		{
			// Shows the page 1-based, so index 0 reads "Page 1".
			_PageText.Text = "Page " + (_PageIndex+1).ToString();
		}

		/// <summary>
		/// Glow marks a direction the reader can page in. HandleInput accepts page taps only on a
		/// glowing chevron, so the animation key is the enabled state.
		/// </summary>
		private void SetPageButtons()
		{
			_PagePrev.Sprite2D.AnimationComponent.SetAnimation("Default");
			if (_Reader.CanPageUp)
			{
				_PagePrev.Sprite2D.AnimationComponent.SetAnimation("Glow");
			}
			_PageNext.Sprite2D.AnimationComponent.SetAnimation("Default");
			if (_Reader.CanPageDown)
			{
				_PageNext.Sprite2D.AnimationComponent.SetAnimation("Glow");
			}
		}

		/// <summary>
		/// Finishes a board read when result is given, or redraws the reader's current page when
		/// called with null by the page callbacks. When Global.UpdateRequired is set, it reports
		/// failure and draws nothing.
		/// </summary>
		protected void LeaderboardReadCallback(IAsyncResult result)
		{
			if (Global.UpdateRequired)
			{
				ShowCouldNotConnect();
				_Connecting.Disable();
				return;
			}

			// The page callbacks pass no result: their reader already holds the new page.
			SignedInGamer currentGamer = result == null ? Gamer.SignedInGamers[PlayerIndex.One] : result.AsyncState as SignedInGamer;
			if (currentGamer != null)
			{
				try
				{
					// Replaces the reader only for a board read, so paging keeps the same reader.
					if (result != null) _Reader = LeaderboardReader.EndRead(result);

					_Connecting.Disable();
					if (_PageEntries == null)
					{
						_PageEntries = new PELRIVIKObject[ColumnHeaders.Length, LeaderboardPageSize];
					}
					int index = 0;
					// Row height is the font height of "A". Each entry moves the next row down by
					// that amount.
					float entryHeight = _EntryFont.MeasureString("A").Y;
					Vector2 scale = new Vector2(ItemScale, ItemScale);
					Vector2 entryPos = new Vector2(PageLeft, PageTop + _HeaderHeight);

					bool isLocalEntry;
					Vector4 colour;
					foreach (LeaderboardEntry entry in _Reader.Entries)
					{
						if (entry != null)
						{
							// The signed-in player's own row is tinted yellow.
							isLocalEntry = entry.Gamer.Gamertag == Gamer.SignedInGamers[PlayerIndex.One].Gamertag;

							colour = isLocalEntry ? new Vector4(1f, 1f, 0.2f, 1) : Vector4.One;

							AddEntry(0, index, ref entryPos, entry.Gamer.Gamertag, scale, colour);
							// Values are read from the named columns BestScore, GamesPlayed and
							// LastPlayedDateTime.
							AddEntry(1, index, ref entryPos, entry.Columns.GetValueInt32("BestScore").ToString(), scale, colour);
							AddEntry(2, index, ref entryPos, entry.Columns.GetValueInt32("GamesPlayed").ToString(), scale, colour);
							// "d" is the short date pattern of the current culture.
							AddEntry(3, index, ref entryPos, entry.Columns.GetValueDateTime("LastPlayedDateTime").ToString("d"), scale, colour);

							index++;
							entryPos.Y += entryHeight;
							// AddEntry moved X to the last column, so X is put back for the next
							// row.
							entryPos.X = PageLeft;
						}
					}

					// Updated after each read, so the chevrons reflect the new page.
					SetPageButtons();

					// Disable unused entries
					if (index < LeaderboardPageSize)
					{
						for (int j = 0; j < ColumnHeaders.Length; j++)
						{
							for (int i = index; i < LeaderboardPageSize; i++)
							{
								if (_PageEntries[j, i] != null)
								{
									_PageEntries[j, i].Disable();
								}
							}
						}
					}
				}
				catch (Exception)
				{
					// Any failure while reading or drawing shows the message and hides the
					// connecting text.
					ShowCouldNotConnect();
					_Connecting.Disable();
				}
			}
		}

		/// <summary>
		/// Completes the page request on the existing reader, then redraws via
		/// LeaderboardReadCallback(null). This path leaves _Connecting as it is.
		/// </summary>
		protected void LeaderboardPageUpCallback(IAsyncResult result)
		{
			SignedInGamer currentGamer = result.AsyncState as SignedInGamer;
			if (currentGamer != null)
			{
                try
                {
                    _Reader.EndPageUp(result);
                    LeaderboardReadCallback(null);
                }
                catch
                {
                    ShowCouldNotConnect();
                }
			}
		}

		/// <summary>
		/// Mirrors LeaderboardPageUpCallback for the next page.
		/// </summary>
		protected void LeaderboardPageDownCallback(IAsyncResult result)
		{
			SignedInGamer currentGamer = result.AsyncState as SignedInGamer;
			if (currentGamer != null)
			{
				try
				{
					_Reader.EndPageDown(result);
					LeaderboardReadCallback(null);
				}
				catch
				{
					ShowCouldNotConnect();
				}
			}
		}

		#endregion

		/// <summary>
		/// Only the could-not-connect box leads back to the menu; other box IDs are ignored.
		/// </summary>
		void EventManager_MessageBoxSceneEvent(object sender, MessageBoxSceneEventArgs e)
		{
			if (e.MessageBoxID == (int)MessageBoxIDS.CouldNotConnect)
			{
				MFLoadingScene.Load(Manager, true, "", "", false, 0.15f, new MenuScene(Manager));
			}
		}

		/// <summary>
		/// Removes the handler added in Initialise.
		/// </summary>
		public override void UnhookEvents()
		{
			EventManager.Instance.MessageBoxSceneEvent -= EventManager_MessageBoxSceneEvent;
		}

        #region Methods

        /// <summary>
		/// Handles any user input for this Scene
		/// </summary>
		/// <param name="input">The current input state</param>
		public override void HandleInput(InputState input)
		{
			base.HandleInput(input);

			// Back or Esc leaves at once, even while an action is pending.
			if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed ||
				input.EscPressed)
			{
				MFLoadingScene.Load(Manager, true, "", "", false, 0.15f, new MenuScene(Manager));
			}

			// One queued action at a time, until ExecuteFunction clears the ID.
			if (_RunFunctionID.HasValue)
			{
				return;
			}
			
			// The checks are separate ifs. If a tap matched several buttons, the last match's ID
			// and timer stand.
			if (input.TapSample != null)
			{
				Vector2 tapPos = input.TapSample.Value.Position;
				if (_BackMenu.PELRIVIKMenu.PositionOverlap(tapPos))
				{
					AudioManager.Instance.PlaySound(this, "MenuPress");
					_BackMenu.PELRIVIKMenu.TransformController2D.SetScaleTransform(new Vector2(FunctionScale, FunctionScale), 0.125f, true);
					_RunFunctionID = 4;
					_RunFunctionTimer = FunctionTime;
				}
				// A board is switched only once the last read has answered, so no late answer
				// fills the rows under another board's title.
				if (!_Connecting.Enabled && _BoardPrev.PositionOverlap(tapPos))
				{
					AudioManager.Instance.PlaySound(this, "MenuPress");
					_BoardPrev.TransformController2D.SetScaleTransform(new Vector2(FunctionScale, FunctionScale), 0.125f, true);
					_RunFunctionID = 0;
					_RunFunctionTimer = FunctionTime;
				}
				if (!_Connecting.Enabled && _BoardNext.PositionOverlap(tapPos))
				{
					AudioManager.Instance.PlaySound(this, "MenuPress");
					_BoardNext.TransformController2D.SetScaleTransform(new Vector2(FunctionScale, FunctionScale), 0.125f, true);
					_RunFunctionID = 1;
					_RunFunctionTimer = FunctionTime;
				}
				// Page taps count only while the chevron glows, as set by SetPageButtons.
				if( _PagePrev.Sprite2D.AnimationComponent.AnimKey == "Glow" &&
					_PagePrev.PositionOverlap(tapPos))
				{
					AudioManager.Instance.PlaySound(this, "MenuPress");
					_PagePrev.TransformController2D.SetScaleTransform(new Vector2(FunctionScale, FunctionScale), 0.125f, true);
					_RunFunctionID = 2;
					_RunFunctionTimer = FunctionTime;
				}
				if (_PageNext.Sprite2D.AnimationComponent.AnimKey == "Glow" &&
					_PageNext.PositionOverlap(tapPos))
				{
					AudioManager.Instance.PlaySound(this, "MenuPress");
					_PageNext.TransformController2D.SetScaleTransform(new Vector2(FunctionScale, FunctionScale), 0.125f, true);
					_RunFunctionID = 3;
					_RunFunctionTimer = FunctionTime;
				}
			}
		}

        /// <summary>
        /// Initialises this Scene
        /// </summary>
		public override void Initialise()
		{
			base.Initialise();

			// Starts on the board of the saved game type. Any other type keeps board 0.
			_BoardIndex = 0;
			switch (SaveData.Instance.CurrentGameType)
			{
				case GameType.FishHook:
					_BoardIndex = 1;
					break;
				case GameType.FishHunt:
					_BoardIndex = 2;
					break;
				case GameType.TimeAttack:
					_BoardIndex = 3;
					break;
			}

			// Unhooked again in UnhookEvents.
			EventManager.Instance.MessageBoxSceneEvent += EventManager_MessageBoxSceneEvent;
		}

        public override void LoadContent()
        {
            base.LoadContent();
            SceneHelper.AddFont(this, FontIDS.LeaderboardFont);
            SceneHelper.AddFont(this, FontIDS.SmallDisplayFont);
            SceneHelper.AddFont(this, FontIDS.MenuFont);

            string sceneryName = SaveData.Instance.CurrentSceneryName();

			// Load Game Objects and UI Resources
			ResourceManager gameObjRes = _Content.Load<ResourceManager>("Res_GameObjects_Night");
			_UIRes = _Content.Load<ResourceManager>("Res_MessageBoxSmall");
 			AudioManager.Instance.AddSoundResources(this, _UIRes);

			//Load Background Objects
			List<ObjectPositions> bgPositions = SceneryObjectData.Instance.LevelBGObjectPositions[sceneryName];

			// Object positions are looked up under the plain scenery name, while the background
			// resource uses the "Night" variant.
			sceneryName += "Night";

			ResourceManager menuBackgroundRes = _Content.Load<ResourceManager>("Scenery\\Res_" + sceneryName);

			GameScenery scenery = new GameScenery(this, bgPositions, new ResourceManager[] { menuBackgroundRes, gameObjRes });
			AddSceneObject(scenery);
			// Dims the scenery to half brightness behind the table.
			scenery.SetColours(0.5f, 0.5f, 0.5f);

			// Leaderboard resources
			_EntryFont = Fonts[(int)FontIDS.LeaderboardFont];
			_Connecting = PELRIVIKObjectFactory.CreateTextSprite("Connecting", Fonts[(int)FontIDS.SmallDisplayFont], new Vector2(PELRIVIKGlobal.Resolution.X / 2, PELRIVIKGlobal.Resolution.Y / 2), 0, new Vector2(0.5f, 0.5f), Vector2.One, Strings.XBI_Connecting);
			_Connecting.SpriteText.ComponentColor = new Vector4(0.3f, 1f, 0.5f, 1f);
			// Full-screen UI layer that holds the connecting text from the start.
			_Layer = SceneLayerFactory.Create2DUIBatchLayer(this, new Rectangle(0, 0, PELRIVIKGlobal.Resolution.X, PELRIVIKGlobal.Resolution.Y), _Connecting);
			_SceneLayers.Add(_Layer);
			// Order matters. SetupDisplay creates _PageText before SetPageDisplay uses it, and
			// headers set _HeaderHeight before the first read is started.
			SetupDisplay();
			SetPageDisplay();
			CreateColumnHeaders();
			ShowLeaderboard();
        }

        /// <summary>
        /// Updates the Scene
        /// </summary>
        /// <param name="dt">Time between frames</param>
		public override void Update(float dt)
		{
			base.Update(dt);

			// Counts down once per frame and runs the action when the timer crosses zero. For
			// example, 0.25 with dt 0.1 goes 0.15, 0.05, -0.05 and fires on the third frame.
			if (_RunFunctionTimer > 0)
			{
				_RunFunctionTimer -= dt;
				if (_RunFunctionTimer <= 0)
				{
					ExecuteFunction();
				}
			}
		}

        #endregion
    }
}
