/*
 * Draws the play field's water: the rippling surface over the height map, and the caustics
 * drawn over the scene later in the frame. Each can be switched off from the debug values.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Prj;

namespace life_born
{
	class Background
	{
		private GraphicsContext m_graphics;
		public Water2D m_water2d = null;

		public Background(GraphicsContext graphics)
		{
			m_graphics = graphics;
		}

		/// <summary>
		/// The ripple buffers are a third of the screen size; Water2D scales them back up.
		/// </summary>
		public void Init()
		{
			m_water2d = new Water2D(m_graphics, Defs.SCREEN_WIDTH / 3, Defs.SCREEN_HEIGHT / 3);
		}

		public void Update(float delta, Camera2D camera)
		{
			m_water2d.Update(camera, delta);
		}

		public void DrawBG(Matrix4 view_matrix, Vector2 pos)
		{
			if (!DebugInfo.DebBgDisable) {
				m_water2d.RenderMapWater(view_matrix, pos);
			}
		}

		public void DrawCaustics(Matrix4 view_matrix, Vector2 pos)
		{
			if (!DebugInfo.DebCausticDisable) {
				m_water2d.RenderCaustics(view_matrix, pos);
			}
		}

		public void Dispose()
		{
			if (m_water2d != null) {
				m_water2d.Dispose();
				m_water2d = null;
			}
		}
	}
}
