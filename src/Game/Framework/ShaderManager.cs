/*
 * Caches compiled shader programs by name in a static dictionary, loading
 * /Application/shaders/<name>.cgx the first time a name is asked for. The cache owns the programs:
 * Remove and Clear dispose them, so callers share one instance and must not dispose it themselves.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework {
	public static class ShaderManager {
		private static Dictionary<string, ShaderProgram> dict = new Dictionary<string, ShaderProgram>(20);

		public static ShaderProgram GetShader(string name) {
			ShaderProgram shader;
			if (!dict.TryGetValue(name, out shader)) {
				string path = "/Application/shaders/" + name + ".cgx";
				shader = new ShaderProgram(path);
				dict.Add(name, shader);
			}
			if (!dict.TryGetValue(name, out shader)) {
				shader = null;
			}
			return shader;
		}

		/// <summary>
		/// An existing entry under the key is kept and toAdd is not stored; the return is that
		/// earlier program, or null when the key was new.
		/// </summary>
		public static ShaderProgram SetShader(ShaderProgram toAdd, string key) {
			ShaderProgram previous = null;
			if (toAdd != null) {
				if (!dict.TryGetValue(key, out previous)) {
					dict.Add(key, toAdd);
				}
			}
			return previous;
		}

		public static bool Remove(string name) {
			bool removed = false;
			ShaderProgram shader;
			if (dict.TryGetValue(name, out shader)) {
				shader.Dispose();
				removed = dict.Remove(name);
			}
			return removed;
		}

		public static void Clear() {
			foreach (var kv in dict) {
				kv.Value.Dispose();
			}
			dict.Clear();
		}

		public static void Shutdown() {
			Clear();
		}

		/// <summary>
		/// Calls to Dump are dropped entirely from builds without DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void Dump() {
			foreach (var kv in dict) {
			}
		}
	}
}
