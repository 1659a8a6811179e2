/*
 * One textured quad drawn on its own: Position is where the pivot (Center, a fraction of the
 * size) lands, and the size is Width x Height times Scale. The quad is rebuilt on every Render,
 * so changes show at once. The target frame buffer (null: the screen) only gives the pixel to
 * clip mapping; the caller binds the frame buffer.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework
{
	public class SimpleSprite : IDisposable
	{
		public Vector3			Position;
		public Vector2			Center;
		public Vector2			Scale = Vector2.One;
		public ShaderProgram	shaderProgram;

		private GraphicsContext	m_graphics;
		private Texture2D		m_texture;
		private float			m_width;
		private float			m_height;
		private bool			m_vflip;
		private Matrix4			m_screenMatrix;
		private SpriteVertex[]	m_vertexData = new SpriteVertex[4];
		private VertexBuffer	m_vertexBuffer;

		public float Width
		{
			get { return m_width; }
		}

		public float Height
		{
			get { return m_height; }
		}

		/// <summary>
		/// A null shader is the "Sprite" shader; uniform 0 of the shader is the world matrix.
		/// </summary>
		public SimpleSprite(GraphicsContext graphics, Texture2D texture, FrameBuffer target = null, ShaderProgram shader = null)
		{
			m_graphics = graphics;
			m_screenMatrix = SpriteVertex.ScreenMatrix(target ?? graphics.Screen);
			shaderProgram = shader ?? ShaderManager.GetShader("Sprite");
			shaderProgram.SetUniformBinding(0, "u_WorldMatrix");
			m_vertexBuffer = new VertexBuffer(4, SpriteVertex.Formats);
			ChangeTexture(texture, texture.Width, texture.Height);
		}

		public void Dispose()
		{
			if (m_vertexBuffer != null) {
				m_vertexBuffer.Dispose();
				m_vertexBuffer = null;
			}
			m_texture = null;
		}

		public void ChangeTexture(Texture2D texture, float width, float height)
		{
			m_texture = texture;
			m_width = width;
			m_height = height;
		}

		/// <summary>
		/// Samples the texture upside down, for render targets.
		/// </summary>
		public void SetTextureVFlip()
		{
			m_vflip = true;
		}

		public void Render()
		{
			Render(Matrix4.Identity);
		}

		public void Render(Matrix4 view_matrix)
		{
			float w = m_width * Scale.X;
			float h = m_height * Scale.Y;
			float x0 = Position.X - w * Center.X;
			float y0 = Position.Y - h * Center.Y;
			float v0 = m_vflip ? 1.0f : 0.0f;
			float v1 = 1.0f - v0;
			Rgba white = new Rgba(255, 255, 255, 255);
			// strip order: top-left, bottom-left, top-right, bottom-right
			m_vertexData[0] = new SpriteVertex(x0, y0, Position.Z, 0.0f, v0, white);
			m_vertexData[1] = new SpriteVertex(x0, y0 + h, Position.Z, 0.0f, v1, white);
			m_vertexData[2] = new SpriteVertex(x0 + w, y0, Position.Z, 1.0f, v0, white);
			m_vertexData[3] = new SpriteVertex(x0 + w, y0 + h, Position.Z, 1.0f, v1, white);
			m_vertexBuffer.SetVertices(m_vertexData, 0, 0, 4);

			Matrix4 mat = m_screenMatrix * view_matrix;
			shaderProgram.SetUniformValue(0, ref mat);
			m_graphics.SetShaderProgram(shaderProgram);
			m_graphics.SetVertexBuffer(0, m_vertexBuffer);
			m_graphics.SetTexture(0, m_texture);
			m_graphics.DrawArrays(DrawMode.TriangleStrip, 0, 4);
		}
	}
}
