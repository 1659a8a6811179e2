/*
 * Runs the title menu: OnEnter loads the background, tutorial picture and menu atlas, builds the
 * start, options and credits buttons, restores the cursor and starts the music. Update dispatches
 * on m_state; in Main, taps and the pad move the cursor or fire a button, and 45 idle seconds
 * start a demo. A fired button sets Decided, which Update ignores, and starts a coroutine that
 * changes state after one yield. DrawPre clears the sprite buffer, Draw refills and renders it,
 * and OnExit disposes what OnEnter created.
 */
using System.Collections;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using Game.Framework;

namespace life_born
{
	internal class MainMenuState : GameState<GameStateType>
	{
		private GraphicsContext graphics;
		
		private Sce.PlayStation.Core.Graphics.Texture2D m_backgroundTex;
		private SimpleSprite m_sprBackground;

		private Sce.PlayStation.Core.Graphics.Texture2D m_tutorialTex;
		private SimpleSprite m_tutorialSpr;
		
		private Sce.PlayStation.Core.Graphics.Texture2D m_menuTex;
		private Dictionary<string, UnifiedTextureInfo> m_dicTextureMenu;
		
		private SpriteBuffer m_menuSprite;

		private List<MenuButton> m_buttons;

		private SpriteB m_titleSpr;

		/// <summary>
		/// Created only on the first OnEnter, so the selected index survives leaving and
		/// re-entering the menu.
		/// </summary>
		private ListPosition	m_listPos;

		/// <summary>
		/// Decided falls to Update's default branch, so no input is read after a button fires.
		/// </summary>
		private MainMenuState.States m_state;
		
		private const float _DEMO_START_TIME = 45f;
		private float m_demoTimer;
		
		enum States
		{
			Main,
			Tutorial,
			Credits,
			
			Decided,
			
			Max
		}
		
		enum ButtonTypes
		{
			Start = 0,
			Options,
			Instructions,
			Credits,
			
			Max
		}
		
		/// <summary>
		/// With one page, a single Enter, tap or Back returns to Main.
		/// </summary>
		private const int _MAX_TUTORIAL = 1;
		private int m_tutorialIndex;
		
		public MainMenuState (GameFrameworkApp game)
			: base(game)
		{
			graphics = Framework.Graphics;
			
			m_tutorialIndex = 0;
		}
		
		public override void OnEnter (GameStateType prevState)
		{
			Framework.m_gameSequence.reset();
			
			// Create Background
			m_backgroundTex = TextureManager.GetTexture("startbg");
			
			m_sprBackground = new SimpleSprite(graphics, m_backgroundTex, null, null);
			
			// Create Tutorial
			m_tutorialTex = TextureManager.GetTexture("tutorial");
			
			m_tutorialSpr = new SimpleSprite(graphics, m_tutorialTex, null, null);

			m_menuSprite = new SpriteBuffer(graphics, graphics.Screen, 10);
			
			m_dicTextureMenu = TextureInfoManager.GetTextureInfo("menu");
			m_menuTex = TextureManager.GetTexture("menu");
			
			// Create Buttons
			m_buttons = new List<MenuButton>();
			
			MenuButton startButton;
			startButton = new MenuButton(
					new SpriteB(m_dicTextureMenu["menu/start_btn.png"]),
					new SpriteB(m_dicTextureMenu["menu/start_btn2.png"]),
					(int)ButtonTypes.Start, new Vector3 (305, 275, 0), false);
			// Switching to Decided before starting the coroutine stops the same press from firing
			// another handler.
			startButton.m_enterEventKey += delegate (MenuButton _b)
			{
				GameFrameworkApp.Sound.PlaySE("enter", 1.0f, 1.0f, false);
				m_state = States.Decided;
				StartCoroutine(StartCo());
				return true;
			};
			
			// Create Credits Button
			MenuButton creditsButton;
			creditsButton = new MenuButton(
					new SpriteB(m_dicTextureMenu["menu/credits_btn.png"]),
					new SpriteB(m_dicTextureMenu["menu/credits_btn2.png"]),
					(int)ButtonTypes.Instructions, new Vector3 (305, 455, 0), false);
			creditsButton.m_enterEventKey += delegate (MenuButton _b)
			{
				GameFrameworkApp.Sound.PlaySE("enter", 1.0f, 1.0f, false);
				m_state = States.Decided;
				StartCoroutine(CreditsCo());
				return true;
			};
			
			// Create Options Button
			MenuButton optionButton;
			optionButton = new MenuButton(
					new SpriteB(m_dicTextureMenu["menu/Button04_1.png"]),
					new SpriteB(m_dicTextureMenu["menu/Button04_2.png"]),
					(int)ButtonTypes.Options, new Vector3 (305, 365, 0), false);
			optionButton.m_enterEventKey += delegate (MenuButton _b)
			{
				GameFrameworkApp.Sound.PlaySE("enter", 1.0f, 1.0f, false);
				m_state = States.Decided;
				StartCoroutine(OptionsCo());
				return true;
			};
			
			// Insertion order (start, options, credits) matches the IDs 0, 1, 2 given above;
			// UpdateMain passes a tapped button's ID to m_listPos.Select and then indexes
			// m_buttons with m_listPos.Index.
			m_buttons.Add(startButton);
			m_buttons.Add(optionButton);
			m_buttons.Add(creditsButton);
			
			// title sprite
			m_titleSpr = new SpriteB(m_dicTextureMenu["menu/logoimg.png"]);
			m_titleSpr.Position.X = 185;
			m_titleSpr.Position.Y = 84;
			
			//init listPosition
			if( m_listPos == null ){
				m_listPos = new ListPosition();
				m_listPos.Count  = m_buttons.Count;
				m_listPos.Height = m_buttons.Count;
			}

			// On later entries this re-highlights the button chosen last time.
			m_buttons[ m_listPos.Index ].Select();
			
			GameFrameworkApp.Sound.PlayBgm("start", 1.0f, true);
			
			m_state = States.Main;
			
			m_demoTimer = 0f;
			
			// After the options screen data is saved; a true result from Save opens the save-error
			// dialog.
			if( prevState == GameStateType.OPTIONS ){
				// backup all data to file
				if( GameDataFile.Save(true) ){
					Framework.m_errorState.CreateDialog(CommonMessageData.MessageType.SAVE_ERROR);
				}
			}
		}
		
