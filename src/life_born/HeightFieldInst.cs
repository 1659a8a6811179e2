/*
 * Holds the seabed height map that the water shader reads through the map texture coordinates.
 * CreateMap fills it with seeded fractal noise (run on a worker thread by BootState), and
 * CreateTexture, on the main thread, uploads it as a grey texture that repeats past the covered
 * world area of Width by Height pixels.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Game.Framework;

namespace life_born
{
	public class HeightFieldInst : Singleton<HeightFieldInst>
	{
		private const int MAP_WIDTH = 512;
		private const int MAP_HEIGHT = 64;
		/// <summary>
		/// World pixels covered by one map texel.
		/// </summary>
		private const int TEXEL_SIZE = 16;
		private const int OCTAVES = 6;
		/// <summary>
		/// Texels per unit of the first noise octave.
		/// </summary>
		private const float FEATURE_SIZE = 32.0f;

		private float[] m_height = null;

		public Texture2D Texture { get; private set; }

		public int Width { get { return MAP_WIDTH * TEXEL_SIZE; } }
		public int Height { get { return MAP_HEIGHT * TEXEL_SIZE; } }

		public void CreateMap(int seed)
		{
			float[] map = new float[MAP_WIDTH * MAP_HEIGHT];
			Vector2 ofs = new Vector2(seed % 1000, (seed / 1000) % 1000);
			float persist = DebugInfo.DebPersit;
			float min = float.MaxValue, max = float.MinValue;
			for (int y = 0; y < MAP_HEIGHT; y++) {
				for (int x = 0; x < MAP_WIDTH; x++) {
					// Octaves double the frequency and scale the amplitude by the persistence.
					Vector2 p = ofs + new Vector2(x, y) / FEATURE_SIZE;
					float sum = 0.0f, amp = 1.0f;
					for (int i = 0; i < OCTAVES; i++) {
						sum += amp * Perlin.Fbm(p, 1);
						amp *= persist;
						p *= 2.0f;
					}
					map[y * MAP_WIDTH + x] = sum;
					min = FMath.Min(min, sum);
					max = FMath.Max(max, sum);
				}
			}
			// Stretched so the heights span 0 to 1.
			for (int i = 0; i < map.Length; i++) {
				map[i] = (map[i] - min) / (max - min);
			}
			m_height = map;
		}

		public void CreateTexture()
		{
			byte[] pixels = new byte[MAP_WIDTH * MAP_HEIGHT * 4];
			for (int i = 0; i < m_height.Length; i++) {
				byte v = (byte)(m_height[i] * 255.0f);
				pixels[i * 4 + 0] = v;
				pixels[i * 4 + 1] = v;
				pixels[i * 4 + 2] = v;
				pixels[i * 4 + 3] = 255;
			}
			Texture = new Texture2D(MAP_WIDTH, MAP_HEIGHT, false, PixelFormat.Rgba);
			Texture.SetPixels(0, pixels);
			Texture.SetWrap(TextureWrapMode.Repeat, TextureWrapMode.Repeat);
		}

		public void Dispose()
		{
			if (Texture != null) {
				Texture.Dispose();
				Texture = null;
			}
		}
	}
}
