/*
 * Draws text from a BMFont file and its texture: each character the font has becomes one Sprite
 * in the batch, placed by the glyph's offsets and advanced by its XAdvance; '\n' starts a new
 * line LineHeight lower. y is the top of the first line; x is the line's left end, middle or right
 * end as Align says. Characters the font lacks are skipped.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework
{
	public class SpriteFont
	{
		public enum Align
		{
			LEFT,
			CENTER,
			RIGHT,
		}

		private SpriteMaterial m_material;
		private int m_lineHeight;
		private Dictionary<int, BmFont.FontChar> m_chars = new Dictionary<int, BmFont.FontChar>();
		private Dictionary<int, UnifiedTextureInfo> m_glyphs = new Dictionary<int, UnifiedTextureInfo>();

		public SpriteFont(BmFont.FontFile fontFile, Texture2D texture)
		{
			m_material = new SpriteMaterial(texture);
			m_lineHeight = fontFile.Common.LineHeight;
			float tw = texture.Width;
			float th = texture.Height;
			foreach (BmFont.FontChar c in fontFile.Chars) {
				m_chars[c.ID] = c;
				m_glyphs[c.ID] = new UnifiedTextureInfo(c.X / tw, c.Y / th, (c.X + c.Width) / tw, (c.Y + c.Height) / th,
					c.Width, c.Height, c.Width / tw, c.Height / th);
			}
		}

		public void DrawText(Align align, SpriteBatch batch, string text, int x, int y, int zIndex)
		{
			DrawText(align, batch, text, x, y, zIndex, new Rgba(255, 255, 255, 255));
		}

		public void DrawText(Align align, SpriteBatch batch, string text, int x, int y, int zIndex, Rgba color)
		{
			BmFont.FontChar c;
			float penY = y;
			foreach (string line in text.Split('\n')) {
				float penX = x;
				if (align != Align.LEFT) {
					float width = 0.0f;
					foreach (char ch in line) {
						if (m_chars.TryGetValue(ch, out c)) {
							width += c.XAdvance;
						}
					}
					penX -= (align == Align.CENTER) ? width * 0.5f : width;
				}
				foreach (char ch in line) {
					if (!m_chars.TryGetValue(ch, out c)) {
						continue;
					}
					// blanks (space) take room but no sprite
					if (c.Width > 0 && c.Height > 0) {
						Sprite spr = new Sprite(m_glyphs[ch], m_material, zIndex);
						spr.Position = new Vector2(penX + c.XOffset, penY + c.YOffset);
						spr.Color = color;
						batch.DrawSprite(spr);
					}
					penX += c.XAdvance;
				}
				penY += m_lineHeight;
			}
		}
	}
}
