/*
 * Tests the data loaders: CSV rows read from a temporary file, the texture atlas XML turned into
 * UV rectangles, and the resource loader, which hands each requested file to a callback with a
 * category taken from its extension. The loader test calls GameHost.Device first so that
 * /Application points at the real content folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Xunit;
using Game.Framework;
using life_born;

namespace Game.Tests
{
	public class DataTests
	{
		[Fact]
		public void CsvSkipsCommentAndEmptyLines()
		{
			string path = System.IO.Path.GetTempFileName();
			// Only two rows survive: the first line starts with a comment, the empty line is
			// skipped, and a line holding "//" anywhere is dropped whole rather than cut at the
			// comment.
			File.WriteAllText(path, "// x,y\n1,2.5,abc\n\n3,4 // dropped whole\n5,6\n");
			var csv = new CSVReader(path);
			// The file is deleted right after construction, so the reader must already hold every
			// row by then.
			File.Delete(path);
			Assert.Equal(2, csv.GetRowCount());
			Assert.Equal(3, csv.GetColumnCount(0));
			Assert.Equal(2.5f, csv.GetFloat(0, 1));
			Assert.Equal("abc", csv.GetString(0, 2));
			Assert.Equal(5, csv.GetInt(1, 0));
			Assert.Equal(6, csv.GetInt(1, 1));
		}

		[Fact]
		public void AtlasGivesEachRegionItsUVRectangleAndSize()
		{
			string xml = "<root><info w=\"256\" h=\"128\" />"
				+ "<texture filename=\"a.png\" x=\"64\" y=\"32\" w=\"32\" h=\"64\" />"
				+ "<texture filename=\"b.png\" x=\"0\" y=\"0\" w=\"256\" h=\"128\" /></root>";
			var atlas = UnifiedTexture.GetDictionaryTextureInfo(Encoding.UTF8.GetBytes(xml));
			Assert.Equal(2, atlas.Count);
			UnifiedTextureInfo a = atlas["a.png"];
			// Worked for a in the 256x128 atlas: u0 = 64/256 = 0.25, v0 = 32/128 = 0.25, u1 =
			// 96/256 = 0.375, v1 = 96/128 = 0.75, the size stays in pixels (32, 64), and uvw =
			// 32/256, uvh = 64/128.
			Assert.Equal(new float[] { 0.25f, 0.25f, 0.375f, 0.75f, 32, 64, 0.125f, 0.5f },
				new float[] { a.u0, a.v0, a.u1, a.v1, a.w, a.h, a.uvw, a.uvh });
			// b covers the whole atlas, so its right edge is exactly 256/256.
			Assert.Equal(1.0f, atlas["b.png"].u1);
		}

		[Fact]
		public void LoaderSortsFilesByExtensionAndGivesNullForAMissingOne()
		{
			GameHost.Device();
			var workers = new[] { new ThreadWorker(ThreadPriority.Normal), new ThreadWorker(ThreadPriority.Normal) };
			var loader = new ResourceLoader("/Application/");
			var got = new List<object[]>();
			loader.LoadAction = (index, file, param, category, res) => got.Add(new object[] { index, category, res });
			loader.StartLoading(new[] {
				new ResourceRequest("content/texture/menu.png", "tex"),
				new ResourceRequest("content/se/kettei.wav", "se"),
				new ResourceRequest("content/bgm/start.mp3", "bgm"),
				new ResourceRequest("shaders/Sprite.cgx", "shader"),
				new ResourceRequest("content/texture/menu.xml", "atlas"),
				new ResourceRequest("content/texture/none.png", "none"),
			}, workers);
			Assert.True(loader.FinishLoading(true));
			ThreadWorker.WaitAll(workers);
			foreach (var w in workers)
			{
				w.Dispose();
			}

			// Callbacks must arrive in request order even with two workers.
			Assert.Equal(new object[] { "tex", "se", "bgm", "shader", "atlas", "none" }, got.ConvertAll(g => g[0]));
			// png gives texture, wav sound, mp3 bgm, cgx shader and xml dat; the missing png still
			// counts as a texture.
			Assert.Equal(new object[] { "texture", "sound", "bgm", "shader", "dat", "texture" }, got.ConvertAll(g => g[1]));
			Assert.IsType<Texture2D>(got[0][2]);
			Assert.IsType<Sound>(got[1][2]);
			Assert.IsType<Bgm>(got[2][2]);
			Assert.IsType<ShaderProgram>(got[3][2]);
			// A dat file reaches the callback as its raw bytes.
			Assert.Equal(File.ReadAllBytes("/Application/content/texture/menu.xml"), got[4][2]);
			Assert.Null(got[5][2]);
		}
	}
}
