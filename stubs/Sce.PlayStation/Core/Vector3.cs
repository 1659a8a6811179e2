// Stands in for the device runtime's Sce.PlayStation.Core.Vector3.
namespace Sce.PlayStation.Core
{
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public static readonly Vector3 Zero = new Vector3(0f, 0f, 0f);

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Vector3(Vector2 xy, float z)
		{
			X = xy.X;
			Y = xy.Y;
			Z = z;
		}

		public Vector2 Xy
		{
			get { return new Vector2(X, Y); }
			set { X = value.X; Y = value.Y; }
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
		public static Vector3 operator *(float f, Vector3 v) { return new Vector3(v.X * f, v.Y * f, v.Z * f); }
		public static Vector3 operator /(Vector3 v, float f) { return new Vector3(v.X / f, v.Y / f, v.Z / f); }
	}
}
