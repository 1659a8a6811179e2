/*
 * Picks the confirm and cancel buttons from the system's button-meaning setting. This runs once,
 * when the shared instance is first built, and it also sets the matching button image paths.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;

namespace life_born
{
	class InputSetting : Singleton<InputSetting>
	{
		public InputSetting() {
			// Only the two listed meanings are handled; any other value leaves the buttons at
			// their defaults and both strings null.
			switch(SystemParameters.GamePadButtonMeaning) {
			case GamePadButtonMeaning.CircleIsEnter:
				SelectButton = GamePadButtons.Circle;
				CancelButton = GamePadButtons.Cross;
				SelectButtonStr = "menu/circle.png";
				CancelButtonStr = "menu/cross.png";
				break;
			case GamePadButtonMeaning.CrossIsEnter:
				SelectButton = GamePadButtons.Cross;
				CancelButton = GamePadButtons.Circle;
				SelectButtonStr = "menu/cross.png";
				CancelButtonStr = "menu/circle.png";
				break;
			}
		}

		~InputSetting()
		{
		}

		private GamePadButtons SelectButton { get; set; }
		private GamePadButtons CancelButton { get; set; }
		public String SelectButtonStr { get; private set; }
		public String CancelButtonStr { get; private set; }
	}
}
