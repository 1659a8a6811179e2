// Stands in for the device runtime's Sce.PlayStation.Core.FMath: float maths, angles in radians.
using System;

namespace Sce.PlayStation.Core
{
	public static class FMath
	{
		public const float PI = MathF.PI;
		public const float PI_OVER_2 = MathF.PI / 2f;

		public static float Abs(float x) { return MathF.Abs(x); }
		public static float Min(float a, float b) { return MathF.Min(a, b); }
		public static float Max(float a, float b) { return MathF.Max(a, b); }
		public static float Floor(float x) { return MathF.Floor(x); }
		/// <summary>Nearest integer, halves to even (as Math.Round).</summary>
		public static float Round(float x) { return MathF.Round(x); }
		public static float Sin(float x) { return MathF.Sin(x); }
		public static float Cos(float x) { return MathF.Cos(x); }
		public static float Exp(float x) { return MathF.Exp(x); }
		public static float Radians(float degrees) { return degrees * (PI / 180f); }

		public static float Clamp(float x, float lower, float upper)
		{
			return x < lower ? lower : (x > upper ? upper : x);
		}

		/// <summary>x wrapped into [lower, upper).</summary>
		public static float Repeat(float x, float lower, float upper)
		{
			float range = upper - lower;
			return x - MathF.Floor((x - lower) / range) * range;
		}

		/// <summary>x folded back and forth into [lower, upper] (a triangle wave).</summary>
		public static float Mirror(float x, float lower, float upper)
		{
			float range = upper - lower;
			float t = Repeat(x - lower, 0f, range * 2f);
			return lower + (t < range ? t : range * 2f - t);
		}
	}
}
