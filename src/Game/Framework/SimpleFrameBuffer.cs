/*
 * A renderable texture bound as the colour target of its own frame buffer, with a SimpleSprite
 * (m_Spr, the size of the texture) that RenderTexture draws into it. ClearTexture and
 * RenderTexture put the previous frame buffer and viewport back afterwards.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Game.Framework
{
	public class SimpleFrameBuffer : IDisposable
	{
		public FrameBuffer		FrameBuf;
		public Texture2D		Texture;
		public SimpleSprite		m_Spr;

		protected GraphicsContext	m_graphics;
		private FrameBuffer		m_prevFrameBuffer;
		private ImageRect		m_prevViewport;

		/// <summary>
		/// The sprite starts out showing the buffer's own texture; a null shader is the "Sprite" shader.
		/// </summary>
		public SimpleFrameBuffer(GraphicsContext graphics, int width, int height, ShaderProgram shader)
		{
			m_graphics = graphics;
			Texture = new Texture2D(width, height, false, PixelFormat.Rgba, PixelBufferOption.Renderable);
			FrameBuf = new FrameBuffer();
			FrameBuf.SetColorTarget(Texture, 0);
			m_Spr = new SimpleSprite(graphics, Texture, FrameBuf, shader);
		}

		public void Dispose()
		{
			if (m_Spr != null) {
				m_Spr.Dispose();
				m_Spr = null;
			}
			if (FrameBuf != null) {
				FrameBuf.Dispose();
				FrameBuf = null;
			}
			if (Texture != null) {
				Texture.Dispose();
				Texture = null;
			}
			m_graphics = null;
		}

		/// <summary>
		/// Clears the texture to transparent black.
		/// </summary>
		public void ClearTexture()
		{
			begin();
			m_graphics.SetClearColor(0.0f, 0.0f, 0.0f, 0.0f);
			m_graphics.Clear();
			end();
		}

		public void RenderTexture()
		{
			begin();
			m_Spr.Render();
			end();
		}

		private void begin()
		{
			m_prevFrameBuffer = m_graphics.GetFrameBuffer();
			m_prevViewport = m_graphics.GetViewport();
			m_graphics.SetFrameBuffer(FrameBuf);
			m_graphics.SetViewport(0, 0, FrameBuf.Width, FrameBuf.Height);
		}

		private void end()
		{
			m_graphics.SetFrameBuffer(m_prevFrameBuffer);
			m_graphics.SetViewport(m_prevViewport);
		}
	}
}
