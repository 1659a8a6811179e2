// Stands in for the BmFont font-file loader; the parsing (text and XML .fnt) is handed on to
// Cyotek.Drawing.BitmapFont.
using System.Collections.Generic;
using System.IO;
using Cyotek.Drawing.BitmapFont;

namespace BmFont
{
	public static class FontLoader
	{
		/// <summary>
		/// Unlike BmFont's Load, which takes a path and deserializes XML only, this stub also reads
		/// text files and bytes.
		/// </summary>
		public static FontFile Load(string path)
		{
			return Load(File.ReadAllBytes(path));
		}

		public static FontFile Load(byte[] data)
		{
			BitmapFont font = new BitmapFont();
			font.Load(new MemoryStream(data));
			FontFile file = new FontFile();
			file.Info = new FontInfo { Face = font.FamilyName, Size = font.FontSize };
			file.Common = new FontCommon { LineHeight = font.LineHeight, Base = font.BaseHeight, ScaleW = font.TextureSize.Width, ScaleH = font.TextureSize.Height };
			file.Chars = new List<FontChar>();
			foreach (Character c in font.Characters.Values)
				file.Chars.Add(new FontChar { ID = c.Char, X = c.X, Y = c.Y, Width = c.Width, Height = c.Height, XOffset = c.XOffset, YOffset = c.YOffset, XAdvance = c.XAdvance, Page = c.TexturePage });
			file.Kernings = new List<FontKerning>();
			foreach (Kerning k in font.Kernings.Keys)
				file.Kernings.Add(new FontKerning { First = k.FirstCharacter, Second = k.SecondCharacter, Amount = k.Amount });
			return file;
		}
	}
}
