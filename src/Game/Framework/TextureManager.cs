/*
 * Caches textures by key in a static dictionary that owns them: Load reads a file only when the
 * key is absent, and Remove and Clear dispose whatever they drop. Initialize adds a 1x1 opaque
 * white texture under "pixel"; a second call throws because Dictionary.Add rejects the duplicate
 * key.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework {
	public static class TextureManager {
		private static Dictionary<string, Texture2D> dict = new Dictionary<string, Texture2D>(20);

		/// <summary>
		/// With the key already present the path is ignored and the cached texture returned, even
		/// if it came from another file.
		/// </summary>
		public static Texture2D Load(string path, string key) {
			Texture2D tex = null;
			if (!dict.TryGetValue(key, out tex)) {
				tex = new Texture2D(path, false);
				dict.Add(key, tex);
			}
			return tex;
		}

		/// <summary>
		/// Returns the texture now held under the key, the existing one or toAdd, and null only
		/// when toAdd is null.
		/// </summary>
		public static Texture2D SetTexture(Texture2D toAdd, string key) {
			Texture2D previous = null; 
			if (toAdd != null) {
				if (!dict.TryGetValue(key, out previous)) {
					dict.Add(key, toAdd);
					previous = toAdd;
				}
			}
			return previous;
		}

		public static Texture2D GetTexture(string key) {
			Texture2D tex = null;
			if (!dict.TryGetValue(key, out tex)) {
				tex = null;
			}
			return tex;
		}

		public static bool Remove(string key) {
			bool removed = false;
			Texture2D tex = GetTexture(key);
			if (tex != null) {
				tex.Dispose();
				removed = dict.Remove(key);
			}
			return removed;
		}

		/// <summary>
		/// This also disposes the "pixel" texture, so Initialize must run again before it is used.
		/// </summary>
		public static void Clear() {
			foreach (var kv in dict) {
				kv.Value.Dispose();
			}
			dict.Clear();
		}

		public static void Initialize() {
			Texture2D tex = new Texture2D(1, 1, false, PixelFormat.Rgba);
			Rgba[] texdata = new Rgba[1] { new Rgba(255, 255, 255, 255) };
			tex.SetPixels(0, texdata);
			dict.Add("pixel", tex);
		}

		public static void Shutdown() {
			Clear();
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public static void Dump() {
			foreach (var kv in dict) {
			}
		}
	}
}
