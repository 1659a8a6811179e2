/*
 * Collects Sprites for one frame and draws them in ZIndex order (higher on top, equal ones in the
 * order they came). Each sprite is a quad of two triangles in one vertex buffer; a run of sprites
 * on the same texture is one draw call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework
{
	public class SpriteBatch : IDisposable
	{
		private GraphicsContext		m_graphics;
		private ShaderProgram		m_shader;
		private Matrix4				m_screenMatrix;
		private int					m_capacity;
		private List<Sprite>		m_sprites;
		private SpriteVertex[]		m_vertexData;
		private VertexBuffer		m_vertexBuffer;

		public SpriteBatch(GraphicsContext graphics, int capacity)
		{
			m_graphics = graphics;
			m_shader = SpriteVertex.Shader();
			m_screenMatrix = SpriteVertex.ScreenMatrix(graphics.Screen);
			m_capacity = capacity;
			m_sprites = new List<Sprite>(capacity);
			m_vertexData = new SpriteVertex[capacity * 4];

			// 0-1-2 and 2-1-3: top-left, bottom-left, top-right, bottom-right
			ushort[] indices = new ushort[capacity * 6];
			for (int i = 0; i < capacity; i++) {
				int v = i * 4;
				indices[i * 6 + 0] = (ushort)v;
				indices[i * 6 + 1] = (ushort)(v + 1);
				indices[i * 6 + 2] = (ushort)(v + 2);
				indices[i * 6 + 3] = (ushort)(v + 2);
				indices[i * 6 + 4] = (ushort)(v + 1);
				indices[i * 6 + 5] = (ushort)(v + 3);
			}
			m_vertexBuffer = new VertexBuffer(capacity * 4, capacity * 6, SpriteVertex.Formats);
			m_vertexBuffer.SetIndices(indices);
		}

		public void Dispose()
		{
			if (m_vertexBuffer != null) {
				m_vertexBuffer.Dispose();
				m_vertexBuffer = null;
			}
		}

		public void ClearSprite()
		{
			m_sprites.Clear();
		}

		/// <summary>
		/// Past the capacity the sprite is dropped.
		/// </summary>
		public void DrawSprite(Sprite sprite)
		{
			if (m_sprites.Count >= m_capacity) {
				return;
			}
			m_sprites.Add(sprite);
		}

		public void Draw()
		{
			int count = m_sprites.Count;
			if (count == 0) {
				return;
			}
			// OrderBy is stable
			Sprite[] sorted = m_sprites.OrderBy(s => s.ZIndex).ToArray();
			Texture2D pixel = TextureManager.GetTexture("pixel");
			Texture2D[] textures = new Texture2D[count];
			for (int i = 0; i < count; i++) {
				Sprite s = sorted[i];
				textures[i] = (s.Material != null && s.Material.Texture != null) ? s.Material.Texture : pixel;
				Vector2 p0 = s.Position - s.Size * s.Center;
				Vector2 p1 = p0 + s.Size;
				Vector2 t0 = s.UVOffset;
				Vector2 t1 = s.UVOffset + s.UVSize;
				int v = i * 4;
				m_vertexData[v + 0] = new SpriteVertex(p0.X, p0.Y, 0.0f, t0.X, t0.Y, s.Color);
				m_vertexData[v + 1] = new SpriteVertex(p0.X, p1.Y, 0.0f, t0.X, t1.Y, s.Color);
				m_vertexData[v + 2] = new SpriteVertex(p1.X, p0.Y, 0.0f, t1.X, t0.Y, s.Color);
				m_vertexData[v + 3] = new SpriteVertex(p1.X, p1.Y, 0.0f, t1.X, t1.Y, s.Color);
			}
			m_vertexBuffer.SetVertices(m_vertexData, 0, 0, count * 4);

			m_graphics.SetShaderProgram(m_shader);
			m_graphics.SetVertexBuffer(0, m_vertexBuffer);
			m_shader.SetUniformValue(0, ref m_screenMatrix);

			// one draw per run of the same texture
			int first = 0;
			for (int i = 1; i <= count; i++) {
				if (i == count || textures[i] != textures[first]) {
					m_graphics.SetTexture(0, textures[first]);
					m_graphics.DrawArrays(DrawMode.Triangles, first * 6, (i - first) * 6);
					first = i;
				}
			}
		}
	}
}
