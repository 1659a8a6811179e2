/*
 * Options screen with four buttons: erase save, SE toggle, BGM toggle and back. m_state selects
 * the active phase. Main moves the cursor and fires buttons. Dialog runs the erase confirmation.
 * Deleted shows the completion notice, then resets the save data and returns to the main menu. The
 * toggle buttons flip the Off flags in GameDataFile.Data.Option and copy the new setting to the
 * sound system. Draw layers the active dialog over the buttons in the same batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using Game.Framework;
using Prj;
using Text = Game.Framework.SpriteFont;
namespace life_born
{
	class OptionsState : GameState<GameStateType>
	{
		/// <summary>
		/// Selects which update method runs and which dialog, if any, is drawn.
		/// </summary>
		enum States
		{
			Main,
			Dialog,
			Deleted,
			Max,
		};

		GraphicsContext graphics;
		
		SpriteBatch m_spriteBatch;
		Sprite m_sprBackground;

		bool Decided;

		List<MenuButton> m_buttons;
		/// <summary>
		/// OnEnter overwrites this with 3 so the cursor starts on BACK.
		/// </summary>
		int m_cursor =1;
		States m_state;

		MenuDialogConfirm m_dialog;
		MenuDialogOk m_delDialog;

		public OptionsState(GameFrameworkApp game)
			: base(game)
		{
			this.graphics = Framework.Graphics;
		}

		public override void OnEnter(GameStateType prevState)
		{
			m_spriteBatch = new SpriteBatch(graphics, 256);
			m_buttons = new List<MenuButton>();
			Decided = false;
			m_state = States.Main;
			// Both dialogs are created here and started only when needed. The completion text is
			// fetched in the language current at entry.
			m_dialog = new MenuDialogConfirm(Framework, this);
			var msg = CommonMessageData.Get( CommonMessageData.MessageType.DELETE_COMPLETE);
			m_delDialog = new MenuDialogOk(Framework, this, msg);

			SpriteMaterial info= new SpriteMaterial(TextureManager.GetTexture("startbg"));
			m_sprBackground = new Sprite( info, 0);

			{
				int id = 0;
				float bx = 380.0f;
				float by = 106.0f;
				float space = 90.0f;
				int depth = 10;

				var matterial = new SpriteMaterial(TextureManager.GetTexture("menu"));
				var font = Framework.m_spriteFontSmall;

				var tex = TextureInfoManager.GetTextureInfo("menu");
				MenuButton btn;
	
				// Save Data Erase
				id = 0;
				
				btn = new MenuButtonUI(
					new Sprite(tex["menu/button_200_55_1.png"], matterial, depth),
					new Sprite(tex["menu/button_200_55_2.png"], matterial, depth),
					font,
					"ERASE SAVE",
					id,
					new Vector3(bx, by + id * space, depth)
					);
				btn.m_bgSprite.SetColor(new Rgba(4,107,73,200));
				btn.m_enterEventKey += (MenuButton _b) => {
					GameFrameworkApp.Sound.PlaySE("enter");
					// The dialog opens with its cursor on CANCEL. Switching state stops Main input
					// while it is shown.
					m_dialog.Start();
					m_state = States.Dialog;
					return true;
				};
				m_buttons.Add(btn);
				id++;

				// SE ON/OFF
				by+=20.0f;
				btn = new MenuButtonOnOff(
					new Sprite(tex["menu/button_200_55_1.png"], matterial, depth),
					new Sprite(tex["menu/button_200_55_2.png"], matterial, depth),
					font,
					"SE",
					id,
					new Vector3(bx, by + id * space,depth),
					!GameDataFile.Data.Option.SeOffFlag,
					new Vector2(140,0)
				);
				btn.m_bgSprite.SetColor(new Rgba(4,107,73,200));
				btn.m_enterEventKey += (MenuButton _b) => {
					var button = _b as MenuButtonOnOff;
					if( button!= null){
						// Flips the stored Off flag, then mirrors the new on state onto the button
						// and the sound system.
						GameDataFile.Data.Option.SeOffFlag = !GameDataFile.Data.Option.SeOffFlag;
						button.SelFlag = !GameDataFile.Data.Option.SeOffFlag;
						GameFrameworkApp.Sound.m_seEnable = button.SelFlag;
						GameFrameworkApp.Sound.PlaySE("enter");
						return true;
					}
					// A sender that is not an on/off button is left unchanged.
					return false;
				};
				m_buttons.Add(btn);
				id++;
	
	
				// BGM ON/OFF
				btn = new MenuButtonOnOff(
					new Sprite(tex["menu/button_200_55_1.png"], matterial, depth),
					new Sprite(tex["menu/button_200_55_2.png"], matterial, depth),
					font,
					"BGM",
					id,
					new Vector3(bx, by + id * space, depth),
					!GameDataFile.Data.Option.BgmOffFlag,
					new Vector2(140,0)
				);
				btn.m_bgSprite.SetColor(new Rgba(4,107,73,200));
				btn.m_enterEventKey += (MenuButton _b) => {
					var button = _b as MenuButtonOnOff;
					if( button!= null){
						GameDataFile.Data.Option.BgmOffFlag = !GameDataFile.Data.Option.BgmOffFlag;
						button.SelFlag = !GameDataFile.Data.Option.BgmOffFlag;
						GameFrameworkApp.Sound.m_bgmEnable = button.SelFlag;
						GameFrameworkApp.Sound.PlaySE("enter");
						return true;
					}
					return false;
				};
				m_buttons.Add(btn);
				id ++;


				// back
				m_cursor = id;
				btn = new MenuButtonUI(
					new Sprite(tex["menu/button_200_55_1.png"], matterial, depth),
					new Sprite(tex["menu/button_200_55_2.png"], matterial, depth),
					font,
					"BACK",
					id,
					new Vector3(bx, by + id * space,depth)
				);
	  			btn.m_bgSprite.SetColor( new Rgba( 4, 107, 73, 200));
				btn.m_enterEventKey += (MenuButton _b) => {

					if(!Decided){
						GameFrameworkApp.Sound.PlaySE("enter");
						StartCoroutine(QuitCo());

						this.Decided = true;
					}
					return this.Decided;
				};
				m_buttons.Add(btn);
				id ++;
			}

			this.setCursor(true);
		}

		public override void OnExit(GameStateType nextState)
		{
			m_delDialog.Dispose();
			m_delDialog = null;
			m_dialog.Dispose();
			m_dialog = null;
			m_buttons.Clear();
			m_buttons = null;
			m_sprBackground = null;
			m_spriteBatch.Dispose();
			m_spriteBatch = null;

		}

		void setCursor(bool set_flag = false)
		{
			foreach (var btn in m_buttons) {
				btn.UnSelect();
			}

			m_buttons[m_cursor].Select();
		}

		void updateMain(float delta)
		{
			foreach (var btn in m_buttons) {
				btn.Update(delta);
			}

			if (Decided) return;
			var pad = InputManager.Instance.padData;
			if ((pad.ButtonsDown & GamePadButtons.Up)!= 0)	
			{
				// Up stops at the first button and Down at the last. A "select" sound plays only
				// when the cursor actually moves.
				this.m_cursor--;
				if (m_cursor < 0) {
					m_cursor = 0;
				}else {
					GameFrameworkApp.Sound.PlaySE("select");
				}
				this.setCursor();
				return;
			}
			else if ((pad.ButtonsDown & GamePadButtons.Down )!= 0)	
			{
				this.m_cursor ++;
				if (m_cursor >= m_buttons.Count) {
					m_cursor = m_buttons.Count-1;
				}else {
					GameFrameworkApp.Sound.PlaySE("select");	
				}
				this.setCursor();
				return;
			}
			else if ((pad.ButtonsDown & GamePadButtons.Enter )!= 0)	
			{
				// Only Enter fires the selected button here, and Back is not handled.
				m_buttons[m_cursor].CallEvent();
				return;
			}

			foreach( var btn in m_buttons){
				if( btn.CheckSingleTap()){
					m_cursor = btn.ID;
					setCursor();
					return;
				}
			}
		}

		void updateDialog(float delta)
		{
			// Update returns true once a button is pressed. Decided stays NONE until the coroutine
			// sets it a frame later, so this keeps polling until then.
			if (m_dialog.Update(delta)) {
				switch (m_dialog.Decided) {
					case MenuDialog.RetState.OK:
						// Erases the save, then shows the completion notice.
						GameDataFile.Delete();
						m_delDialog.Start();
						m_state = States.Deleted;
					break;
				case MenuDialog.RetState.CANCEL:
					m_state = States.Main;
					break;
				}
			}
		}

		void updateDeleted(float delta)
		{
			if( m_delDialog.Update( delta)){
				if( m_delDialog.Decided != MenuDialog.RetState.NONE){
					// Once the notice is acknowledged, this clears the in-memory data and the
					// error flag, reapplies the sound settings from the cleared options, and
					// returns to the main menu.
					GameDataFile.Data.Clear();
					GameDataFile.ErrorFlag = false;
					GameFrameworkApp.Sound.m_bgmEnable = !GameDataFile.Data.Option.BgmOffFlag;
					GameFrameworkApp.Sound.m_seEnable = !GameDataFile.Data.Option.SeOffFlag;
					Manager.ChangeState( GameStateType.MAIN_MENU, 0.6f);
				}
			}
		}
		public override void Update(float delta)
		{
		switch (m_state) {
		case States.Main:
			updateMain(delta);
			break;
		case States.Dialog:
			updateDialog(delta);
			break;
		case States.Deleted:
			updateDeleted(delta);
			break;
		}
		}

		public override void DrawPre()
		{
			m_spriteBatch.ClearSprite();
		}

		public override void Draw()
		{
			m_spriteBatch.DrawSprite(m_sprBackground);

			//lets fade the menu a little bit
			var spr = new Sprite(null, 1);
			spr.SetColor(new Rgba(0, 0, 0, 144));
			spr.Size = Defs.SCREEN_SIZE;
			m_spriteBatch.DrawSprite(spr);


			foreach (var btn in m_buttons) {
				btn.Draw(null, m_spriteBatch);
			}

			switch (m_state) {
		  	 case States.Dialog:
			  	m_dialog.Draw( m_spriteBatch);
			  	break;
		 	 case States.Deleted:
				m_delDialog.Draw( m_spriteBatch);
			  break;
			}
			m_spriteBatch.Draw();
		}

		private IEnumerator QuitCo()
		{
			// Waits one frame, then changes to the main menu with a 0.6 transition argument.
			yield return null;
			Manager.ChangeState( GameStateType.MAIN_MENU, 0.6f);
		}
	}
}
