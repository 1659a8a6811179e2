// Stand-in for the device runtime's imaging API (Sce.PlayStation.Core.Imaging): ImageRect.
namespace Sce.PlayStation.Core.Imaging
{
	/// <summary>A rectangle in pixels.</summary>
	public struct ImageRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public ImageRect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}
