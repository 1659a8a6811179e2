// Stands in for the device runtime's Sce.PlayStation.Core.Rgba: a colour of four bytes.
using System;

namespace Sce.PlayStation.Core
{
	public struct Rgba
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;

		public Rgba(int r, int g, int b, int a)
		{
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
			A = (byte)a;
		}

		/// <summary>From channels 0..1 (clamped), rounded to the nearest byte.</summary>
		public Rgba(Vector4 v)
		{
			R = ToByte(v.X);
			G = ToByte(v.Y);
			B = ToByte(v.Z);
			A = ToByte(v.W);
		}

		/// <summary>Channels as 0..1.</summary>
		public Vector4 ToVector4()
		{
			return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
		}

		static byte ToByte(float f)
		{
			return (byte)(Math.Clamp(f, 0f, 1f) * 255f + 0.5f);
		}
	}
}
