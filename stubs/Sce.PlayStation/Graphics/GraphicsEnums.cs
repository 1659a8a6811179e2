// Stand-in for the device runtime's graphics API (Sce.PlayStation.Core.Graphics): enums and BlendFunc.
using System;

namespace Sce.PlayStation.Core.Graphics
{
	public enum PixelFormat { Rgba, Rgb565, Depth16 }

	[Flags]
	public enum PixelBufferOption { None = 0, Renderable = 1 }

	public enum MultiSampleMode { None }

	public enum VertexFormat { Float, Float2, Float3, Float4, Half2, Half4, UByte4N }

	public enum DrawMode { Points, Lines, Triangles, TriangleStrip }

	/// <summary>
	/// Only two flags are defined here; the device runtime's EnableMode also has Blend, ScissorTest
	/// and others.
	/// </summary>
	[Flags]
	public enum EnableMode { CullFace = 1, DepthTest = 2 }

	public enum DepthFuncMode { Less, GEqual }

	public enum BlendFuncMode { Add }

	public enum BlendFuncFactor { Zero, One, SrcAlpha, OneMinusSrcAlpha }

	public enum TextureWrapMode { Clamp, Repeat }

	/// <summary>Blend equation and factors, as GetBlendFunc returns them.</summary>
	public struct BlendFunc
	{
		public BlendFuncMode Mode;
		public BlendFuncFactor SrcFactor;
		public BlendFuncFactor DstFactor;

		public BlendFunc(BlendFuncMode mode, BlendFuncFactor srcFactor, BlendFuncFactor dstFactor)
		{
			Mode = mode;
			SrcFactor = srcFactor;
			DstFactor = dstFactor;
		}
	}
}
