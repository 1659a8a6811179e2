// Stand-in for the device runtime's graphics API (Sce.PlayStation.Core.Graphics): GraphicsContext.
// Nothing is drawn; the state that code reads back is kept, and SwapBuffers paces the loop
// at 60 frames a second like the display (off when the environment variable FRAME_WAIT is "0").
using System;
using System.Diagnostics;
using System.Threading;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	public class GraphicsContext : IDisposable
	{
		static readonly bool frameWait = System.Environment.GetEnvironmentVariable("FRAME_WAIT") != "0";
		static readonly TimeSpan frameTime = TimeSpan.FromSeconds(1.0 / 60.0);

		FrameBuffer frameBuffer;
		ImageRect viewport;
		Vector4 clearColor;
		float clearDepth = 1.0f;
		BlendFunc blendFunc = new BlendFunc(BlendFuncMode.Add, BlendFuncFactor.One, BlendFuncFactor.Zero);
		EnableMode enabled;
		DepthFuncMode depthFunc = DepthFuncMode.Less;
		bool depthWrite = true;
		float lineWidth = 1.0f;
		ShaderProgram shaderProgram;
		Texture[] textures = new Texture[8];
		VertexBuffer[] vertexBuffers = new VertexBuffer[4];
		Stopwatch clock = Stopwatch.StartNew();
		TimeSpan lastSwap;

		/// <summary>The device's 960x544 screen.</summary>
		public FrameBuffer Screen { get; private set; }

		public GraphicsContext(int width, int height, PixelFormat colorFormat, PixelFormat depthFormat, MultiSampleMode multiSampleMode)
		{
			Screen = new FrameBuffer(960, 544);
			frameBuffer = Screen;
			viewport = Screen.Rectangle;
		}

		/// <summary>Binds the frame buffer; null binds the screen.</summary>
		public void SetFrameBuffer(FrameBuffer buffer)
		{
			frameBuffer = buffer ?? Screen;
		}

		public FrameBuffer GetFrameBuffer()
		{
			return frameBuffer;
		}

		public void SetViewport(int x, int y, int w, int h)
		{
			viewport = new ImageRect(x, y, w, h);
		}

		public void SetViewport(ImageRect rect)
		{
			viewport = rect;
		}

		public ImageRect GetViewport()
		{
			return viewport;
		}

		public void SetClearColor(float r, float g, float b, float a)
		{
			clearColor = new Vector4(r, g, b, a);
		}

		public void SetClearColor(int r, int g, int b, int a)
		{
			clearColor = new Vector4(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
		}

		public void SetClearDepth(float depth)
		{
			clearDepth = depth;
		}

		public void Clear()
		{
		}

		public void Enable(EnableMode mode)
		{
			enabled |= mode;
		}

		public void Disable(EnableMode mode)
		{
			enabled &= ~mode;
		}

		public void SetDepthFunc(DepthFuncMode mode, bool writeMask)
		{
			depthFunc = mode;
			depthWrite = writeMask;
		}

		public void SetBlendFunc(BlendFuncMode mode, BlendFuncFactor srcFactor, BlendFuncFactor dstFactor)
		{
			blendFunc = new BlendFunc(mode, srcFactor, dstFactor);
		}

		public void SetBlendFunc(BlendFunc func)
		{
			blendFunc = func;
		}

		public BlendFunc GetBlendFunc()
		{
			return blendFunc;
		}

		public void SetLineWidth(float width)
		{
			lineWidth = width;
		}

		public void SetShaderProgram(ShaderProgram program)
		{
			shaderProgram = program;
		}

		public void SetTexture(int index, Texture texture)
		{
			textures[index] = texture;
		}

		public void SetVertexBuffer(int index, VertexBuffer buffer)
		{
			vertexBuffers[index] = buffer;
		}

		public void DrawArrays(DrawMode mode, int first, int count, int repeat = 1)
		{
		}

		public void DrawArraysInstanced(DrawMode mode, int first, int count, int firstInstance, int instanceCount)
		{
		}

		/// <summary>Copies from the bound frame buffer into the texture (nothing is drawn, so nothing to copy).</summary>
		public void ReadPixels(Texture2D texture, int level, int dx, int dy, int sx, int sy, int sw, int sh)
		{
		}

		/// <summary>Shows the frame: waits until 1/60 s after the previous call.</summary>
		public void SwapBuffers()
		{
			if (frameWait)
			{
				TimeSpan wait = lastSwap + frameTime - clock.Elapsed;
				if (wait > TimeSpan.Zero)
				{
					Thread.Sleep(wait);
				}
			}
			lastSwap = clock.Elapsed;
		}

		public void Dispose()
		{
		}
	}
}
