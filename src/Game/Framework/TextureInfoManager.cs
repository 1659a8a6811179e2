/*
 * Keeps named groups of atlas entries, each group mapping a region name to its UnifiedTextureInfo,
 * in a static dictionary. Unlike the texture and shader caches it disposes nothing on Remove or
 * Clear; it only drops references.
 */
using System.Collections.Generic;

namespace Game.Framework {
	public static class TextureInfoManager {
		private static Dictionary<string, Dictionary<string, UnifiedTextureInfo>> dict = new Dictionary<string, Dictionary<string, UnifiedTextureInfo>>(20);

		/// <summary>
		/// The first group stored under a key wins; the return is the group now held there, or null
		/// when toAdd is null.
		/// </summary>
		public static Dictionary<string, UnifiedTextureInfo> SetTextureInfo(Dictionary<string, UnifiedTextureInfo> toAdd, string key) {
			Dictionary<string, UnifiedTextureInfo> previous = null;
			if (toAdd != null) {
				if (!dict.TryGetValue(key, out previous)) {
					dict.Add(key, toAdd);
					previous = toAdd;
				}
			}
			return previous;
		}

		/// <summary>
		/// Unknown keys give null, so callers that index the result, such as the boot screen's
		/// "menu" lookups, need the group registered first.
		/// </summary>
		public static Dictionary<string, UnifiedTextureInfo> GetTextureInfo(string key) {
			Dictionary<string, UnifiedTextureInfo> infos = null;
			if (!dict.TryGetValue(key, out infos)) {
				infos = null;
			}
			return infos;
		}

		public static bool Remove(string key) {
			bool removed = false;
			Dictionary<string, UnifiedTextureInfo> infos = GetTextureInfo(key);
			if (infos != null) {
				removed = dict.Remove(key);
			}
			return removed;
		}

		public static void Clear() {
			foreach (var kv in dict) {
			}
			dict.Clear();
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
