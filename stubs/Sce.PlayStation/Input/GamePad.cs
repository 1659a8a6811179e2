// Stands in for the device runtime's game pad API (Sce.PlayStation.Core.Input); the pad state
// comes from the input script (see InputScript).
using System;

namespace Sce.PlayStation.Core.Input
{
	/// Enter and Back are set together with the button that means them (Cross and Circle).
	[Flags]
	public enum GamePadButtons
	{
		Left = 1 << 0,
		Up = 1 << 1,
		Right = 1 << 2,
		Down = 1 << 3,
		Square = 1 << 4,
		Cross = 1 << 5,
		Circle = 1 << 6,
		Triangle = 1 << 7,
		L = 1 << 8,
		R = 1 << 9,
		Start = 1 << 10,
		Select = 1 << 11,
		Enter = 1 << 16,
		Back = 1 << 17,
	}

	public struct GamePadData
	{
		public GamePadButtons Buttons;
		public GamePadButtons ButtonsDown;
		public GamePadButtons ButtonsUp;
		public float AnalogLeftX;
		public float AnalogLeftY;
		public float AnalogRightX;
		public float AnalogRightY;
	}

	public static class GamePad
	{
		public static GamePadData GetData(int deviceIndex)
		{
			return InputScript.Pad;
		}
	}
}
