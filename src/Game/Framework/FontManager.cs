/*
 * Keeps the loaded BMFont files by key in a static dictionary, as TextureInfoManager does for
 * atlas entries; the first file stored under a key wins.
 */
using System.Collections.Generic;

namespace Game.Framework {
	public static class FontManager {
		private static Dictionary<string, BmFont.FontFile> dict = new Dictionary<string, BmFont.FontFile>(20);

		public static BmFont.FontFile SetFontFile(BmFont.FontFile toAdd, string key) {
			BmFont.FontFile previous = null;
			if (toAdd != null) {
				if (!dict.TryGetValue(key, out previous)) {
					dict.Add(key, toAdd);
					previous = toAdd;
				}
			}
			return previous;
		}

		/// <summary>
		/// Unknown keys give null.
		/// </summary>
		public static BmFont.FontFile GetFontFile(string key) {
			BmFont.FontFile file = null;
			if (!dict.TryGetValue(key, out file)) {
				file = null;
			}
			return file;
		}

		public static void Shutdown() {
			dict.Clear();
		}
	}
}
