/*
 * Defines one credits entry (ID, role, name and screen position) deserialized from XML, and the
 * table type that loads a list of them. Role and Name start as empty strings.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;

using Prj;
using Game.Framework;
using Text = Game.Framework.SpriteFont;
namespace life_born
{
	public class Credits
	{
		public int ID;
		public string Role;
		public string Name;
		public int X;
		public int Y;

		public Credits()
		{
			Role = "";
			Name = "";

		}
	}

	public class CreditsTable : XmlTable< Credits>
	{

		public CreditsTable()
		{

		}

	}
}
