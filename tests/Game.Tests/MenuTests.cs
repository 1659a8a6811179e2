/*
 * Drives the front-end menus through scripted pad and touch input on a booted GameHost, then
 * checks the state reached, the audio lines in the output, and the save file under /Documents.
 * Each test starts through Boot, which clears the static error flag and waits until the main menu
 * can take input. Tests that keep the save across two boots pass false so that the second boot
 * reads what the first one wrote. Tests that change process-wide state, such as the error flag, a
 * blocking directory or the culture, restore it in a finally block.
 */
using System.Globalization;
using System.IO;
using Xunit;
using life_born;

namespace Game.Tests
{
	public class MenuTests
	{
		const string Save = "/Documents/game.dat";
		// From the main menu: Down, Enter opens the options with the cursor on BACK.
		const string ToOptions = "press Down\nwait 5\npress Enter\nwait 40";

		/// <summary>
		/// Starts the program as a fresh process would (no error flag left) and lets the main menu's transition end.
		/// </summary>
		static GameHost Boot(bool removeSave = true)
		{
			// ErrorFlag is static, so a value left by an earlier test would change how the save is
			// handled.
			GameDataFile.ErrorFlag = false;
			var host = new GameHost(removeSave);
			Assert.True(host.RunUntilState(GameStateType.MAIN_MENU), host.Output.ToString());
			// These frames let the menu's opening transition finish so that the first input is not
			// lost.
			host.Frames(30);
			return host;
		}

		/// <summary>
		/// Each item can be reached by keys or by a tap at x 480: y 315 for stage select, 405 for
		/// options, 495 for credits.
		/// </summary>
		[Theory]
		[InlineData("press Enter", GameStateType.STAGE_SELECT)]
		[InlineData("tap 480 315", GameStateType.STAGE_SELECT)]
		[InlineData("press Down\nwait 5\npress Enter", GameStateType.OPTIONS)]
		[InlineData("press Down\nwait 5\npress Down\nwait 5\npress Enter", GameStateType.CREDITS)]
		[InlineData("tap 480 405", GameStateType.OPTIONS)]
		[InlineData("tap 480 495", GameStateType.CREDITS)]
		public void MainMenuSelectionReachesItsScreen(string input, GameStateType expected)
		{
			using (var host = Boot())
			{
				host.RunInput(input, "wait 30");
				Assert.Equal(expected, host.State);
				string output = host.Output.ToString();
				Assert.Contains("[audio] se play content/se/kettei.wav", output);
				// The cursor sound must play exactly when the input moves with Down; taps select
				// without it.
				Assert.Equal(input.Contains("Down"), output.Contains("[audio] se play content/se/menu-024.wav"));
			}
		}

		[Fact]
		public void OptionTogglesReachTheSoundAndAreKeptForTheNextStart()
		{
			using (var host = Boot())
			{
				// BGM OFF, then SE OFF (no enter sound any more); BACK below writes the save on entering the main menu.
				host.RunInput(ToOptions, "press Up", "wait 5", "press Enter", "wait 5", "press Up", "wait 5", "press Enter", "wait 5");
				Assert.False(GameFrameworkApp.Sound.m_bgmEnable);
				Assert.False(GameFrameworkApp.Sound.m_seEnable);
				// With BGM off, the playing track is muted rather than left at its volume.
				Assert.Equal(0f, GameFrameworkApp.Sound.CurrentBgmPlayer.Volume);
				host.RunInput("press Down", "wait 5", "press Down", "wait 5", "press Enter", "wait 40");
				Assert.Equal(GameStateType.MAIN_MENU, host.State);
			}
			// The save is kept, so this boot reads the options written when the first host
			// returned to the main menu.
			using (var host = Boot(false))
			{
				Assert.True(GameDataFile.Data.Option.BgmOffFlag && GameDataFile.Data.Option.SeOffFlag);
				Assert.False(GameFrameworkApp.Sound.m_bgmEnable || GameFrameworkApp.Sound.m_seEnable);
				// The title music starts at volume 0 because the loaded option has BGM off.
				Assert.Contains("[audio] bgm volume 0 content/bgm/start.mp3", host.Output.ToString());
			}
		}

		[Fact]
		public void EraseWithDeleteRemovesTheSaveAndClearsTheData()
		{
			using (var host = Boot())
			{
				// The data is changed first so that the erase has something to reset.
				GameDataFile.Data.UnlockStage(1);
				GameDataFile.Data.Option.SeOffFlag = true;
				Assert.False(GameDataFile.Save());
				// ERASE SAVE, Left to DELETE, Enter.
				host.RunInput(ToOptions, "press Up", "wait 5", "press Up", "wait 5", "press Up", "wait 5", "press Enter", "wait 5",
					"press Left", "wait 5", "press Enter", "wait 10");
				// DELETE removes the file at once and stays on the options screen.
				Assert.False(File.Exists(Save));
				Assert.Equal(GameStateType.OPTIONS, host.State);
				host.RunInput("press Enter", "wait 40");
				Assert.Equal(GameStateType.MAIN_MENU, host.State);
				// After the erase the data holds only its defaults: stage 0 open, stage 1 locked,
				// SE on, and the sound follows it.
				Assert.True(GameDataFile.Data.StageScores[1].IsLocked);
				Assert.False(GameDataFile.Data.StageScores[0].IsLocked);
				Assert.False(GameDataFile.Data.Option.SeOffFlag);
				Assert.True(GameFrameworkApp.Sound.m_seEnable);
			}
		}

