// Stands in for the device runtime's Sce.PlayStation.Core.Vector4.
namespace Sce.PlayStation.Core
{
	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
		public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
		public static Vector4 operator *(Vector4 v, float f) { return new Vector4(v.X * f, v.Y * f, v.Z * f, v.W * f); }
		public static Vector4 operator /(Vector4 v, float f) { return new Vector4(v.X / f, v.Y / f, v.Z / f, v.W / f); }
	}
}
