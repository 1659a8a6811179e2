// Stand-in for the device runtime's graphics API (Sce.PlayStation.Core.Graphics): VertexBuffer.
// Keeps its vertex count and the arrays last given to it.
using System;
using System.Collections.Generic;

namespace Sce.PlayStation.Core.Graphics
{
	public class VertexBuffer : IDisposable
	{
		Dictionary<int, Array> vertices = new Dictionary<int, Array>();
		ushort[] indices;

		public int VertexCount { get; private set; }

		public VertexBuffer(int vertexCount, params VertexFormat[] formats) : this(vertexCount, 0, 0, formats)
		{
		}

		public VertexBuffer(int vertexCount, int indexCount, params VertexFormat[] formats) : this(vertexCount, indexCount, 0, formats)
		{
		}

		public VertexBuffer(int vertexCount, int indexCount, int instDivisor, params VertexFormat[] formats)
		{
			VertexCount = vertexCount;
		}

		/// <summary>All streams at once (interleaved), kept under stream -1.</summary>
		public void SetVertices(Array vertices, int to = 0, int from = 0, int count = -1)
		{
			SetVertices(-1, vertices, to, from, count);
		}

		public void SetVertices(int stream, Array vertices, int to = 0, int from = 0, int count = -1)
		{
			this.vertices[stream] = vertices;
		}

		public void SetIndices(ushort[] indices)
		{
			this.indices = indices;
		}

		public void Dispose()
		{
		}
	}
}
