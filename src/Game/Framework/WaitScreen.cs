/*
 * Renders a full-screen waiting animation by drawing the base frame buffer's sprite through the
 * WaitScreen shader, which is fed the running time.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework
{
	internal class WaitScreen : SimpleFrameBuffer
	{
		ShaderProgram	m_shader;
		float			m_timer = 0.0f;

		public WaitScreen(GraphicsContext gc, int width, int height) : base(gc, width, height, null)
		{
			var path = "/Application/shaders/WaitScreen.cgx";
			m_shader = new ShaderProgram(path);

			m_shader.SetUniformBinding(1, "Delta");

			m_Spr.shaderProgram = m_shader;
		}

		public void UpdateTexture(float delta)
		{
			// The shader receives the total elapsed time, not this frame's delta.
			m_timer += delta;
			m_shader.SetUniformValue(1, m_timer);
			RenderTexture();
		}
	}
}
