/*
 * Collects the frame's debug lines (WriteLine) and draws them at the top-left of the screen in
 * the "mplus-font" font once the boot has loaded it; until then Render draws nothing. The
 * framework calls Render and then Clear each frame.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Game.Framework;

namespace Prj.Utility
{
	public class DebugString : IDisposable
	{
		private List<string>	m_lines = new List<string>();
		private GraphicsContext	m_graphics;
		private SpriteFont		m_font;
		private SpriteBatch		m_batch;

		public DebugString(GraphicsContext graphics)
		{
			m_graphics = graphics;
		}

		public void Dispose()
		{
			if (m_batch != null) {
				m_batch.Dispose();
				m_batch = null;
			}
			m_font = null;
		}

		public void WriteLine(string text)
		{
			m_lines.Add(text);
		}

		public void Render()
		{
			if (m_lines.Count == 0) {
				return;
			}
			if (m_font == null) {
				BmFont.FontFile fontFile = FontManager.GetFontFile("mplus-font");
				Texture2D texture = TextureManager.GetTexture("mplus-font");
				if (fontFile == null || texture == null) {
					return;
				}
				m_font = new SpriteFont(fontFile, texture);
				m_batch = new SpriteBatch(m_graphics, 2048);
			}
			m_batch.ClearSprite();
			m_font.DrawText(SpriteFont.Align.LEFT, m_batch, string.Join("\n", m_lines), 8, 8, 0);
			m_batch.Draw();
		}

		public void Clear()
		{
			m_lines.Clear();
		}
	}
}
