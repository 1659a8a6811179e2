/*
 * 2D gradient (Perlin) noise and its fractal sum. The permutation table is shuffled once from a
 * fixed seed, so the same input always gives the same output.
 */
using System;
using Sce.PlayStation.Core;

namespace Game.Framework
{
	public static class Perlin
	{
		private static int[] perm = new int[512];

		static Perlin()
		{
			int[] p = new int[256];
			for (int i = 0; i < 256; ++i)
			{
				p[i] = i;
			}
			uint s = 20130101;
			for (int i = 255; i > 0; --i)
			{
				s = s * 1664525 + 1013904223;
				int j = (int)((s >> 8) % (uint)(i + 1));
				int t = p[i]; p[i] = p[j]; p[j] = t;
			}
			for (int i = 0; i < 512; ++i)
			{
				perm[i] = p[i & 255];
			}
		}

		/// <summary>
		/// Sum of octaves, each at twice the frequency and half the weight, scaled to about -1..1.
		/// </summary>
		public static float Fbm(Vector2 v, int octaves)
		{
			float sum = 0.0f, amp = 1.0f, total = 0.0f, freq = 1.0f;
			for (int i = 0; i < octaves; ++i)
			{
				sum += Noise(v.X * freq, v.Y * freq) * amp;
				total += amp;
				amp *= 0.5f;
				freq *= 2.0f;
			}
			return sum / total;
		}

		private static float Noise(float x, float y)
		{
			int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
			float xf = x - xi, yf = y - yi;
			xi &= 255;
			yi &= 255;
			float u = Fade(xf), v = Fade(yf);
			int a = perm[xi] + yi, b = perm[xi + 1] + yi;
			float x1 = Lerp(Grad(perm[a], xf, yf), Grad(perm[b], xf - 1, yf), u);
			float x2 = Lerp(Grad(perm[a + 1], xf, yf - 1), Grad(perm[b + 1], xf - 1, yf - 1), u);
			return Lerp(x1, x2, v);
		}

		private static float Fade(float t)
		{
			return t * t * t * (t * (t * 6 - 15) + 10);
		}

		private static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		private static float Grad(int h, float x, float y)
		{
			switch (h & 7)
			{
			case 0:	return x + y;
			case 1:	return -x + y;
			case 2:	return x - y;
			case 3:	return -x - y;
			case 4:	return x;
			case 5:	return -x;
			case 6:	return y;
			default:	return -y;
			}
		}
	}
}
