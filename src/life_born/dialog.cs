/*
 * Modal dialogs drawn over a game state. The base holds a black banner, centred text and a button
 * list, with the cursor kept in a ListPosition. Start resets the decision and the cursor, and must
 * run after the buttons are added. Update handles Left/Right, Enter and taps, and returns true
 * once a button has been chosen. Each subclass button sets DecidedFlag at once and starts a
 * coroutine on the owning state. One frame later that coroutine sets Decided to OK or CANCEL, and
 * callers wait for Decided to leave NONE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Prj;
using Game.Framework;
using Text = Game.Framework.SpriteFont;

namespace life_born {
	public  abstract class MenuDialog : IDisposable {

		public enum RetState {
			NONE,
			OK,
			CANCEL
		}
		protected Sprite m_bgspr;
		protected Text m_sprFont;
		protected string m_text;
		protected Rgba m_textColor;
		
		protected Vector3 Position;
		protected List<MenuButton> m_menuButtons;
		protected ListPosition m_listPos;

		/// <summary>
		/// Set at the moment of the press, while Decided is only set a frame later by a coroutine.
		/// </summary>
		protected bool DecidedFlag;
		public RetState Decided;

		public MenuDialog( GameFrameworkApp fw, int zidx = 100)
		{
			// The banner spans the screen width, is 272 px tall, is centred on screen and sits at
			// depth zidx.
			m_bgspr = new Sprite( null, zidx);
			m_bgspr.SetColor( Defs.COLOR_BLACK);
			m_bgspr.Position = Defs.SCREEN_SIZE / 2;
			m_bgspr.Center = new Vector2( 0.5f);
			m_bgspr.Size =new Vector2( Defs.SCREEN_WIDTH, 272);
			m_sprFont = fw.m_spriteFontSmall;
			m_textColor = Defs.COLOR_WHITE;
			// Text is centred at x 480, y 180 and drawn at depth 102, above the buttons at 101.
			Position = new Vector3( 480, 180, 100+1);
			m_menuButtons = new List<MenuButton>();
			m_listPos = new ListPosition();
		}

		public virtual void Dispose()
		{
			m_menuButtons.Clear();
			m_menuButtons = null;
			m_sprFont = null;
			m_bgspr = null;
		}

		public void Start( int init_cursor)
		{
			DecidedFlag = false;
			Decided = RetState.NONE;
			// Sizes the cursor range to the current button count, so buttons must already be
			// added.
			m_listPos.Count = m_menuButtons.Count;
			m_listPos.Height = m_menuButtons.Count;
			m_listPos.Select( init_cursor, true);
			setCursor();
		}


		protected void setCursor( )
		{
			foreach (var btn in m_menuButtons) {
				btn.UnSelect();
			}

			m_menuButtons[m_listPos.Index].Select();
		}

		public bool Update( float delta)
		{
			// Once decided, buttons stop updating, input is ignored and every call returns true.
			if( DecidedFlag) return true;

			foreach( var btn in m_menuButtons){
				btn.Update( delta);
			}

			var pad = InputManager.Instance.padData;


			// The "select" sound plays only if Next reports that the cursor moved.
			if (( pad.ButtonsDown & GamePadButtons.Right) != 0 && m_listPos.Next(1))
			{
				GameFrameworkApp.Sound.PlaySE("select");
				this.setCursor( );
				return false;
			}
			if ((pad.ButtonsDown & GamePadButtons.Left) != 0 && m_listPos.Back(1))
			{
				GameFrameworkApp.Sound.PlaySE("select");
				this.setCursor();
				return false;
			}
			if ((pad.ButtonsDown & GamePadButtons.Enter )!= 0)	
			{
				m_menuButtons[m_listPos.Index].CallEvent();
				return false;
			}
			foreach( var btn in m_menuButtons){
				if( btn.CheckSingleTap()){
					// Button IDs equal list indices.
					m_listPos.Select( btn.ID);
					this.setCursor( );
					return false;
				}
			}

			return false;
		}

		public void Draw( SpriteBatch sb)
		{
			sb.DrawSprite( m_bgspr);
			// The text is skipped when empty.
			if (m_sprFont != null && m_text != "") {
				m_sprFont.DrawText(Text.Align.CENTER, sb, m_text, (int)Position.X, (int)Position.Y, (int)Position.Z+1, m_textColor);
			}
			foreach( var btn in m_menuButtons){
				btn.Draw( null,sb);
			}
		}
	}

	public class MenuDialogConfirm : MenuDialog	{
		public MenuDialogConfirm(GameFrameworkApp fw, GameState<GameStateType> gs) :base( fw, 100)
		{
			m_text = CommonMessageData.Get(CommonMessageData.MessageType.ERASE_SAVE);

			var matterial = new SpriteMaterial(TextureManager.GetTexture("menu"));
			var tex = TextureInfoManager.GetTextureInfo("menu");
			var font = fw.m_spriteFontSmall;
			int id =0;

			float bx = 230.0f;
			float by = 330.0f;
			// Places DELETE at x 230 and CANCEL at x 530.
			float space = 300.0f;
			int depth = 100+1;
			// DELETE

			MenuButton btn;
			btn = new MenuButtonUI(
				new Sprite(tex["menu/button_200_55_1.png"], matterial, depth),
				new Sprite(tex["menu/button_200_55_2.png"], matterial, depth),
				font,
				"DELETE",
				 id,
				new Vector3(bx + (id*space), by, depth)
				);
			btn.m_bgSprite.SetColor(new Rgba(4,107,73,200));
			btn.m_enterEventKey += (MenuButton _b) => {
				if(!DecidedFlag ){
					GameFrameworkApp.Sound.PlaySE("enter");
					// The coroutine runs on the owning state, so it advances with that state's
					// updates.
					gs.StartCoroutine( DeleteCo());
					this.DecidedFlag = true;
				}
				return this.DecidedFlag;
			};
			m_menuButtons.Add(btn);
			id++;
			// CANCEL

			btn = new MenuButtonUI(
				new Sprite(tex["menu/button_200_55_1.png"], matterial, depth),
				new Sprite(tex["menu/button_200_55_2.png"], matterial, depth),
				font,
				"CANCEL",
				id,
				new Vector3(bx + (id*space), by, depth)
				);

			btn.m_bgSprite.SetColor(new Rgba(4,107,73,200));
			btn.m_enterEventKey += (MenuButton _b) => {
				if(!DecidedFlag ){
					GameFrameworkApp.Sound.PlaySE("enter");
					gs.StartCoroutine( CancelCo());
					this.DecidedFlag = true;
				}
				return this.DecidedFlag;
			};

			m_menuButtons.Add(btn);

			id ++ ;
		}
		public void Start()
		{
			// Starts with the cursor on the last button, CANCEL.
			Start( this.m_menuButtons.Count-1);
		}

		private IEnumerator DeleteCo()
		{
			yield return null;
			this.Decided = RetState.OK;
		}
		private IEnumerator CancelCo()
		{
			yield return null;
			Decided = RetState.CANCEL;
		}

	}
	public class MenuDialogOk : MenuDialog {

		public MenuDialogOk( GameFrameworkApp fw,GameState<GameStateType> gs, string in_str) : base(fw, 100)
		{
			m_text = in_str ;

			var matterial = new SpriteMaterial(TextureManager.GetTexture("menu"));
			var tex = TextureInfoManager.GetTextureInfo("menu");
			var font = fw.m_spriteFontSmall;

			float bx = 380.0f;
			float by = 330.0f;
			int depth = 100 + 1;

			MenuButton btn;
			btn = new MenuButtonUI(
				new Sprite(tex["menu/button_200_55_1.png"], matterial, depth),
				new Sprite(tex["menu/button_200_55_2.png"], matterial, depth),
				font,
				"OK",
				0,
				new Vector3(bx, by, depth)
			);
			btn.m_bgSprite.SetColor(new Rgba(4,107,73,200));
			btn.m_enterEventKey += (MenuButton _b) => {
				if( !this.DecidedFlag){
					GameFrameworkApp.Sound.PlaySE("enter");
					gs.StartCoroutine(  OKCo());
					this.DecidedFlag = true;
				}
				return this.DecidedFlag;
			};
			this.m_menuButtons.Add( btn );
		}
		
		public void Start()
		{
			// The single OK button has index 0.
			Start( 0);
		}
		private IEnumerator OKCo()
		{
			yield return null;
			this.Decided = RetState.OK;
		}

	}
}
