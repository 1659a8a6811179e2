// Stands in for the device runtime's system settings (Sce.PlayStation.Core.Environment): the
// language is the process culture's, the button meaning is CrossIsEnter.
using System.Globalization;

namespace Sce.PlayStation.Core.Environment
{
	public enum GamePadButtonMeaning
	{
		CircleIsEnter,
		CrossIsEnter,
	}

	public static class SystemParameters
	{
		public static string Language
		{
			get { return CultureInfo.CurrentCulture.Name == "" ? "en-US" : CultureInfo.CurrentCulture.Name; }
		}

		public static GamePadButtonMeaning GamePadButtonMeaning
		{
			get { return GamePadButtonMeaning.CrossIsEnter; }
		}
	}
}
