/*
 * Credits screen state. OnEnter loads the credits table from XML and creates the background and a
 * single BACK button. Update lets Enter, Back or a tap fire that button. The button's handler
 * starts a coroutine that returns to the main menu one frame later. Draw renders the background, a
 * dimming overlay and the button, then the credits: entry 0 as a heading in the larger font and
 * the rest in the small font. OnExit releases the table, the buttons and the sprite batch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

using Game.Framework;
using Prj;

using Text = Game.Framework.SpriteFont;

namespace life_born
{
	class CreditsState : GameState<GameStateType>
	{
		


		GraphicsContext graphics;
		
		SpriteBatch m_spriteBatch;
		Sprite m_sprBackground;

		CreditsTable m_dataTable;


		bool Decided;

		List< MenuButton> m_buttons;
		/// <summary>
		/// Indexes m_buttons and equals the selected button's ID. OnEnter sets it to 0 because the
		/// list holds only the BACK button.
		/// </summary>
		int m_cursor = 1;

		public CreditsState(GameFrameworkApp game)
			: base(game)
		{
			this.graphics = Framework.Graphics;
		}

		public override void OnEnter(GameStateType prevState)
		{
			m_spriteBatch = new SpriteBatch(graphics, 256);
			m_buttons = new List<MenuButton>();
			Decided = false;

			m_dataTable = new CreditsTable();
			// Load appends ".xml", so this reads Credits.xml.
			m_dataTable.Load("/Application/content/data/Credits");


			SpriteMaterial info= new SpriteMaterial(TextureManager.GetTexture("startbg"));
			m_sprBackground = new Sprite( info, 0);

			{
				var material = new SpriteMaterial(TextureManager.GetTexture("menu"));
				var font = Framework.m_spriteFontSmall;

				var tex = TextureInfoManager.GetTextureInfo("menu");
				int id =0;
				float bx = 380.0f;
				float by = 465.0f ;
				float space = 90.0f;
				int depth = 10;
				m_cursor = id;
				var btn = new MenuButtonUI(
					new Sprite(tex["menu/button_200_55_1.png"], material, depth),
					new Sprite(tex["menu/button_200_55_2.png"], material, depth),
					font,
					"BACK",
					id,
					new Vector3(bx, by + id* space, depth)
				);
				btn.m_bgSprite.SetColor( new Rgba( 4, 107, 73, 200));
				// Decided ensures the sound and the coroutine start only once, however often the
				// event fires. The handler returns true from then on.
				btn.m_enterEventKey += (MenuButton _b) => {
					if(!Decided){
						GameFrameworkApp.Sound.PlaySE("enter");
						StartCoroutine(QuitCo());
						this.Decided = true;
					}
					return this.Decided;
				};
				m_buttons.Add(btn);
				id++;
			}

			this.setCursor(true);
		}

		public override void OnExit(GameStateType nextState)
		{
			m_dataTable.Clear();
			m_dataTable = null;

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

			// After a choice the buttons still animate, but input is ignored.
			if (Decided) return;
			var pad = InputManager.Instance.padData;
			// Both Enter and Back fire the selected button, so Back also leaves the screen.
			if (( pad.ButtonsDown & GamePadButtons.Enter) != 0 || (pad.ButtonsDown & GamePadButtons.Back) != 0)
			{
				m_buttons[m_cursor].CallEvent();
				return;
			}

			foreach( var btn in m_buttons){
				if( btn.CheckSingleTap()){
					// Button IDs equal list indices, so a tap moves the cursor directly to the
					// tapped button.
					m_cursor = btn.ID;
					setCursor();
					return;
				}
			}
		}

		public override void Update(float delta)
		{
			updateMain(delta);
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
			// Full-screen black sprite at alpha 144 of 255 that darkens the background.
			spr.SetColor(new Rgba(0, 0, 0, 144));
			spr.Size = Defs.SCREEN_SIZE;
			m_spriteBatch.DrawSprite(spr);


			foreach (var btn in m_buttons) {
				btn.Draw(null, m_spriteBatch);
			}

			{
				int i = 0;
				
				{
					int depth = 10;
					var white = Defs.COLOR_WHITE;
					{
						// The first entry is the heading and is drawn with the larger font. The
						// loop below starts after it.
						var data = m_dataTable.GetData(0);
						Framework.m_spriteFont.DrawText(Text.Align.CENTER, m_spriteBatch, data.Name, data.X, data.Y, depth, white);
						i++;
						
						{
							int size  = m_dataTable.Size;
							for (int j = i; j < size; j++) {
								var item = m_dataTable.GetData(j);

								int y = item.Y;
								// "NONE" marks an omitted field. If a role is present, the name is
								// pushed 40 px below it.
								if( item.Role != XmlTable< Credits>._EMPTY_STRING){
									Framework.m_spriteFontSmall.DrawText( Text.Align.CENTER, m_spriteBatch, item.Role,  item.X, item.Y, depth, white);
									y += 40;
								}
								if( item.Name != XmlTable< Credits>._EMPTY_STRING){
									Framework.m_spriteFontSmall.DrawText( Text.Align.CENTER, m_spriteBatch, item.Name,  item.X, y, depth, white);
								}
							}
							// Submits everything queued this frame. DrawPre cleared the batch
							// beforehand.
							m_spriteBatch.Draw();
						}
					}
				}
			}
		}

		private IEnumerator QuitCo()
		{
			// Waits one frame before switching to the main menu with a 0.6 transition argument.
			yield return null;

			Manager.ChangeState( GameStateType.MAIN_MENU, 0.6f);
		}

	}
}