		/// <summary>
		/// Textures from TextureManager are only dropped, not disposed; m_listPos is kept.
		/// </summary>
		public override void OnExit (GameStateType nextState)
		{
			m_titleSpr = null;
			m_buttons.Clear();
			m_buttons = null;
			m_menuTex = null;
			m_dicTextureMenu = null;
			m_menuSprite.Dispose();
			m_menuSprite = null;

			m_tutorialSpr.Dispose();
			m_tutorialSpr = null;

			m_tutorialTex = null;
			
			m_sprBackground.Dispose();
			m_sprBackground = null;

			m_backgroundTex = null;
		}
		
		public override void Initialize ()
		{
		}
		
		public override void Shutdown ()
		{
		}
		
		public override void Update (float delta)
		{
			
			switch(m_state)
			{
			case States.Main:
				UpdateMain(delta);
				break;
			
			case States.Tutorial:
				UpdateTutorial();
				break;
			
			case States.Credits:
				UpdateCredits();
				break;
			
			default:
				break;
			}
		}

		//	input
		protected void UpdateMain( float delta ) {
			
			// ButtonsDown fires once per press, not on every held frame.
			bool _pTrg = (Game.Framework.InputManager.Instance.padData.ButtonsDown & GamePadButtons.Enter) != 0;
			
			ITouch		_touch = TouchFactory.get_touch();

			// touch
			foreach( MenuButton _button in m_buttons )
			{
				// A tap only moves the cursor and ends this frame's update, skipping pad input and
				// the demo timer.
				if( _button.CheckSingleTap() )
				{
					m_listPos.Select( _button.ID );
					setCursor();
					return;
				}
			}

			//pad
			if( _pTrg ){
				m_buttons[ m_listPos.Index ].CallEvent();
				return;
			} else if( (Game.Framework.InputManager.Instance.padData.ButtonsDown & GamePadButtons.Down) != 0 ){
				MoveMainCursor(true);
			} else if( ((Game.Framework.InputManager.Instance.padData.ButtonsDown & GamePadButtons.Up) != 0) ){
				MoveMainCursor(false);
			}
			
			// デモムービーのカウント処理
			m_demoTimer += delta;
			// Any held button or touch resets the count, so the demo needs an unbroken idle
			// stretch of _DEMO_START_TIME.
			if( Game.Framework.InputManager.Instance.padData.Buttons != 0
				 || _touch.getTouchCount() != 0
				)
			{
				m_demoTimer = 0f;
			}
			if( m_demoTimer >= _DEMO_START_TIME )
			{
				// デモ挿入
				Framework.m_gameSequence.SetStage(1, GameSequence.PlayMode.DEMO);
				// Stage 1 in demo mode is set before the switch so the demo state has its
				// sequence.
				Framework.ChangeStateViaWaitScreen(GameStateType.DEMO_PLAY);
			}
		}

