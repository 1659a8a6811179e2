/*
 * Coloured lines for trails and debug drawing, kept as vertices plus a line list of index pairs.
 * Add puts a whole line; AddStrip goes on from the last vertex to a new point. The Direct forms
 * write given vertex and line slots, so worker threads can fill separate parts of one buffer;
 * SetDirectRender then says how many of each to draw. Lines are drawn with the "Sprite" shader on
 * the "pixel" texture, LineWidth pixels wide.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework
{
	/// <summary>
	/// A line from P0 to P1, its colour running from C0 to C1 (white if not given).
	/// </summary>
	public struct LineB
	{
		public Vector2	P0;
		public Vector2	P1;
		public Rgba		C0;
		public Rgba		C1;

		public LineB(Vector2 p0, Vector2 p1) : this(p0, p1, new Rgba(255, 255, 255, 255))
		{
		}

		public LineB(Vector2 p0, Vector2 p1, Rgba color) : this(p0, p1, color, color)
		{
		}

		public LineB(Vector2 p0, Vector2 p1, Rgba color0, Rgba color1)
		{
			P0 = p0;
			P1 = p1;
			C0 = color0;
			C1 = color1;
		}

		public void SetColor(Rgba color)
		{
			C0 = color;
			C1 = color;
		}
	}

	public class LineBuffer : IDisposable
	{
		public float LineWidth = 1.0f;

		private GraphicsContext		m_graphics;
		private ShaderProgram		m_shader;
		private Matrix4				m_screenMatrix;
		private int					m_maxNumOfVertex;
		private SpriteVertex[]		m_vertexData;
		private ushort[]			m_indices;
		private VertexBuffer		m_vertexBuffer;
		private int					m_vertexCount;
		private int					m_lineCount;

		/// <summary>
		/// Holds maxNumOfVertex vertices and as many lines.
		/// </summary>
		public LineBuffer(GraphicsContext graphics, FrameBuffer frameBuffer, int maxNumOfVertex)
		{
			m_graphics = graphics;
			m_shader = SpriteVertex.Shader();
			m_screenMatrix = SpriteVertex.ScreenMatrix(frameBuffer);
			m_maxNumOfVertex = maxNumOfVertex;
			m_vertexData = new SpriteVertex[maxNumOfVertex];
			m_indices = new ushort[maxNumOfVertex * 2];
			m_vertexBuffer = new VertexBuffer(maxNumOfVertex, maxNumOfVertex * 2, SpriteVertex.Formats);
			Clear();
		}

		public void Dispose()
		{
			if (m_vertexBuffer != null) {
				m_vertexBuffer.Dispose();
				m_vertexBuffer = null;
			}
			m_graphics = null;
		}

		public void Clear()
		{
			m_vertexCount = 0;
			m_lineCount = 0;
		}

		/// <summary>
		/// Past the capacity the line is dropped.
		/// </summary>
		public void Add(LineB line)
		{
			if (m_vertexCount + 2 > m_maxNumOfVertex) {
				return;
			}
			AddDirect(line, m_vertexCount, m_lineCount);
			m_vertexCount += 2;
			m_lineCount++;
		}

		/// <summary>
		/// A line from the last vertex added to pos; nothing without a vertex before it.
		/// </summary>
		public void AddStrip(Vector2 pos, Rgba color)
		{
			if (m_vertexCount == 0 || m_vertexCount >= m_maxNumOfVertex) {
				return;
			}
			AddStripDirect(pos, color, m_vertexCount, m_lineCount);
			m_vertexCount++;
			m_lineCount++;
		}

		/// <summary>
		/// Writes the line's two vertices at vertexIndex and vertexIndex + 1, as line lineIndex.
		/// </summary>
		public void AddDirect(LineB line, int vertexIndex, int lineIndex)
		{
			m_vertexData[vertexIndex] = new SpriteVertex(line.P0.X, line.P0.Y, 0.0f, 0.0f, 0.0f, line.C0);
			m_vertexData[vertexIndex + 1] = new SpriteVertex(line.P1.X, line.P1.Y, 0.0f, 0.0f, 0.0f, line.C1);
			m_indices[lineIndex * 2] = (ushort)vertexIndex;
			m_indices[lineIndex * 2 + 1] = (ushort)(vertexIndex + 1);
		}

		/// <summary>
		/// Writes a vertex at vertexIndex and, as line lineIndex, the line to it from the vertex before.
		/// </summary>
		public void AddStripDirect(Vector2 pos, Rgba color, int vertexIndex, int lineIndex)
		{
			m_vertexData[vertexIndex] = new SpriteVertex(pos.X, pos.Y, 0.0f, 0.0f, 0.0f, color);
			m_indices[lineIndex * 2] = (ushort)(vertexIndex - 1);
			m_indices[lineIndex * 2 + 1] = (ushort)vertexIndex;
		}

		/// <summary>
		/// After the Direct calls: the number of vertices and lines written.
		/// </summary>
		public void SetDirectRender(int vertexCount, int lineCount)
		{
			m_vertexCount = vertexCount;
			m_lineCount = lineCount;
		}

		public void RenderFirst()
		{
			m_vertexBuffer.SetVertices(m_vertexData, 0, 0, m_vertexCount);
			m_vertexBuffer.SetIndices(m_indices);
		}

		public void RenderDraw(Matrix4 view_matrix)
		{
			if (m_lineCount == 0) {
				return;
			}
			m_graphics.SetShaderProgram(m_shader);
			m_graphics.SetVertexBuffer(0, m_vertexBuffer);
			m_graphics.SetTexture(0, TextureManager.GetTexture("pixel"));
			var mat = m_screenMatrix * view_matrix;
			m_shader.SetUniformValue(0, ref mat);
			m_graphics.SetLineWidth(LineWidth);
			m_graphics.DrawArrays(DrawMode.Lines, 0, m_lineCount * 2);
		}

		public void Render(Matrix4 view_matrix)
		{
			RenderFirst();
			RenderDraw(view_matrix);
		}
	}
}
