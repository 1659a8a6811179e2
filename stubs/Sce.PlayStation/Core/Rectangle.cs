// Stands in for the device runtime's Sce.PlayStation.Core.Rectangle: a float rectangle.
namespace Sce.PlayStation.Core
{
	public struct Rectangle
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;

		public Rectangle(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public Vector2 Position
		{
			get { return new Vector2(X, Y); }
		}
	}
}
