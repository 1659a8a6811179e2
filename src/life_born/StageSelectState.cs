/*
 * Runs the stage-select screen as one game state. OnEnter builds the sprite batch, background,
 * stage menu and back button and starts the "start" BGM; OnExit disposes or drops them, so it must
 * follow OnEnter. Update feeds the menu. When the menu reports a selection, Update passes the
 * level to the game sequence and switches through the wait screen to the editor or to play. The
 * back button or Back pad button returns to the main menu. DrawPre must clear the menu sprite
 * buffer before Draw refills and renders it.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Game.Framework;

namespace life_born {
	internal class StageSelectState : GameState<GameStateType> {
		/// <summary>
		/// Alpha of the black overlay drawn over the background; 144 of 255 darkens it a little
		/// more than half.
		/// </summary>
		public const int _BG_ALPHA = 144;

		private GraphicsContext graphics;
		private SpriteBatch m_spriteBatch;

		private Sce.PlayStation.Core.Graphics.Texture2D m_backgroundTex = null;
		private Game.Framework.SimpleSprite m_sprBackground = null;

		private Sce.PlayStation.Core.Graphics.Texture2D m_menuTex = null;
		private Dictionary<string, UnifiedTextureInfo> m_dicTextureMenu;

		private Game.Framework.SpriteBuffer m_menuSprite = null;

		private StageSelectMenu m_menu = null;
		private MenuButton m_backButton = null;

		/**
		 * Constructor
		 */
		public StageSelectState(GameFrameworkApp game)
		  : base(game) {
			this.graphics = Framework.Graphics;
			this.m_menu = null;
			this.m_backButton = null;
		}

		private void setPlayStage(bool is_edit = false) {
			// SelectedLevel is zero-based, which is why Draw shows it plus one.
			Framework.m_gameSequence.SetStage(this.m_menu.SelectedLevel, is_edit ? GameSequence.PlayMode.EDIT : GameSequence.PlayMode.NORMAL);
		}

		public override void OnEnter(GameStateType prevState) {
			this.m_spriteBatch = new SpriteBatch(this.graphics, 128);

			this.m_backgroundTex = TextureManager.GetTexture("startbg");
			this.m_sprBackground = new SimpleSprite(graphics, m_backgroundTex, null);


			this.m_menuSprite = new SpriteBuffer(this.graphics, graphics.Screen, 64);
			this.m_dicTextureMenu = TextureInfoManager.GetTextureInfo("menu");
			this.m_menuTex = TextureManager.GetTexture("menu");

			this.m_menu = new StageSelectMenu(Framework.m_spriteFont, Framework.m_systemFont,
				this.m_dicTextureMenu["menu/Button0.png"], this.m_dicTextureMenu["menu/Button1.png"],
				this.m_dicTextureMenu["menu/Arrow0.png"], this.m_dicTextureMenu["menu/Arrow1.png"],
				this.m_dicTextureMenu["menu/player00.png"], this.m_dicTextureMenu["menu/Item03_00.png"],
				Framework.m_gameSequence.TotalLevels, Framework.m_gameSequence.Stage
			);

			this.m_backButton = new MenuButton(new Game.Framework.Sprite(m_dicTextureMenu["menu/buttons_04_00.png"], Framework.m_menuMat, 1), -1, new Vector3(880.0f, 465.0f, 0.0f));

			GameFrameworkApp.Sound.PlayBgm("start", 1.0f, true);
		}

		/// <summary>
		/// The background sprite and menu buffer are disposed without null checks. The textures and
		/// atlas dictionary are only dereferenced, not disposed.
		/// </summary>
		public override void OnExit(GameStateType nextState) {
			this.m_backButton = null;
			this.m_menu.Clear();
			this.m_menu = null;

			this.m_menuTex = null;

			this.m_sprBackground.Dispose();
			this.m_sprBackground = null;
			this.m_backgroundTex = null;

			this.m_dicTextureMenu = null;

			this.m_menuSprite.Dispose();
			this.m_menuSprite = null;
			if (m_spriteBatch != null) {
				m_spriteBatch.Dispose();
				m_spriteBatch = null;
			}
		}


		public override void Update(float delta) {
			GamePadData padData = InputManager.Instance.padData;
			ITouch touch = TouchFactory.get_touch();

			this.m_menu.Update(delta);
			if (this.m_menu.IsSelected) {
				// Select is read from Buttons, so it must be held at the moment the selection
				// fires. The return keeps the normal play path from also running.
				if ((padData.Buttons & GamePadButtons.Select) != 0) {
					setPlayStage(true);
					Framework.ChangeStateViaWaitScreen(GameStateType.FIELD_EDIT);
					return;
				}
				setPlayStage();
				Framework.ChangeStateViaWaitScreen(GameStateType.PLAY);
				return;
			}

			// Back is read from ButtonsDown, so it acts once per press rather than while held.
			if (((padData.ButtonsDown & GamePadButtons.Back) != 0) || this.m_backButton.CheckSingleTap()) {
				GameFrameworkApp.Sound.PlaySE("cancel");
				Manager.ChangeState(GameStateType.MAIN_MENU, 0.6f);
			}
		}

		public override void DrawPre() {
			this.m_menuSprite.Clear();
		}
		/// <summary>
		/// The background, overlay, menu and button are queued into the sprite batch and flushed
		/// first. Then the menu atlas is bound to slot 0 and the menu buffer is drawn on top with
		/// an identity matrix.
		/// </summary>
		public override void Draw() {
			DrawBg();

			this.m_menu.Draw(this.m_spriteBatch, this.m_menuSprite);
			this.m_backButton.Draw(null, m_spriteBatch);

			this.m_spriteBatch.Draw();

			graphics.SetTexture(0, m_menuTex);
			m_menuSprite.Render(Matrix4.Identity);

			Framework.debugString.WriteLine(string.Format("Select Stage={0}", this.m_menu.SelectedLevel + 1));
		}

		/// <summary>
		/// The batch is emptied each frame before queuing. The background renders directly, then an
		/// untextured full-screen black sprite at _BG_ALPHA is queued over it.
		/// </summary>
		protected void DrawBg() {
			m_spriteBatch.ClearSprite();
			m_sprBackground.Render();

			Sprite sprite = new Sprite(null, 0);
			sprite.SetColor(new Rgba(0, 0, 0, _BG_ALPHA));
			sprite.Size = Prj.Defs.SCREEN_SIZE;
			m_spriteBatch.DrawSprite(sprite);
		}

		public override void Initialize() {
		}
		public override void Shutdown() {
		}
	} // public class StageSelectState
} // namespace life_born
