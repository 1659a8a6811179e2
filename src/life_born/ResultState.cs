/*
 * Result screen shown after a cleared stage: over the stage's last frame, darkened, it shows the
 * stage number, the survivors against the stage's aim, the pearls and the message for that
 * percentage, and offers NEXT (not on the last stage), RETRY and SELECT. GameOverState shares the
 * backdrop and the button row.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Game.Framework;

namespace life_born
{
	/// <summary>
	/// GameOverState reuses this class, replacing DrawInfo and OnEnter but keeping Open, AddButton,
	/// Start and the input handling.
	/// </summary>
	class ResultState : GameState<GameStateType>
	{
		protected SpriteBatch		m_spriteBatch;
		protected SimpleSprite		m_frameSpr;		// 直前の画面
		protected Sprite			m_scrim;
		protected List<MenuButton>	m_buttons;
		protected ListPosition		m_listPos;
		/// <summary>
		/// The button count Open was given; AddButton uses it to centre the row, so it should match
		/// the number of AddButton calls.
		/// </summary>
		int							m_buttonCount;
		string[]					m_texts;		// 題、人数、メッセージ
		Sprite[]					m_pearlSpr;
		ResultMessageData			m_message;

		public ResultState(GameFrameworkApp game)
			: base(game)
		{
		}

		public override void Initialize()
		{
			m_message = new ResultMessageData();
			m_message.Load();
		}

		public override void Update(float delta)
		{
			foreach (var btn in m_buttons) {
				btn.Update(delta);
			}

			var pad = InputManager.Instance.padData;
			// Only when Next or Back returns true does the cursor move and the select sound play.
			if ((pad.ButtonsDown & GamePadButtons.Right) != 0 && m_listPos.Next(1)) {
				GameFrameworkApp.Sound.PlaySE("select");
				setCursor();
			}
			else if ((pad.ButtonsDown & GamePadButtons.Left) != 0 && m_listPos.Back(1)) {
				GameFrameworkApp.Sound.PlaySE("select");
				setCursor();
			}
			else if ((pad.ButtonsDown & GamePadButtons.Enter) != 0) {
				m_buttons[m_listPos.Index].CallEvent();
			}
			else {
				foreach (var btn in m_buttons) {
					// Without a key press, each button is checked for a tap, stopping at the first
					// that reports one.
					if (btn.CheckSingleTap()) {
						break;
					}
				}
			}
		}

		public override void DrawPre()
		{
		}

		public override void Draw()
		{
			// The captured last frame goes first, then the dark layer, the text and the buttons in
			// one batch on top.
			m_frameSpr.Render();

			m_spriteBatch.ClearSprite();
			m_spriteBatch.DrawSprite(m_scrim);
			DrawInfo();
			foreach (var btn in m_buttons) {
				btn.Draw(null, m_spriteBatch);
			}
			m_spriteBatch.Draw();
		}

		protected virtual void DrawInfo()
		{
			Framework.m_spriteFont.DrawText(SpriteFont.Align.CENTER, m_spriteBatch, m_texts[0], 480, 90, 1);
			Framework.m_spriteFont.DrawText(SpriteFont.Align.CENTER, m_spriteBatch, m_texts[1], 480, 170, 1);
			Framework.m_systemFont.DrawText(SpriteFont.Align.CENTER, m_spriteBatch, m_texts[2], 480, 290, 1);
			foreach (var spr in m_pearlSpr) {
				m_spriteBatch.DrawSprite(spr);
			}
		}

		public override void OnEnter(GameStateType prevState)
		{
			// The previous state must be a PlayState; its score, counts and stage number fill the
			// screen.
			var play = Manager.GetState(prevState) as PlayState;
			// Score times 100, truncated: 0.857 gives 85, which picks the result message.
			int percentage = (int)(play.Score * 100.0f);
			m_texts = new string[] {
				"STAGE " + (play.StageNumber + 1) + " CLEAR",
				play.CharaCount + " / " + play.Aiming,
				m_message.GetDataWithCondition(percentage).Message
			};

			var tex = TextureInfoManager.GetTextureInfo("menu");
			m_pearlSpr = new Sprite[play.PearlCount];
			for (int i = 0; i < m_pearlSpr.Length; i++) {
				m_pearlSpr[i] = new Sprite(tex["menu/Item03_00.png"], Framework.m_menuMat, 1);
				// Pearls sit 30 apart; three of them land at x 435, 465 and 495.
				m_pearlSpr[i].Position = new Vector2(480 - 15 * m_pearlSpr.Length + 30 * i, 230);
			}

			bool last = Framework.m_gameSequence.TerminalStage();
			// On the last stage NEXT is left out, so two buttons are laid out instead of three.
			Open(last ? 2 : 3);
			if (!last) {
				AddButton("NEXT", () => {
					Framework.m_gameSequence.NextStage();
					Manager.ChangeState(GameStateType.PLAY, 0.6f);
				});
			}
			// RETRY goes back to the state this screen was entered from.
			AddButton("RETRY", () => Manager.ChangeState(prevState, 0.6f));
			AddButton("SELECT", () => Framework.ChangeStateViaWaitScreen(GameStateType.STAGE_SELECT));
			Start();

			// 記録をセーブ
			if (GameDataFile.Save(true)) {
				Framework.m_errorState.CreateDialog(CommonMessageData.MessageType.SAVE_ERROR);
			}

			GameFrameworkApp.Sound.PlayBgm("result");
			GameFrameworkApp.Sound.PlaySE("clear");
		}

		/// <summary>
		/// Releases what Open created; Open builds them again on the next entry.
		/// </summary>
		public override void OnExit(GameStateType nextState)
		{
			m_buttons = null;
			m_pearlSpr = null;
			m_frameSpr.Dispose();
			m_frameSpr = null;
			m_spriteBatch.Dispose();
			m_spriteBatch = null;
		}

		/// <summary>
		/// 直前の画面を暗くして背景にする
		/// </summary>
		protected void Open(int button_count)
		{
			m_buttonCount = button_count;
			m_spriteBatch = new SpriteBatch(Graphics, 256);
			// The backdrop is the manager's frame-buffer texture, flipped vertically.
			m_frameSpr = new SimpleSprite(Graphics, Manager.m_fbTexture);
			m_frameSpr.SetTextureVFlip();
			m_scrim = new Sprite((SpriteMaterial)null, 0);
			m_scrim.SetColor(new Rgba(0, 0, 0, 0xA6));
			m_scrim.Size = Prj.Defs.SCREEN_SIZE;
			m_buttons = new List<MenuButton>();
			m_listPos = new ListPosition();
		}

		/// <summary>
		/// ボタンを横一列に中央揃えで並べる
		/// </summary>
		protected void AddButton(string text, Action action)
		{
			var tex = TextureInfoManager.GetTextureInfo("menu");
			// Buttons are 260 apart around x 380: with three they go at 120, 380 and 640, with two
			// at 250 and 510.
			int x = 380 + (m_buttons.Count * 2 - m_buttonCount + 1) * 130;
			var btn = new MenuButtonUI(
				new Sprite(tex["menu/button_200_55_1.png"], Framework.m_menuMat, 2),
				new Sprite(tex["menu/button_200_55_2.png"], Framework.m_menuMat, 2),
				Framework.m_spriteFontSmall, text, m_buttons.Count, new Vector3(x, 400, 2));
			btn.m_bgSprite.SetColor(new Rgba(4, 107, 73, 200));
			// The button's key event plays the enter sound before running the action.
			btn.m_enterEventKey += (MenuButton _b) => {
				GameFrameworkApp.Sound.PlaySE("enter");
				action();
				return true;
			};
			m_buttons.Add(btn);
		}

		protected void Start()
		{
			// This must run after the last AddButton, since the cursor range is taken from the
			// button count here.
			m_listPos.Count = m_buttons.Count;
			m_listPos.Select(0);
			setCursor();
		}

		void setCursor()
		{
			foreach (var btn in m_buttons) {
				btn.UnSelect();
			}
			m_buttons[m_listPos.Index].Select();
		}
	}
}
