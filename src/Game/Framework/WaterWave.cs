/*
 * Renders a water ripple by drawing the base frame buffer's sprite through the WaterWave shader,
 * driven by accumulated time.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework
{
	internal class WaterWave : SimpleFrameBuffer
	{
		ShaderProgram	m_shader;
		float			m_timer = 0.0f;

		public WaterWave(GraphicsContext gc, int width, int height) : base(gc, width, height, null)
		{
			var path = "/Application/shaders/WaterWave.cgx";
			m_shader = new ShaderProgram(path);

			m_shader.SetUniformBinding(1, "Delta");

			m_Spr.shaderProgram = m_shader;
		}

		/// <summary>
		/// Time advances separately from rendering, so the ripple time keeps counting in frames
		/// that skip UpdateTexture.
		/// </summary>
		public void UpdateTimer(float delta)
		{
			m_timer += delta;
		}

		public void UpdateTexture()
		{
			m_shader.SetUniformValue(1, m_timer);
			RenderTexture();
		}
	}
}
