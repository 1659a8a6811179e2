/*
 * Static helpers: a debug-only assert and trace, reading embedded resources, unpacking colors,
 * rotating 2D vectors, formatting record timestamps, counting digits and raising integers to
 * powers.
 */
using System;
using System.IO;
using Sce.PlayStation.Core;
using System.Reflection;
using System.Diagnostics;

namespace Prj
{
	public static class Util
	{
		/// <summary>
		/// Conditional("DEBUG") removes calls in other builds, including evaluation of their
		/// argument.
		/// </summary>
		[Conditional("DEBUG")]
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Debugger.Break();
			}
		}

		[Conditional("DEBUG")]
		public static void Trace(string value)
		{
			Console.WriteLine(value);
		}

		// ※※※　注意　※※※　
		// ※※※　ビルドアクションは必ず「埋め込みリソース」にしておくこと　※※※　
		public static byte[] ReadEmbeddedFile(string embeddedFileName)
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			// Throws FileNotFoundException when the name is not in the assembly manifest.
			if (null == asm.GetManifestResourceInfo(embeddedFileName))
			{
				throw new FileNotFoundException("File not found.", embeddedFileName);
			}
			using Stream st = asm.GetManifestResourceStream(embeddedFileName);
			byte[] buffer = new byte[st.Length];
			st.Read(buffer, 0, buffer.Length);
			return buffer;
		}
		
		/// <summary>
		/// Unpacks 0xRRGGBB into 0–1 channels, e.g. 0xFF8000 gives (1, 0.502, 0, 1). Bits above the
		/// low 24 are ignored and alpha is always 1.
		/// </summary>
		public static Vector4 CreateVector4FromColorSample(int colorSample)
		{
			return new Vector4(
				((colorSample & 0xFF0000) >> 16) / 255.0f,
				((colorSample & 0x00FF00) >> 8) / 255.0f,
				((colorSample & 0x0000FF)) / 255.0f,

				1.0f
				);	
		}
		/// <summary>
		/// ベクトルを任意の角度回転する
		/// </summary>
		/// <returns>回転後ベクトル</returns>
		/// <param name="vec">回転前ベクトル</param>
		/// <param name="rotation">回転角度</param>
		public static Vector2 RotateAround(Vector2 vec, float rotation)
		{
			// Takes the angle in radians. With these signs, (1,0) rotated by π/2 gives (0,-1).
			Vector2 rotateVec = new Vector2();
			
			float cos = (float)Math.Cos(rotation);
			float sin = (float)Math.Sin(rotation);
			rotateVec.X = (vec.X * cos) + (vec.Y * sin);
			rotateVec.Y = (vec.Y * cos) - (vec.X * sin);
			return rotateVec;
		}
		
		//レコード追加済みか調べる
		public static bool isExistRecord(DateTime dtime)
		{
			return (DateTimeKind.Utc == dtime.Kind);
		}
		
		public static string dateTimeString(DateTime dtime)
		{
			if(isExistRecord(dtime))
			{
				return dtime.ToLocalTime().ToString("s");
			}
			else
			{
				return "";
			}
		}
		
		/// <summary>
		/// 10進数の桁数
		/// </summary>
		public static int GetFigureCount(int num)
		{
			if(num < 10)
				return 1;
			if(num < 100)
				return 2;
			if(num < 1000)
				return 3;
			if(num < 10000)
				return 4;
			if(num < 100000)
				return 5;
			if(num < 1000000)
				return 6;
			if(num < 10000000)
				return 7;
			if(num < 100000000)
				return 8;
			if(num < 1000000000)
				return 9;
			
			return 10;
		}
		
		/// <summary>
		/// Multiplies powerOf-1 more times, e.g. (10,3) gives 1000. When powerOf is 1 or less,
		/// number itself is returned. Overflow wraps silently.
		/// </summary>
		public static int GetPowerOf(int number, int powerOf)
		{
			int ret = number;
			for(int i = 0; i < powerOf - 1; ++i)
			{
				ret *= number;
			}
			
			return ret;
		}
	}
}