		// メインメニューのカーソル移動
		private void MoveMainCursor( bool isMoveDown )
		{
			// 今のカーソルの位置を保存
			int prevCursorIndex = m_listPos.Index;

			// カーソルの位置を登録
			if ( isMoveDown ){
				m_listPos.Next(1);
			}
			else {
				m_listPos.Back(1);
			}

			// 移行したカーソル位置
			int currentCursorIndex = m_listPos.Index;

			// カーソルが動いたら表示も切り替える
			if( prevCursorIndex != currentCursorIndex ){
				// If Index did not move, nothing plays and the highlight stays.
				GameFrameworkApp.Sound.PlaySE("select", 1.0f, 1.0f, false);
				m_buttons[ prevCursorIndex ].UnSelect();
				m_buttons[ currentCursorIndex ].Select();
			}
		}

		/// <summary>
		/// Clears every highlight because after a tap the previously highlighted button is not
		/// tracked.
		/// </summary>
		private void setCursor(){
			foreach( MenuButton _mb in m_buttons ){
				_mb.UnSelect();
			}
			m_buttons[ m_listPos.Index ].Select();
		}

		protected void ChangeToStageSelect(){
			Manager.ChangeState(GameStateType.STAGE_SELECT, 0.6f );
		}

		protected void ChangeToTutorial(){
			m_state = States.Tutorial;
			m_tutorialIndex = 0;
		}

		protected void ChangeToOptions(){
			Manager.ChangeState(GameStateType.OPTIONS, 0.6f );
		}

		protected void ChangeToCredits(){
			Manager.ChangeState(GameStateType.CREDITS, 0.6f );
		}
		
		/// <summary>
		/// Enter or a tap pages forward, Back pages back; passing either end returns to Main with
		/// the page reset to 0.
		/// </summary>
		protected void UpdateTutorial()
		{
			GamePadData pad_data = Game.Framework.InputManager.Instance.padData;
			ITouch		_touch = TouchFactory.get_touch();

			if( 	( ((pad_data.ButtonsDown & GamePadButtons.Enter ) != 0 ))
					|| _touch.getTouchGesture().getSingleTap() > 0
				)
			{
				
				m_tutorialIndex += 1;
				if( m_tutorialIndex >= _MAX_TUTORIAL )
				{
					m_state = States.Main;
					m_tutorialIndex = 0;
				}
			}else
			if( ((pad_data.ButtonsDown & GamePadButtons.Back ) != 0) )
			{
				m_tutorialIndex -= 1;
				
				if( m_tutorialIndex < 0 )
				{
					m_state = States.Main;
					m_tutorialIndex = 0;
				}
			}
		}
		
		protected void UpdateCredits()
		{
		}
		
		public override void DrawPre ()
		{
			m_menuSprite.Clear();
		}
		
		/// <summary>
		/// Decided still draws the menu so it stays visible until the state change; the sprite
		/// buffer is rendered in every state with m_menuTex on unit 0.
		/// </summary>
		public override void Draw ()
		{
			switch(m_state)
			{
			case States.Main:
			case States.Decided:
				DrawMain();
				break;			
			case States.Tutorial:
				DrawTutorial();
				break;
				
			default:
				break;
			}
			
			graphics.SetTexture(0, m_menuTex);
			m_menuSprite.Render(Matrix4.Identity);
		}
		
		protected void DrawMain()
		{
			// Drawn immediately, so it lies behind the buttons and title that Draw renders
			// afterwards.
			m_sprBackground.Render();

			for( int _i = 0, _size = m_buttons.Count; _i < _size; ++_i ){
				m_buttons[_i].Draw(m_menuSprite);
			}
			
			m_menuSprite.Add(m_titleSpr);
		}
		
		protected void DrawTutorial()
		{
			m_tutorialSpr.Render();
		}
		
		/// <summary>
		/// Each coroutine yields null once, so the state change runs on a later resume, not inside
		/// the button handler.
		/// </summary>
		private IEnumerator StartCo()
		{
			yield return null;
			ChangeToStageSelect();
		}
		
		private IEnumerator OptionsCo()
		{
			yield return null;
			ChangeToOptions();
		}
		
		private IEnumerator CreditsCo()
		{
			yield return null;
			ChangeToCredits();
		}
	}
}
