/*
 * Turns screen rectangles into tappable menu entries. Each constructor sets Bounds from the
 * position and a sprite or a given size, and sets Center to its midpoint; drawing and tap tests
 * read both later. The caller polls CheckSingleTap, which reads the single-tap gesture from
 * TouchFactory and fires the subscribed handlers when the tap lies inside Bounds, while CallEvent
 * fires only the key handler. Select and UnSelect change which look is drawn. Draw sends SpriteB
 * images to a SpriteBuffer, and text and Sprite images to a SpriteBatch.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Game.Framework;
using Prj;

namespace life_born
{
	public class MenuButton: GameObject
	{
		/// <summary>
		/// Image added to the SpriteBuffer, pointing at the normal or selecting sprite; the
		/// Sprite-based and text-only constructors leave it null, so Draw skips the buffer for
		/// them.
		/// </summary>
		private SpriteB			m_sprite;
		protected SpriteB		m_normalSprite;
		protected SpriteB		m_selectingSprite;
		public Sprite			m_fspr;
		protected SpriteFont	m_sprFont;
		public Sprite			m_bgSprite;
		protected Rgba			m_textColor;
		public String			m_text;
		protected int			m_id;
		/// <summary>
		/// Tap area in screen pixels, with its top-left corner at the constructor position; Center
		/// is its midpoint and anchors text and the centred Sprite image.
		/// </summary>
		public Rectangle		Bounds;
		public Vector2			Center;
		/// <summary>
		/// Private delegates behind the two events, so DeleteEvent can clear every subscriber at
		/// once and the tap methods can invoke them directly.
		/// </summary>
		private EventMenuTouchInput	m_singleTapHandler=null;
		private EventMenuKeyInput	m_enterKeyHandler=null;
		public event EventMenuTouchInput m_inputEventSingleTap
		{
		    add
		    {
		        m_singleTapHandler += value;
		    }
		    remove
		    {
		        m_singleTapHandler -= value;
		    }
		}
		public event EventMenuKeyInput m_enterEventKey
		{
		    add
		    {
		        m_enterKeyHandler += value;
		    }
		    remove
		    {
		        m_enterKeyHandler -= value;
		    }
		}

		public int ID { get { return m_id; } }

		/// <summary>
		/// Bounds takes the sprite's pixel size, e.g. a 200x60 sprite at (100, 50) gives Center
		/// (200, 80).
		/// </summary>
		public MenuButton(SpriteB in_spr, int id, Vector3 pos):base(pos)
		{
			m_sprite = in_spr;
			m_normalSprite = in_spr;
			m_selectingSprite = in_spr;
			m_fspr = null;
			m_sprFont = null;
			m_bgSprite = null;
			m_id = id;
			m_textColor = Defs.COLOR_WHITE;
			Bounds = new Rectangle((int)pos.X, (int)pos.Y, in_spr.Width, in_spr.Height);
			Center.X = (Bounds.X + (Bounds.Width*0.5f));
			Center.Y = (Bounds.Y + (Bounds.Height*0.5f));
            m_singleTapHandler = null;
		}
		public MenuButton(SpriteB in_normalSpr, SpriteB in_selectingSpr, int id, Vector3 pos, bool isSetTouchAdjustmentOfOrigin = false):base(pos)
		{
			m_sprite = in_normalSpr;
			m_normalSprite = in_normalSpr;
			m_selectingSprite = in_selectingSpr;
			m_textColor = Defs.COLOR_WHITE;
			m_fspr = null;
			m_sprFont = null;
			m_bgSprite = null;
			m_id = id;
			Bounds = new Rectangle((int)pos.X, (int)pos.Y, in_normalSpr.Width, in_normalSpr.Height);
			Center.X = (Bounds.X + (Bounds.Width*0.5f));
			Center.Y = (Bounds.Y + (Bounds.Height*0.5f));

			// When set, only the drawing Position moves, by the sprite size times its pivot
			// fraction, e.g. pivot (0.5, 0.5) on a 200x60 sprite adds (100, 30); Bounds stays at
			// pos.
			if(isSetTouchAdjustmentOfOrigin)
			{
				Position.X	+= (in_normalSpr.Width * in_normalSpr.Center.X);
				Position.Y	+= (in_normalSpr.Height * in_normalSpr.Center.Y);
			}
            m_singleTapHandler = null;
		}

		public MenuButton(SpriteB in_normalSpr, SpriteB in_selectingSpr, int id, Vector3 pos, SpriteFont font, String text) :
			this(in_normalSpr, in_selectingSpr, id, pos, false)
		{
			m_sprFont = font;
			m_text = text;
		}

		/// <summary>
		/// Text-only button over a rectangle of the given size, made from a null material and
		/// tinted black with alpha 200 of 255.
		/// </summary>
		public MenuButton(SpriteFont font, String text, int id, Vector3 pos, Vector2 size):base(pos)
		{
			m_sprite = null;
			m_fspr = null;
			m_sprFont = font;
                m_bgSprite = new Sprite((SpriteMaterial)null, (int) pos.Z);
			m_bgSprite.Position = pos.Xy;			
			m_bgSprite.SetColor(new Rgba(0, 0, 0, 200));
			m_bgSprite.Size = size;
			m_text = text;
			m_id = id;
			m_textColor = Defs.COLOR_WHITE;
			Bounds = new Rectangle((int)pos.X, (int)pos.Y, size.X, size.Y);
			Center.X = (Bounds.X + (Bounds.Width*0.5f));
			Center.Y = (Bounds.Y + (Bounds.Height*0.5f));
            m_singleTapHandler = null;
		}
		/// <summary>
		/// The image is pivoted at its middle, set one depth above the background and moved to
		/// Center, so it sits in the middle of the size box.
		/// </summary>
		public MenuButton(Sprite in_spr, int id, Vector3 pos, Vector2 size):base(pos)
		{
			m_sprite = null;
			m_fspr = in_spr;
			m_fspr.Center = new Vector2(0.5f, 0.5f);
			m_fspr.ZIndex = (int) pos.Z + 1;
			m_sprFont = null;
            m_bgSprite = new Sprite((SpriteMaterial)null, (int)pos.Z);
			m_bgSprite.Position = pos.Xy;			
			m_bgSprite.SetColor(new Rgba(0, 0, 0, 200));
			m_bgSprite.Size = size;
			m_id = id;
			m_textColor = Defs.COLOR_WHITE;
			Bounds = new Rectangle((int)pos.X, (int)pos.Y, size.X, size.Y);
			Center.X = (Bounds.X + (Bounds.Width*0.5f));
			Center.Y = (Bounds.Y + (Bounds.Height*0.5f));
            m_singleTapHandler = null;

			m_fspr.Position = Center;
		}

		public MenuButton(Sprite in_spr, int id, Vector3 pos): base(pos)
		{
			m_sprite = null;
			m_fspr = in_spr;
			m_fspr.Center = new Vector2(0.5f, 0.5f);
			m_fspr.ZIndex = (int) pos.Z + 1;
			m_sprFont = null;
            m_bgSprite = null;
			m_id = id;
			m_textColor = Defs.COLOR_WHITE;
			// Here the tap area is the image's own Size, with the image centred inside it.
			Bounds = new Rectangle((int)pos.X, (int)pos.Y, in_spr.Size.X, in_spr.Size.Y);
			Center.X = (Bounds.X + (Bounds.Width*0.5f));
			Center.Y = (Bounds.Y + (Bounds.Height*0.5f));
            m_singleTapHandler = null;

			m_fspr.Position = Center;
		}

		/// <summary>
		/// Afterwards a tap inside Bounds still makes CheckSingleTap return true, but nothing is
		/// called.
		/// </summary>
		public void DeleteEvent()
		{
			m_singleTapHandler = null;
			m_enterKeyHandler = null;
		}

		/// <summary>
		/// Fires only the key handler, and returns false when none is subscribed; with several
		/// subscribers, the result comes from the last one.
		/// </summary>
		public bool CallEvent()
		{
			bool result = false;

			if (m_enterKeyHandler != null){
				result = m_enterKeyHandler(this);
			}

			return result;
		}

		/// <summary>
		/// Meant to be polled each frame. On a hit it runs the tap handler first and then the key
		/// handler. It ignores the key handler's result and returns true even when no handler is
		/// subscribed.
		/// </summary>
		public virtual bool CheckSingleTap()
		{
			bool bRet = false;

			ITouch touch = TouchFactory.get_touch();
			if (touch.getTouchGesture().getSingleTap() > 0)
			{
				Vector2 touch_pos = touch.getTouchGesture().getSingleTapPosition();
				if (Collision.TestContains(this.Bounds, touch_pos))
				{
					if (m_singleTapHandler	!= null)
					{
						// The flag is true when the tap lies right of the middle, e.g. Center.X
						// 200 and a tap at 250 gives true; a tap exactly at 200 gives false.
						m_singleTapHandler(this, (Center.X < touch_pos.X));
					}

					if (m_enterKeyHandler	!= null)
					{
						m_enterKeyHandler(this);
					}
					bRet = true;
				}
			}
			
			return bRet;
		}
		/// <summary>
		/// Only changes which SpriteB the buffer pass adds; text and Sprite images stay the same.
		/// </summary>
		public virtual void Select()
		{
			m_sprite = m_selectingSprite;
		}
		public virtual void UnSelect()
		{
			m_sprite = m_normalSprite;
		}

		/// <summary>
		/// Either target may be null, so one call can serve a buffer pass or a batch pass; each
		/// part is drawn only when both its target and its data exist.
		/// </summary>
		public virtual void Draw(SpriteBuffer buf, SpriteBatch batch = null)
		{
			if (buf	!= null && m_sprite	!= null)
			{
				// The image follows the object's Position every frame.
				m_sprite.Position = this.Position;
				buf.Add(m_sprite);
			}

			if(batch != null)
			{
				if (m_sprFont != null && m_text != "")
				{
					m_sprFont.DrawText(SpriteFont.Align.CENTER, batch, m_text,(int)Center.X, (int)Center.Y , (int)Position.Z+1,m_textColor );
				}
				if (m_fspr != null)
				{
					batch.DrawSprite(m_fspr);
				}
				if (m_bgSprite != null)
				{
					batch.DrawSprite(m_bgSprite);
				}
			}
		}


	}
    
    /// <summary>
    /// Draws everything through the SpriteBatch. Its two Sprites stand in for the look, and
    /// selection is a flag rather than a sprite swap.
    /// </summary>
    public class MenuButtonUI : MenuButton
    {
		protected Sprite		m_normalSpr;
		protected Sprite		m_selectingSpr;
		
		private bool			m_selecting;
		public bool             m_startEnter;


        /// <summary>
        /// The normal Sprite's size becomes the tap area, and both Sprites are placed at the same
        /// top-left point.
        /// </summary>
        public MenuButtonUI(Sprite normal_spr, Sprite selecting_spr, SpriteFont font, String text, int id, Vector3 pos)
            : base(font, text, id, pos, normal_spr.Size)
		{
			m_normalSpr		= normal_spr;
			m_normalSpr.Position = pos.Xy;
			m_selectingSpr	= selecting_spr;
			m_selectingSpr.Position = pos.Xy;
		}

		/// <summary>
		/// A hit fires only the key handler, through CallEvent, and returns that handler's result,
		/// so a hit with no handler returns false and the tap event is never raised.
		/// </summary>
		public override bool CheckSingleTap()
		{
			bool bRet = false;

			ITouch touch = TouchFactory.get_touch();
			if (touch.getTouchGesture().getSingleTap() > 0)
			{
				Vector2 touch_pos = touch.getTouchGesture().getSingleTapPosition();
				if (Collision.TestContains(this.Bounds, touch_pos))
				{
					bRet = CallEvent();
				}
			}
			
			return bRet;
		}
		public override void Select()
		{
			m_selecting = true;
		}
		public override void UnSelect()
		{
			m_selecting = false;
		}

		public override void Draw(SpriteBuffer buf, SpriteBatch batch = null)
		{
			if (batch	!= null)
			{
				if (m_sprFont != null && m_text != "")
				{
					// Called without m_textColor, one pixel above Center.
					m_sprFont.DrawText(SpriteFont.Align.CENTER, batch, m_text,(int)Center.X, (int)Center.Y -1 , (int)Position.Z+1  );
				}

				// Exactly one of the two Sprites is drawn each frame, chosen by the flag.
				if(m_selecting)
				{
					if (m_selectingSpr	!= null)
					{
						batch.DrawSprite(m_selectingSpr);
					}
				}
				else
				{
					if (m_normalSpr	!= null)
					{
						batch.DrawSprite(m_normalSpr);
					}
				}

			}
		}
    }

    /// <summary>
    /// Nothing in this class changes SelFlag after construction; Draw only reads it to pick the
    /// label.
    /// </summary>
    public class MenuButtonOnOff : MenuButtonUI
    {
        public bool SelFlag
        {
            get;
            set;
        }

        /// <summary>
        /// Offset of the ON/OFF label from Center, e.g. (120, 0) puts it 120 pixels right of the
        /// middle.
        /// </summary>
        private Vector2 itemOffset;

        public MenuButtonOnOff(Sprite normal_spr, Sprite selecting_spr, SpriteFont font, String text, int id, Vector3 pos,
                                    bool in_flag, Vector2 in_ofs)
            : base(normal_spr, selecting_spr, font, text, id, pos)
		{
            SelFlag = in_flag;
            itemOffset = in_ofs;
		}

		public override void Draw(SpriteBuffer buf, SpriteBatch batch = null)
		{
            base.Draw(buf, batch);

            if (batch != null)
            {
                float itemX = Center.X + itemOffset.X;
                float itemY = Center.Y + itemOffset.Y;
                
                String str = (SelFlag) ? "ON" : "OFF";

                m_sprFont.DrawText(SpriteFont.Align.CENTER, batch, str, (int)itemX, (int)itemY, (int)Position.Z + 1);
            }
		}

    }

	/// <summary>
	/// Reads the saved record for the stage whose index is the button id. Only once that record
	/// exists does it add a character image, one pearl per saved pearl, and the score.
	/// </summary>
	public class MenuButtonStageSel: MenuButton
    {
		public static Rgba _LOCKED_TEXT_COLOUR = new Rgba(new Vector4(0.25f, 0.25f, 0.25f, 1));
		
		private int stage_id;
		private bool clear_flag;
		private int score;
		private int pearl;
		public bool IsLocked { get; private set; }
		protected SpriteFont	m_sprFont_s;
		private SpriteB m_chrSpr;
		private List<SpriteB> m_perlSpr;

        public MenuButtonStageSel(SpriteB in_normalSpr,
			SpriteB in_selectingSpr,
			SpriteB in_chrSpr,
			UnifiedTextureInfo in_perlTexture,
			int id, bool isLocked,
			Vector3 pos,
			SpriteFont font,
			SpriteFont font_s,
			String text) : base(in_normalSpr, in_selectingSpr, id, pos, font, text)
		{
			stage_id = id;

            // Record, score and pearl count are read once here, so the card keeps showing the
            // values saved at construction.
            clear_flag = GameDataFile.Data.StageScores[stage_id].isExistRecord();
			score = (int)GameDataFile.Data.StageScores[stage_id].score;
			pearl = (int)GameDataFile.Data.StageScores[stage_id].pearl;

			m_sprFont_s = font_s;
			IsLocked = isLocked;

			//ステージのキャラ画像
			m_chrSpr = in_chrSpr;
			// This position is set once; Draw never moves it, unlike the main sprite, which
			// follows Position.
			m_chrSpr.Scale = Vector2.One * 1.5f;
			m_chrSpr.Position.X = Center.X;
			m_chrSpr.Position.Y = (Center.Y + 46);

			m_textColor = Defs.COLOR_WHITE;

			//真珠用
			m_perlSpr = new List<SpriteB>();
			for(int n=0; n<pearl; ++n)
			{
				var spr = new SpriteB(in_perlTexture);
				spr.Center = new Vector2(0.5f, 0.5f);
				// Pearls sit 20 pixels apart, starting 20 left of Center, e.g. three pearls with
				// Center.X 200 land at 180, 200 and 220; with zero pearls the list stays empty.
				spr.Position.X = Center.X + (20 * (n - 1));
				spr.Position.Y = (Center.Y + 72);
				m_perlSpr.Add(spr);
			}

			// Locking dims only the normal sprite, the character and the text. The selecting
			// sprite keeps its colour, and taps are still handled.
			if (IsLocked == true)
			{
				float gray = 0.25f;
				Rgba lockedColor = new Rgba(new Vector4(gray, gray, gray, 0.65f));
				m_normalSprite.Color = lockedColor;
				m_chrSpr.Color = lockedColor;
				m_textColor = lockedColor;
			}
		}

        public override void Draw(SpriteBuffer buf, SpriteBatch batch = null)
		{
			base.Draw(buf, batch);
			
			// A stage without a record shows only the base button and its text.
			if (clear_flag == true)
			{
				if (buf != null)
				{
					buf.Add(m_chrSpr);
					foreach(var s in m_perlSpr)
					{
						buf.Add(s);
					}
				}
				
				if (batch != null)
				{
					// The score is right-aligned in the small font, at a point 40 pixels right of
					// and below Center.
					float itemX = Center.X + 40;
					float itemY = Center.Y + 40;

					String str = score.ToString();

					m_sprFont_s.DrawText(SpriteFont.Align.RIGHT, batch, str, (int)itemX, (int)itemY, (int)Position.Z + 1);
				}
			}
		}
	}

	/// <summary>
	/// The extra image is centred on the top-left corner of the box rather than on Center, one
	/// depth above the background.
	/// </summary>
	public class MenuButtonKeyInfo : MenuButton
	{
		public MenuButtonKeyInfo(Sprite in_spr, SpriteFont font, String text, int id, Vector3 pos, Vector2 size) : base(font, text, id, pos, size)
		{
			m_fspr = in_spr;
			m_fspr.Center = new Vector2(0.5f, 0.5f);
			m_fspr.ZIndex = (int) pos.Z + 1;
			m_fspr.Position = pos.Xy;
		}
	}
}
