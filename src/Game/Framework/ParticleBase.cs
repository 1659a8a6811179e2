/*
 * Reads UV rectangles for the square, circle and star particle images from the "particle" texture
 * atlas in the base constructor. Each rectangle is kept for subclasses in two forms built from the
 * same u0, v0, width and height: a Half4 and an Rgba. Subclasses must supply Dispose.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework {
	public abstract class ParticleBase : IDisposable {
		protected Half4 square_uv;
		protected Rgba square_uv_c;
		protected Half4 circle_uv;
		protected Rgba circle_uv_c;
		protected Half4 star_uv;
		protected Rgba star_uv_c;

		public ParticleBase() {
			InitEmiter(TextureInfoManager.GetTextureInfo("particle"));
		}

		public abstract void Dispose();

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException if any of the three image entries is
		/// missing from the atlas, so constructing any subclass then fails.
		/// </summary>
		private void InitEmiter(Dictionary<string, UnifiedTextureInfo> textureInfo) {
			UnifiedTextureInfo square = textureInfo["particle/square.png"];
			square_uv = new Half4(square.u0, square.v0, square.uvw, square.uvh);
			square_uv_c = new Rgba(new Vector4(square.u0, square.v0, square.uvw, square.uvh));

			UnifiedTextureInfo circle = textureInfo["particle/circle.png"];
			circle_uv = new Half4(circle.u0, circle.v0, circle.uvw, circle.uvh);
			circle_uv_c = new Rgba(new Vector4(circle.u0, circle.v0, circle.uvw, circle.uvh));

			UnifiedTextureInfo star = textureInfo["particle/star.png"];
			star_uv = new Half4(star.u0, star.v0, star.uvw, star.uvh);
			star_uv_c = new Rgba(new Vector4(star.u0, star.v0, star.uvw, star.uvh));
		}
	}
}
