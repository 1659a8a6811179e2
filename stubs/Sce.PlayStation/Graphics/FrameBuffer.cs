// Stand-in for the device runtime's graphics API (Sce.PlayStation.Core.Graphics): FrameBuffer.
using System;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	/// <summary>A render target; its size is its colour target's (the screen's for the screen).</summary>
	public class FrameBuffer : IDisposable
	{
		public int Width { get; private set; }
		public int Height { get; private set; }
		Texture2D colorTarget;

		public FrameBuffer()
		{
		}

		internal FrameBuffer(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public ImageRect Rectangle
		{
			get { return new ImageRect(0, 0, Width, Height); }
		}

		public void SetColorTarget(Texture2D texture, int level = 0)
		{
			colorTarget = texture;
			Width = texture.Width;
			Height = texture.Height;
		}

		public void Dispose()
		{
		}
	}
}
