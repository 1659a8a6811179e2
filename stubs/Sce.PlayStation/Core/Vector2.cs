// Stands in for the device runtime's Sce.PlayStation.Core.Vector2.
using System;

namespace Sce.PlayStation.Core
{
#pragma warning disable CS0660, CS0661
	public struct Vector2
	{
		public float X;
		public float Y;

		public static readonly Vector2 Zero = new Vector2(0f, 0f);
		public static readonly Vector2 One = new Vector2(1f, 1f);
		public static readonly Vector2 UnitX = new Vector2(1f, 0f);

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public Vector2(float f)
		{
			X = f;
			Y = f;
		}

		public Vector2 Xy
		{
			get { return this; }
		}

		/// <summary>(X, Y, 0).</summary>
		public Vector3 Xy0
		{
			get { return new Vector3(X, Y, 0f); }
		}

		public float Length()
		{
			return MathF.Sqrt(X * X + Y * Y);
		}

		public float LengthSquared()
		{
			return X * X + Y * Y;
		}

		/// <summary>Unit vector of the same direction (this is left unchanged).</summary>
		public Vector2 Normalize()
		{
			return this / Length();
		}

		/// <summary>Signed angle in radians (-PI..PI) from this vector to v, counter-clockwise positive.</summary>
		public float Angle(Vector2 v)
		{
			return MathF.Atan2(X * v.Y - Y * v.X, X * v.X + Y * v.Y);
		}

		/// <summary>Rotated counter-clockwise by angle radians.</summary>
		public Vector2 Rotate(float angle)
		{
			float c = MathF.Cos(angle), s = MathF.Sin(angle);
			return new Vector2(X * c - Y * s, X * s + Y * c);
		}

		public float Distance(Vector2 v)
		{
			return (v - this).Length();
		}

		public static float Dot(Vector2 a, Vector2 b)
		{
			return a.X * b.X + a.Y * b.Y;
		}

		public static float Distance(Vector2 a, Vector2 b)
		{
			return (b - a).Length();
		}

		public static float DistanceSquared(Vector2 a, Vector2 b)
		{
			return (b - a).LengthSquared();
		}

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			return new Vector2(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
		}

		public static Vector2 Multiply(Vector2 v, float f)
		{
			return v * f;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator -(Vector2 v) { return new Vector2(-v.X, -v.Y); }
		public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
		public static Vector2 operator *(Vector2 v, float f) { return new Vector2(v.X * f, v.Y * f); }
		public static Vector2 operator *(float f, Vector2 v) { return new Vector2(v.X * f, v.Y * f); }
		public static Vector2 operator /(Vector2 v, float f) { return new Vector2(v.X / f, v.Y / f); }
		/// <summary>
		/// This stub overrides neither Equals nor GetHashCode, so only == and != compare by field
		/// here, unlike the runtime's Vector2, which overrides both.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
	}
}
