/*
 * Declares PointSprite, a class with nothing but a default constructor.
 */
namespace Game.Framework
{
	public class PointSprite
	{
		public PointSprite()
		{
		}
	}
}
