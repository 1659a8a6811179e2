/*
 * Tabs of the debug window; DebWinAttribute.Page names the tab a value is shown on.
 */
namespace life_born
{
	public enum DebWinPage
	{
		BASE,
		MENU,
		WATER,
		CHARA,
	}
}
