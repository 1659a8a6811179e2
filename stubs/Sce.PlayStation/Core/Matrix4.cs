// Stands in for the device runtime's Sce.PlayStation.Core.Matrix4.
// Column-major: Mcr is column c, row r; M41..M43 hold the translation. Vectors are columns (M * v).
using System;

namespace Sce.PlayStation.Core
{
	public struct Matrix4
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static readonly Matrix4 Identity = new Matrix4(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

		/// <summary>The 16 elements column by column.</summary>
		public Matrix4(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}

		public static Matrix4 Translation(Vector3 t)
		{
			return new Matrix4(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, t.X, t.Y, t.Z, 1);
		}

		public static Matrix4 Scale(float x, float y, float z)
		{
			return new Matrix4(x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1);
		}

		/// <summary>Counter-clockwise rotation by angle radians about Z.</summary>
		public static Matrix4 RotationZ(float angle)
		{
			float c = MathF.Cos(angle), s = MathF.Sin(angle);
			return new Matrix4(c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
		}

		/// <summary>Orthographic projection of the box onto -1..1 (as glOrtho).</summary>
		public static Matrix4 Ortho(float left, float right, float bottom, float top, float near, float far)
		{
			return new Matrix4(2 / (right - left), 0, 0, 0, 0, 2 / (top - bottom), 0, 0, 0, 0, -2 / (far - near), 0,
				-(right + left) / (right - left), -(top + bottom) / (top - bottom), -(far + near) / (far - near), 1);
		}

		/// <summary>Transforms the point (w = 1).</summary>
		public Vector3 TransformPoint(Vector3 v)
		{
			return new Vector3(M11 * v.X + M21 * v.Y + M31 * v.Z + M41,
				M12 * v.X + M22 * v.Y + M32 * v.Z + M42,
				M13 * v.X + M23 * v.Y + M33 * v.Z + M43);
		}

		/// <summary>Transforms the direction (z = 0, w = 0): no translation.</summary>
		public Vector2 TransformVector(Vector2 v)
		{
			return new Vector2(M11 * v.X + M21 * v.Y, M12 * v.X + M22 * v.Y);
		}

		/// <summary>Composition: (a * b) * v == a * (b * v).</summary>
		public static Matrix4 operator *(Matrix4 a, Matrix4 b)
		{
			return new Matrix4(
				a.M11 * b.M11 + a.M21 * b.M12 + a.M31 * b.M13 + a.M41 * b.M14,
				a.M12 * b.M11 + a.M22 * b.M12 + a.M32 * b.M13 + a.M42 * b.M14,
				a.M13 * b.M11 + a.M23 * b.M12 + a.M33 * b.M13 + a.M43 * b.M14,
				a.M14 * b.M11 + a.M24 * b.M12 + a.M34 * b.M13 + a.M44 * b.M14,
				a.M11 * b.M21 + a.M21 * b.M22 + a.M31 * b.M23 + a.M41 * b.M24,
				a.M12 * b.M21 + a.M22 * b.M22 + a.M32 * b.M23 + a.M42 * b.M24,
				a.M13 * b.M21 + a.M23 * b.M22 + a.M33 * b.M23 + a.M43 * b.M24,
				a.M14 * b.M21 + a.M24 * b.M22 + a.M34 * b.M23 + a.M44 * b.M24,
				a.M11 * b.M31 + a.M21 * b.M32 + a.M31 * b.M33 + a.M41 * b.M34,
				a.M12 * b.M31 + a.M22 * b.M32 + a.M32 * b.M33 + a.M42 * b.M34,
				a.M13 * b.M31 + a.M23 * b.M32 + a.M33 * b.M33 + a.M43 * b.M34,
				a.M14 * b.M31 + a.M24 * b.M32 + a.M34 * b.M33 + a.M44 * b.M34,
				a.M11 * b.M41 + a.M21 * b.M42 + a.M31 * b.M43 + a.M41 * b.M44,
				a.M12 * b.M41 + a.M22 * b.M42 + a.M32 * b.M43 + a.M42 * b.M44,
				a.M13 * b.M41 + a.M23 * b.M42 + a.M33 * b.M43 + a.M43 * b.M44,
				a.M14 * b.M41 + a.M24 * b.M42 + a.M34 * b.M43 + a.M44 * b.M44);
		}
	}
}
