// Stand-in for the device runtime's graphics API (Sce.PlayStation.Core.Graphics): textures.
// Nothing is drawn; a texture keeps its size (from the PNG header when loaded from a file).
using System;
using System.Buffers.Binary;
using System.IO;

namespace Sce.PlayStation.Core.Graphics
{
	public abstract class Texture : IDisposable
	{
		public int Width { get; protected set; }
		public int Height { get; protected set; }

		public void SetWrap(TextureWrapMode s, TextureWrapMode t)
		{
		}

		public void Dispose()
		{
		}
	}

	public class Texture2D : Texture
	{
		/// <summary>Reads the PNG file (missing: FileNotFoundException); the size comes from its IHDR.</summary>
		public Texture2D(string fileName, bool mipmap)
		{
			byte[] data = File.ReadAllBytes(fileName);
			Width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16, 4));
			Height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20, 4));
		}

		public Texture2D(int width, int height, bool mipmap, PixelFormat format, PixelBufferOption option = PixelBufferOption.None)
		{
			Width = width;
			Height = height;
		}

		public void SetPixels(int level, Array pixels)
		{
		}
	}
}
