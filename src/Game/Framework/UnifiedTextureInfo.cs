/*
 * Reads an atlas description in XML into a dictionary keyed by texture filename. root/info gives
 * the atlas size in pixels, and each texture element at any depth gives a pixel rectangle as x, y,
 * w and h. Each rectangle is turned into normalized UV corners plus its pixel size and its size
 * relative to the atlas. The file-path and byte-array overloads only wrap their input in a reader
 * and pass it to the TextReader overload. Any failure prints the message and ends the process.
 */
namespace Game.Framework
{
	using System;
	using System.IO;
	using System.Xml.Linq;
	using Sce.PlayStation.Core;
	using System.Collections.Generic;
	
	/// <summary>
	/// Unified textureのテクスチャーデータ
	/// </summary>
	public class UnifiedTextureInfo
	{
		/// <summary>
		/// u0/v0 and u1/v1 are the normalized top-left and bottom-right corners, w/h are the size
		/// in pixels, and uvw/uvh are the normalized size, equal to u1-u0 and v1-v0.
		/// </summary>
		public float u0, v0, u1, v1;
		public float w, h;
		public float uvw, uvh;
		
		public UnifiedTextureInfo(float u0, float v0, float u1, float v1,
			float w, float h, float wr, float hr)
		{
			this.u0 = u0;
			this.v0 = v0;
			this.u1 = u1;
			this.v1 = v1;
			this.w = w;
			this.h = h;
			this.uvw = wr;
			this.uvh = hr;
		}
	}
	
	/// <summary>
	/// Unified texture
	/// </summary>
	public class UnifiedTexture
	{
		/// <summary>
		/// XMLを解析してDictionaryを作る
		/// </summary>
		public static Dictionary<string, UnifiedTextureInfo> GetDictionaryTextureInfo(TextReader textReader)
		{
			var dictionary = new Dictionary<string, UnifiedTextureInfo>();
			
			try
			{
				XDocument xml = XDocument.Load(textReader);
				XElement xroot = xml.Element("root");
				var xinfo = xroot.Element("info");
				float masterWidth = Single.Parse(xinfo.Attribute("w").Value);
				float masterHeight = Single.Parse(xinfo.Attribute("h").Value);
				Console.WriteLine(masterWidth + "," + masterHeight);
				foreach(XElement xel in xroot.Descendants("texture"))
				{
					Console.WriteLine("texture " + xel.Attribute("filename").Value);
					float u0 = Single.Parse(xel.Attribute("x").Value);
					float v0 = Single.Parse(xel.Attribute("y").Value);
					float w = Single.Parse(xel.Attribute("w").Value);
					float h = Single.Parse(xel.Attribute("h").Value);
					// For a 1024x512 atlas and a texture at x=256, y=128, w=64, h=32, the values
					// are u0=0.25, v0=0.25, u1=0.3125, v1=0.3125 and uvw=uvh=0.0625. A repeated
					// filename makes Add throw, and the catch below then exits.
					dictionary.Add(xel.Attribute("filename").Value,
						new UnifiedTextureInfo(u0/masterWidth, v0/masterHeight,
							(u0+w)/masterWidth, (v0+h)/masterHeight,
							w, h,
							w/masterWidth, h/masterHeight
						)
					);
				}
			}
			catch(Exception ex)
			{
				Console.Error.WriteLine(ex.Message);
				// The process exits, so the caller never receives a partly filled dictionary.
				Environment.Exit(1);
			}
			return dictionary;
		}
		
		/// <summary>
		/// XMLファイルを解析して、データ（Dictionary）を取得する
		/// </summary>
		public static Dictionary<string, UnifiedTextureInfo> GetDictionaryTextureInfo(string xmlFilename)
		{
			Dictionary<string, UnifiedTextureInfo> result;
			using(TextReader textReader = new StreamReader(xmlFilename)) {
				result = GetDictionaryTextureInfo(textReader);
			}
			return result;
		}

		/// <summary>
		/// XMLファイルのデータ(byte[])を解析して、データ（Dictionary）を取得
		/// </summary>
		public static Dictionary<string, UnifiedTextureInfo> GetDictionaryTextureInfo(byte[] b)
		{
			Dictionary<string, UnifiedTextureInfo> result;
			using(MemoryStream ms = new MemoryStream(b)) {
				using(TextReader textReader = new StreamReader(ms)) {
					result = GetDictionaryTextureInfo(textReader);
				}
			}
			return result;
		}
	}
}