		[Fact]
		public void EraseWithCancelLeavesTheSave()
		{
			using (var host = Boot())
			{
				// The file must come through byte for byte, even though BACK returns to the main
				// menu.
				byte[] before = File.ReadAllBytes(Save);
				// ERASE SAVE, Enter on CANCEL (the dialog's first cursor), then BACK.
				host.RunInput(ToOptions, "press Up", "wait 5", "press Up", "wait 5", "press Up", "wait 5", "press Enter", "wait 5",
					"press Enter", "wait 10");
				Assert.Equal(GameStateType.OPTIONS, host.State);
				// Three Downs move from ERASE SAVE back to BACK.
				host.RunInput("press Down", "wait 5", "press Down", "wait 5", "press Down", "wait 5", "press Enter", "wait 40");
				Assert.Equal(GameStateType.MAIN_MENU, host.State);
				Assert.Equal(before, File.ReadAllBytes(Save));
			}
		}

		[Theory]
		[InlineData("press Enter")]
		[InlineData("press Back")]
		[InlineData("tap 480 492")]
		public void CreditsShowTheirTableAndBackReturns(string back)
		{
			// The table is loaded on its own first; its first row has an empty role.
			var table = new CreditsTable();
			table.Load("/Application/content/data/Credits");
			Assert.True(table.Size > 1);
			Assert.Equal(XmlTable<Credits>._EMPTY_STRING, table.GetData(0).Role);
			using (var host = Boot())
			{
				host.RunInput("press Down", "wait 5", "press Down", "wait 5", "press Enter", "wait 40");
				Assert.Equal(GameStateType.CREDITS, host.State);
				host.RunInput(back, "wait 40");
				Assert.Equal(GameStateType.MAIN_MENU, host.State);
			}
		}

		[Fact]
		public void DamagedSaveHoldsOnLoadErrorUntilOkAndIsNotWritten()
		{
			// The first boot only writes a fresh save to be damaged.
			using (Boot())
			{
			}
			// Change one character of the data so that its hash no longer matches.
			string text = File.ReadAllText(Save);
			// The character 100 places after the start of "<d>" is flipped between A and B, so it
			// always changes.
			int at = text.IndexOf("<d>") + 100;
			byte[] bad = System.Text.Encoding.UTF8.GetBytes(text.Substring(0, at) + (text[at] == 'A' ? 'B' : 'A') + text.Substring(at + 1));
			File.WriteAllBytes(Save, bad);
			try
			{
				using (var host = Boot(false))
				{
					Assert.True(host.App.m_errorState.ErrorExists());
					// While the load error shows, Down is ignored and plays no cursor sound; only
					// Enter dismisses it.
					host.RunInput("press Down", "wait 5");
					Assert.True(host.App.m_errorState.ErrorExists());
					Assert.DoesNotContain("[audio] se play content/se/menu-024.wav", host.Output.ToString());
					host.RunInput("press Enter", "wait 5");
					Assert.False(host.App.m_errorState.ErrorExists());
					// After OK the flag stays set, and that keeps the damaged file from being
					// overwritten later.
					Assert.True(GameDataFile.ErrorFlag);
					// An option changed and the main menu entered again: nothing is written.
					host.RunInput(ToOptions, "press Up", "wait 5", "press Enter", "wait 5", "press Down", "wait 5", "press Enter", "wait 40");
					Assert.Equal(GameStateType.MAIN_MENU, host.State);
					Assert.Equal(bad, File.ReadAllBytes(Save));
				}
			}
			finally
			{
				// The flag is cleared here so that a failed assertion does not leave it set for
				// other tests.
				GameDataFile.ErrorFlag = false;
			}
		}

		[Fact]
		public void UnwritableSaveShowsSaveErrorUntilOk()
		{
			GameHost.Device();
			// A directory in game.tmp's place makes writing the save fail; Boot(false) keeps
			// Device from trying to delete it.
			Directory.CreateDirectory("/Documents/game.tmp");
			try
			{
				using (var host = Boot(false))
				{
					Assert.True(host.App.m_errorState.ErrorExists());
					host.RunInput("press Enter", "wait 5");
					Assert.False(host.App.m_errorState.ErrorExists());
					// Device removed the save earlier and the write failed, so no file is left.
					Assert.False(File.Exists(Save));
				}
			}
			finally
			{
				Directory.Delete("/Documents/game.tmp");
			}
		}

		[Theory]
		[InlineData("en-US")]
		[InlineData("ja-JP")]
		public void EveryCommonMessageExistsInEachLanguage(string culture)
		{
			// The culture is process-wide, so it is restored in finally.
			var keep = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo(culture);
			try
			{
				// Every message type needs non-empty text under both cultures.
				foreach (CommonMessageData.MessageType type in System.Enum.GetValues(typeof(CommonMessageData.MessageType)))
				{
					Assert.NotEqual("", CommonMessageData.Get(type));
				}
			}
			finally
			{
				CultureInfo.CurrentCulture = keep;
			}
		}
	}
}
