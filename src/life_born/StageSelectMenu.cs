/*
 * Runs a paged stage-select screen whose button positions are loaded from a CSV file, and reports
 * the stage the player confirms. The constructor reads the positions, works out the page that
 * holds the current level and builds that page. After that, Update is called once per frame: touch
 * taps and gamepad input either move the highlight through the shared list position or activate a
 * button through OnSelected. Page arrows rebuild the page with CreatePage, while an unlocked stage
 * sets SelectedLevel and IsSelected. Draw renders the title, the buttons and then the cursor.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born
{
	/// <summary>
	/// ステージセレクトメニュー
	/// </summary>
	class StageSelectMenu
	{
		// ページ送りボタンは常に同じ場所
		const int _PAGE_MOVE_BUTTON_COUNT = 2;
		const int _ID_NEXT_PAGE = -100;
		const int _ID_BACK_PAGE = -200;

		MenuCursor m_cursor = null;

		/// <summary>
		/// One entry per CSV row; the last two rows are reserved for the back and next arrows, and
		/// all rows before them are stage slots.
		/// </summary>
		List<Vector3> m_buttonPositions = null;
		
		SpriteFont m_font = null;
		SpriteFont m_font_s = null;

		UnifiedTextureInfo m_buttonTexture = null;
		UnifiedTextureInfo m_buttonTextureSelected = null;
		UnifiedTextureInfo m_arrowTexture = null;
		UnifiedTextureInfo m_arrowSelectedTexture = null;

		UnifiedTextureInfo m_charTexture = null;
		UnifiedTextureInfo m_perlTexture = null;
		
		/// <summary>
		/// 現ページメニューボタン
		/// </summary>
		List<MenuButton> m_buttons = null;
		/// <summary>
		/// Index into m_buttons for the highlighted button; its Count is kept equal to the number
		/// of buttons on the current page.
		/// </summary>
		ListPosition m_pageListPos = null;

		/// <summary>
		/// page index number
		/// </summary>
		private int m_page = 0;
		private int m_pageCount = 0;
		private int m_totalLevels = 0;
		private int m_buttonsPerPage = 0;

		/// <summary>
		/// 選択されたレベル
		/// </summary>
		public int SelectedLevel { get; private set; }

		/// <summary>
		/// True only during the Update call in which an unlocked stage was confirmed, because
		/// Update clears it at the start of every frame.
		/// </summary>
		public bool IsSelected { get; private set; }

	
		/// <summary>
		/// ステージセレクト
		/// </summary>
		public StageSelectMenu(SpriteFont font, SpriteFont font_s, UnifiedTextureInfo buttonTexture, UnifiedTextureInfo selectedButtonTexture, UnifiedTextureInfo arrowTexture, UnifiedTextureInfo selectedArrowTexture, UnifiedTextureInfo charTexture, UnifiedTextureInfo perlTexture, int in_totalLevels, int currentLevel)
		{
			m_page = 0;
			m_font = font;
			m_font_s = font_s;
			IsSelected = false;
			SelectedLevel = 0;

			m_buttonTexture = buttonTexture;
			m_buttonTextureSelected = selectedButtonTexture;
			m_arrowTexture = arrowTexture;
			m_arrowSelectedTexture = selectedArrowTexture;

			m_charTexture = charTexture;
			m_perlTexture = perlTexture;

			m_cursor = new MenuCursor(new SpriteB(m_buttonTextureSelected), Vector3.Zero);

			// ボタン位置
			m_buttonPositions = new List<Vector3>();

			CSVReader r = new CSVReader();
			r.Load("/Application/content/data/StageSelectButton.csv");
			int n = r.GetRowCount();
			for (int i = 0; i < n; i++)
			{
				int j = 0;
				float x = r.GetFloat(i, j++);
				float y = r.GetFloat(i, j++);
				m_buttonPositions.Add(new Vector3(x, y, 0));
			}
			// With 12 CSV rows, this gives 10 stage slots per page.
			m_buttonsPerPage = n - _PAGE_MOVE_BUTTON_COUNT;

			m_buttons = new List<MenuButton>(n);
			m_pageListPos = new ListPosition();

			m_totalLevels = in_totalLevels;
			// The integer division happens before Floor; for example, level 13 with 10 slots per
			// page gives page 1.
			m_page = (int)Math.Floor((double)(currentLevel / m_buttonsPerPage));
			// This rounds the page count up; for example, 25 levels with 10 per page gives 24 / 10
			// = 2, plus 1, so 3 pages.
			m_pageCount = (int)FMath.Floor((m_totalLevels - 1) / m_buttonsPerPage) + 1;

			CreatePage();
			int index = 0;
			int fcnt = Prj.Util.GetFigureCount(currentLevel);
			if (fcnt <= 1) {
				index = currentLevel;
			} else {
				index = currentLevel % 10;
			}

			if (m_page > 0) {
				// On later pages the back arrow takes index 0, so stage buttons shift by one; for
				// example, level 13 becomes index 3 + 1 = 4.
				index++;
			}
			m_pageListPos.Select(index, true);
			m_cursor.Position = m_buttons[m_pageListPos.Index].Position;

			// The CSV is only needed while the constructor runs, so it is released here.
			r.Clear(); r = null;
		}

		/// <summary>
		/// After this call m_pageListPos is null, so Update and Draw must not be called again.
		/// </summary>
		public void Clear()
		{
			m_pageListPos = null;

			m_buttons.Clear();
			m_buttonTexture = null;
			m_buttonTextureSelected = null;

			m_buttonPositions.Clear();
			m_buttonPositions = null;
		}

		/// <summary>
		/// ページを生成
		/// </summary>
		protected void CreatePage()
		{
			m_buttons.Clear();

			int i = 0;
			// Stages from firstLevel up to, but not including, endLevel are shown; on the last
			// page endLevel is cut short by the total level count.
			int firstLevel = m_page * m_buttonsPerPage;
			int endLevel = Math.Min(firstLevel + m_buttonsPerPage, m_totalLevels);
			int initialCursorIndex = 0;

			bool bAddBackPageButton = false;
			if (m_page > 0)
			{
				bAddBackPageButton = true;
				// Add back button
				SpriteB spriteBtn = new SpriteB(m_arrowTexture);
				SpriteB spriteBtnSelected = new SpriteB(m_arrowSelectedTexture);

				float rot = FMath.Radians(180);
				Vector2 center = new Vector2(0.5f);
				spriteBtn.Center = center;
				spriteBtnSelected.Center = center;
				spriteBtn.Rotation = rot;
				spriteBtnSelected.Rotation = rot;
				// The back arrow reuses the next-arrow texture turned 180 degrees about its
				// centre, and it sits at the first reserved CSV row.
				MenuButton button = new MenuButton(spriteBtn, spriteBtnSelected, _ID_BACK_PAGE, m_buttonPositions[m_buttonsPerPage], true);
				m_buttons.Add(button);
			}
			{
				// A stage is drawn as locked when its index is at least the number of unlocked
				// stages, which assumes stages unlock in order.
				int maxlv = GetLevelCount(); 
				for (int lv = firstLevel; lv < endLevel; lv++)
				{
					MenuButton button = new MenuButtonStageSel(
						new SpriteB(m_buttonTexture),
						new SpriteB(m_buttonTextureSelected),
						new SpriteB(m_charTexture),
						m_perlTexture,
						lv, lv >= maxlv, 
						m_buttonPositions[i],
						m_font, m_font_s, (lv + 1).ToString()
					);
					m_buttons.Add(button);
					i++;
				}
			}

			// add arrow if necessary
			if (m_page < m_pageCount - 1)
			{
				// The counter i tracks how many buttons have been added, so the next and back
				// arrows each add one to it.
				i++;
				MenuButton button = new MenuButton(
					new SpriteB(m_arrowTexture),
					new SpriteB(m_arrowSelectedTexture),
					_ID_NEXT_PAGE,
					m_buttonPositions[m_buttonsPerPage + 1],
					false);
				m_buttons.Add(button);
			}

			bool isselect = true;
			if (bAddBackPageButton)
			{
				i++;
				initialCursorIndex = 1;

				// Index 1 is always a stage button here, because any page after the first holds at
				// least one level; if that stage is locked, the back arrow is highlighted and the
				// cursor sprite is hidden.
				if (((MenuButtonStageSel)m_buttons[initialCursorIndex]).IsLocked) {
					initialCursorIndex = 0;
					isselect = false;
					m_buttons[initialCursorIndex].Select();
				}
			}

			m_pageListPos.Count = i;
			m_pageListPos.Select(initialCursorIndex, true);

			m_cursor.Position = m_buttons[m_pageListPos.Index].Position;
			m_cursor.IsDraw = isselect;
		}

		/// <summary>
		/// Counts the unlocked entries in the saved stage scores.
		/// </summary>
		private int GetLevelCount()
		{
			int cnt = 0;
			int n   = GameDataFile.Data.StageScores.Count;
			for (int i = 0; i < n; i++) {
				if (! GameDataFile.Data.StageScores[i].IsLocked) {
					cnt++;
				}
			}
			return (cnt);
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update(float delta)
		{
			IsSelected = false;
			m_cursor.Update(delta);
			UpdateTouch();
			UpdateInput();
		}

		/// <summary>
		/// タッチによる更新
		/// </summary>
		protected void UpdateTouch()
		{
			ITouch touch = TouchFactory.get_touch();
			
			// タップの瞬間のみ判定
			if (touch.getTouchGesture().getSingleTap() <= 0)
			{
				return;
			}
			Vector2 tapPosition = touch.getTouchGesture().getSingleTapPosition();

			// ボタンのヒットテスト
			for (int i = 0; i < m_buttons.Count; i++)
			{
				if (Collision.TestContains(m_buttons[i].Bounds, tapPosition))
				{
					OnSelected(m_buttons[i]);
					break;
				}
			}
		}

		/// <summary>
		/// キーパッド入力による更新
		/// </summary>
		protected void UpdateInput()
		{
			// This stops a tap and a gamepad confirm from being handled in the same frame.
			if (IsSelected) return;

			Sce.PlayStation.Core.Input.GamePadData gamePadData = InputManager.Instance.padData;
			if ((gamePadData.ButtonsDown & GamePadButtons.Enter) != 0)
			{
				OnSelected(m_buttons[m_pageListPos.Index]);
				return;
			}

			// Direction input is ignored until the cursor has finished its move animation.
			if (m_cursor.IsMoving) return;

			if (InputManager.Instance.IsRepeat(GamePadButtons.Right))
			{
				// The second argument is true only on the frame the button first went down, and
				// false on auto-repeat frames.
				MoveMainCursor(true, (gamePadData.ButtonsDown & GamePadButtons.Right) != 0);
			}
			else if (InputManager.Instance.IsRepeat(GamePadButtons.Down))
			{
				// Up and down move by 5 slots, so the stages form rows of five; the back arrow at
				// index 0 shifts the first-row limit to 6.
				if (m_pageListPos.Index < 5 + (m_page > 0 ? 1 : 0))
				{
					MoveMainCursor(true, (gamePadData.ButtonsDown & GamePadButtons.Down) != 0, 5);
				}
			}
			else if (InputManager.Instance.IsRepeat(GamePadButtons.Left))
			{
				MoveMainCursor(false, (gamePadData.ButtonsDown & GamePadButtons.Left) != 0);
			}
			else if (InputManager.Instance.IsRepeat(GamePadButtons.Up))
			{
				if (m_pageListPos.Index >= 5 + (m_page > 0 ? 1 : 0))
				{
					MoveMainCursor(false, (gamePadData.ButtonsDown & GamePadButtons.Up) != 0, 5);
				}
			}
		}

		/// <summary>
		/// ボタンが選択されたら
		/// </summary>
		protected void OnSelected(MenuButton selbut)
		{
			int buttonID = selbut.ID;
			
			if (buttonID == _ID_BACK_PAGE)
			{
				// The page index is clamped so that it stays within 0 and m_pageCount - 1.
				m_page = Clamp(m_page - 1, 0, m_pageCount - 1);
				CreatePage();
			}
			else if (buttonID == _ID_NEXT_PAGE)
			{
				m_page = Clamp(m_page + 1, 0, m_pageCount - 1);
				CreatePage();
			}
			else
			{
				// Any ID that is not a page arrow belongs to a stage button, so the cast is
				// expected to succeed.
				MenuButtonStageSel bs = (selbut as MenuButtonStageSel);
				if (bs.IsLocked) {
					GameFrameworkApp.Sound.PlaySE("cancel", 1.0f, 1.0f, false, true);
					return;
				}
				// The stage button's ID is its zero-based level index.
				SelectedLevel = bs.ID;
				IsSelected = true;
			}
			GameFrameworkApp.Sound.PlaySE("enter", 1.0f, 1.0f, false, true);
		}

		/// <summary>
		/// Both bounds are inclusive; for example, Clamp(-1, 0, 2) gives 0 and Clamp(5, 0, 2) gives
		/// 2.
		/// </summary>
		protected int Clamp(int x, int min, int max)
		{
			if (x <= min)
			{
				return min;
			}
			else if (x >= max)
			{
				return max;
			}
			else
			{
				return x;
			}
		}

		protected void MoveMainCursor(bool isMoveDown, bool isRepeat, int steps = 1)
		{
			int prev = m_pageListPos.Index;

			if (isMoveDown)
			{
				m_pageListPos.Next(steps, isRepeat);
			}
			else
			{
				m_pageListPos.Back(steps, isRepeat);
			}

			// Locked stages are skipped one step at a time in the same direction, while page
			// arrows are never skipped. The loop stops if it returns to the starting index.
			while (m_buttons[m_pageListPos.Index].ID != _ID_BACK_PAGE
					&& m_buttons[m_pageListPos.Index].ID != _ID_NEXT_PAGE
					&& (m_buttons[m_pageListPos.Index] as MenuButtonStageSel).IsLocked) {

				if (m_pageListPos.Index == prev)
					break;
				if (isMoveDown)
				{
					m_pageListPos.Next(1, true);
				} else {
					m_pageListPos.Back(1, true);
				}
			}

			int curr = m_pageListPos.Index;

			// When no move happened, no sound plays and the highlight stays as it is.
			if (prev == curr)
				return;

			GameFrameworkApp.Sound.PlaySE("select", 1.0f, 1.0f, false, true);
			
			m_buttons[prev].UnSelect();

			// Page arrows show their own selected sprite instead of the cursor sprite.
			if (m_buttons[curr].ID == _ID_BACK_PAGE || m_buttons[curr].ID == _ID_NEXT_PAGE)
			{
				m_cursor.IsDraw = false;
				m_buttons[curr].Select();
			}
			else
			{
				m_cursor.IsDraw = true;
			}

			m_cursor.MoveTo(m_buttons[curr].Position, 0.125f);
		}

		/// <summary>
		/// ドロー
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="menuSprite"></param>
		public void Draw(SpriteBatch spriteBatch, SpriteBuffer menuSprite)
		{
			m_font.DrawText(SpriteFont.Align.CENTER, spriteBatch, "STAGE SELECT", 480, 60, 1);

			for (int i = 0; i < m_buttons.Count; i++)
			{
				m_buttons[i].Draw(menuSprite, spriteBatch);
			}

			// The cursor is drawn last so that it appears above the buttons.
			m_cursor.Draw(menuSprite);
		}
	}
}
