// Stands in for the device runtime's touch API (Sce.PlayStation.Core.Input); the touches come
// from the input script (see InputScript), X and Y from -0.5 to 0.5 of the screen.
using System.Collections.Generic;

namespace Sce.PlayStation.Core.Input
{
	public enum TouchStatus
	{
		None,
		Down,
		Up,
		Move,
	}

	public struct TouchData
	{
		public TouchStatus Status;
		public float X;
		public float Y;
	}

	public static class Touch
	{
		public static List<TouchData> GetData(int deviceIndex)
		{
			return InputScript.Touches;
		}
	}
}
