/*
 * Runs the pause menu: five stacked buttons over a translucent black backdrop. Three buttons
 * record a resume, restart or quit choice in Decided, and two toggle sound effects and music in
 * the saved options. Update moves a clamped cursor with the pad's Up and Down and fires the
 * selected button's handler on Enter; otherwise a tapped button handles itself. Start must be
 * called before each showing to clear Decided and return the cursor to the first button. Draw
 * paints the backdrop, then every button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Game.Framework;

namespace life_born
{
	class MenuPause : IDisposable
	{
		/// <summary>
		/// Index into m_menuButtons of the selected button, kept between 0 and count minus one by
		/// Update. Starting at 1 means a freshly built menu selects RESTART until Start resets it
		/// to 0.
		/// </summary>
		int m_cursor = 1;

		Sprite							m_bgspr;
		Texture2D						m_titleTexture;
		List<MenuButton>				m_menuButtons;

		public enum RetState {
			NONE,
			RESUME,
			RESTART,
			QUIT
		};
		/// <summary>
		/// Set by the button handlers when the player picks an action; it stays NONE until then and
		/// is cleared only by Start.
		/// </summary>
		public RetState Decided;

		public MenuPause (GameFrameworkApp fw)
		{
			m_bgspr = new Sprite(null, 100);
			m_bgspr.SetColor(new Rgba (0,0,0,200));
			m_bgspr.Size = Prj.Defs.SCREEN_SIZE;
			SpriteMaterial material = new SpriteMaterial (TextureManager.GetTexture("menu"));

			m_menuButtons = new List<MenuButton>();
			SpriteFont font = fw.m_spriteFontSmall;
			var texInfo = TextureInfoManager.GetTextureInfo("menu");
			int cnt = 0;
			// Buttons stack at x 620 from y 56 in 90-pixel steps, so RESUME, RESTART and QUIT sit
			// at y 56, 146 and 236. A z of 101 is one above the 100 given to the backdrop.
			float tx = 620, ty = 56, h = 90; int z = 100 + 1;
			var m1 = new MenuButtonUI(
				new Sprite(texInfo["menu/button_200_55_1.png"], material, z),
				new Sprite(texInfo["menu/button_200_55_2.png"], material, z),
				font, "RESUME", cnt,
				new Vector3 (tx, ty + cnt * h, z));
			m1.m_bgSprite.SetColor(new Rgba (4,107,73,200));
			m1.m_enterEventKey += (MenuButton _b) => {
				GameFrameworkApp.Sound.PlaySE("enter", 1.0f, 1.0f, false, true);
				Decided = RetState.RESUME;
				return true;
			};
			m_menuButtons.Add(m1);
			cnt++;
			var m2 = new MenuButtonUI(
				new Sprite(texInfo["menu/button_200_55_1.png"], material, z),
				new Sprite(texInfo["menu/button_200_55_2.png"], material, z),
				font, "RESTART", cnt, 
				new Vector3 (tx, ty + cnt * h, z));
			m2.m_bgSprite.SetColor(new Rgba (4,107,73,200));
			m2.m_enterEventKey += (MenuButton _b) => {
				GameFrameworkApp.Sound.PlaySE("enter", 1.0f, 1.0f, false, true);
				Decided = RetState.RESTART;
				return true;
			};
			m_menuButtons.Add(m2);
			cnt++;
			var m3 = new MenuButtonUI(
				new Sprite(texInfo["menu/button_200_55_1.png"], material, z),
				new Sprite(texInfo["menu/button_200_55_2.png"], material, z),
				font, "QUIT", cnt, 
				new Vector3 (tx, ty + cnt * h, z));
			m3.m_bgSprite.SetColor(new Rgba (4,107,73,200));
			m3.m_enterEventKey += (MenuButton _b) => {
				GameFrameworkApp.Sound.PlaySE("enter", 1.0f, 1.0f, false, true);
				Decided = RetState.QUIT;
				return true;
			};
			m_menuButtons.Add(m3);
			cnt ++;
			// Adds a 20-pixel gap before the sound toggles: SE lands at 56 + 20 + 3 × 90 = 346 and
			// BGM at 436.
			ty += 20;
			var btn1 = new MenuButtonOnOff(
							new Sprite(texInfo["menu/button_200_55_1.png"], material, z),
							new Sprite(texInfo["menu/button_200_55_2.png"], material, z),
							font,
							"SE",
							cnt,
							new Vector3 (tx, ty + cnt * h, z), 
						    !GameDataFile.Data.Option.SeOffFlag, new Vector2 (140, 0)
						   );
			btn1.m_bgSprite.SetColor(new Rgba (4,107,73,200));
			btn1.m_enterEventKey += (MenuButton _b) => {
				MenuButtonOnOff btn = _b as MenuButtonOnOff;
				if (btn != null) {
					// The saved flag means off, so the button's on state is its inverse, and the
					// sound system's enable switch follows the button.
					GameDataFile.Data.Option.SeOffFlag = !GameDataFile.Data.Option.SeOffFlag;
					btn.SelFlag = !GameDataFile.Data.Option.SeOffFlag;
					GameFrameworkApp.Sound.m_seEnable = btn.SelFlag;
					GameFrameworkApp.Sound.PlaySE("enter", 1.0f, 1.0f, false, true);
					return true;
				}
				return false;
			};
			m_menuButtons.Add(btn1);
			cnt ++;
			var btn2 = new MenuButtonOnOff(
							new Sprite(texInfo["menu/button_200_55_1.png"], material, z),
							new Sprite(texInfo["menu/button_200_55_2.png"], material, z),
							font,
							"BGM",
							cnt,
							new Vector3 (tx, ty + cnt * h, z), 
						    !GameDataFile.Data.Option.BgmOffFlag, new Vector2 (140, 0)
						   );
			btn2.m_bgSprite.SetColor(new Rgba (4,107,73,200));
			btn2.m_enterEventKey += (MenuButton _b) => {
				MenuButtonOnOff btn = _b as MenuButtonOnOff;
				if (btn != null) {
					GameDataFile.Data.Option.BgmOffFlag = !GameDataFile.Data.Option.BgmOffFlag;
					btn.SelFlag = !GameDataFile.Data.Option.BgmOffFlag;
					GameFrameworkApp.Sound.m_bgmEnable = btn.SelFlag;
					GameFrameworkApp.Sound.PlaySE("enter", 1.0f, 1.0f, false, true);
					return true;
				}
				return false;
			};
			m_menuButtons.Add(btn2);
			cnt ++;
			setCursor (true);
		}

		public void Dispose()
		{
			m_menuButtons.Clear();
			m_menuButtons = null;

			if (m_titleTexture != null) {
				m_titleTexture.Dispose();
				m_titleTexture = null;
			}
			m_bgspr = null;
		}

		public void Start()
		{
			m_cursor = 0;
			Decided = RetState.NONE;
			setCursor(true);
		}

		void setCursor(bool set_flag = false)
		{
			foreach( var b in m_menuButtons) {
				b.UnSelect();
			}
			m_menuButtons[m_cursor].Select();
		}

		public bool Update(float delta)
		{
			foreach( var b in m_menuButtons) {
				b.Update(delta);
			}

			var data = InputManager.Instance.padData;
			// Only one input is handled per frame, in the order Up, Down, Enter, then taps; true
			// tells the caller the input was used.
			if ((data.ButtonsDown & GamePadButtons.Up) != 0) {
				m_cursor --;
				// At the top the cursor stays put and no select sound plays, but the selection is
				// still refreshed and the press counts as handled.
				if (m_cursor < 0) {
					m_cursor = 0;
				} else {
					GameFrameworkApp.Sound.PlaySE("select", 1.0f, 1.0f, false, true);
				}
				setCursor();
				return true;
			} else
			if ((data.ButtonsDown & GamePadButtons.Down) != 0) {
				m_cursor ++;
				if (m_cursor >= m_menuButtons.Count) {
					m_cursor = m_menuButtons.Count - 1;
				} else {
					GameFrameworkApp.Sound.PlaySE("select", 1.0f, 1.0f, false, true);
				}
				setCursor();
				return true;
			} else
			if ((data.ButtonsDown & GamePadButtons.Enter) != 0) {
				m_menuButtons[m_cursor].CallEvent();
				return true;
			} else {
				// Without a pad press, each button checks for a tap itself, and the first that
				// reports one ends the search.
				foreach ( var _b in m_menuButtons) {
					if ( _b.CheckSingleTap() == true) {
						return true;
					}
				}
			}
			return false;
		}

		public void Draw(SpriteBatch sb)
		{
			sb.DrawSprite(m_bgspr);

			foreach( var mb in m_menuButtons) {
				mb.Draw(null, sb);
			}
		}
	}
}
