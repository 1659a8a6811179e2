// Stands in for the BmFont font-file loader's data: what an AngelCode BMFont .fnt file holds.
using System.Collections.Generic;

namespace BmFont
{
	/// <summary>
	/// Unlike the BmFont loader's FontFile, this stub keeps no page list; FontChar.Page alone
	/// numbers textures.
	/// </summary>
	public class FontFile
	{
		public FontInfo Info { get; set; }
		public FontCommon Common { get; set; }
		public List<FontChar> Chars { get; set; }
		public List<FontKerning> Kernings { get; set; }
	}

	public class FontInfo
	{
		public string Face { get; set; }
		public int Size { get; set; }
	}

	public class FontCommon
	{
		public int LineHeight { get; set; }
		public int Base { get; set; }
		public int ScaleW { get; set; }
		public int ScaleH { get; set; }
	}

	public class FontChar
	{
		public int ID { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public int XOffset { get; set; }
		public int YOffset { get; set; }
		public int XAdvance { get; set; }
		public int Page { get; set; }
	}

	public class FontKerning
	{
		public int First { get; set; }
		public int Second { get; set; }
		public int Amount { get; set; }
	}
}
