/*
 * Tests how GameDataFile writes the game to /Documents/game.dat and reads it back. SaveScoredGame
 * resets the shared static Data and ErrorFlag, records a known score and saves it. The tests then
 * reload that file as saved, after editing its Base64 payload, or after replacing it with a
 * damaged file that a full boot has to load. All of them work on the same static Data and the same
 * file, so each one first sets up the state it needs.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using life_born;

namespace Game.Tests
{
	public class SaveTests
	{
		private const string SaveFile = "/Documents/game.dat";

		/// <summary>
		/// Saves a cleared game with stage 0 scored (40, 2 pearls) and stage 1 unlocked.
		/// </summary>
		private static void SaveScoredGame()
		{
			GameHost.Device();
			GameDataFile.ErrorFlag = false;
			// Clear drops whatever earlier tests left in the shared static Data, so the save holds
			// only the values set below.
			GameDataFile.Data.Clear();
			GameDataFile.Data.RegistScoreData(0, 40, 2);
			GameDataFile.Data.UnlockStage(1);
			GameDataFile.Data.Option.BgmOffFlag = true;
			Assert.False(GameDataFile.Save());		// true means it failed
		}

		[Fact]
		public void SaveAndLoadRoundTrip()
		{
			SaveScoredGame();
			// Clearing memory first means the asserts below can only pass if Load really restores
			// the values from disk.
			GameDataFile.Data.Clear();
			Assert.True(GameDataFile.Load());
			GameData data = GameDataFile.Data;
			Assert.Equal(40u, data.StageScores[0].score);
			Assert.Equal(2u, data.StageScores[0].pearl);
			Assert.True(data.StageScores[0].isExistRecord());
			Assert.False(data.StageScores[1].IsLocked);
			Assert.True(data.StageScores[2].IsLocked);
			Assert.Equal((int)Define.StageID.STAGE_MAX, data.StageScores.Count);
			Assert.True(data.Option.BgmOffFlag);
		}

		[Fact]
		public void AnEditedSaveFailsItsHashAndLoadsAsANewGame()
		{
			SaveScoredGame();
			string text = File.ReadAllText(SaveFile);
			// The saved game sits Base64-encoded inside the <d> element, and group 1 is that
			// encoded text.
			Match d = Regex.Match(text, "<d>(.*)</d>");
			string xml = Encoding.UTF8.GetString(Convert.FromBase64String(d.Groups[1].Value));
			Assert.Contains("<score>40</score>", xml);
			xml = xml.Replace("<score>40</score>", "<score>99</score>");
			// Only the payload is swapped, so the rest of the file stays as saved and disagrees
			// with the edited score.
			File.WriteAllText(SaveFile, text.Replace(d.Groups[1].Value, Convert.ToBase64String(Encoding.UTF8.GetBytes(xml))));

			// A failed Load returns false and leaves Data at its new-game defaults: score 0, stage
			// 1 locked and BGM on.
			Assert.False(GameDataFile.Load());
			Assert.Equal(0u, GameDataFile.Data.StageScores[0].score);
			Assert.True(GameDataFile.Data.StageScores[1].IsLocked);
			Assert.False(GameDataFile.Data.Option.BgmOffFlag);
		}

		[Fact]
		public void ADamagedSaveShowsTheLoadErrorAndIsNotOverwritten()
		{
			GameHost.Device();
			// A cut-off file whose <d> element never closes.
			File.WriteAllText(SaveFile, "<?xml version=\"1.0\"?><GameDataSave><d>PEdhbWVEYX");
			try
			{
				using (var host = new GameHost(false))
				{
					Assert.True(host.RunUntilState(GameStateType.MAIN_MENU), host.Output.ToString());
					Assert.True(host.App.m_errorState.ErrorExists());
					Assert.True(GameDataFile.ErrorFlag);
					host.RunInput("press Enter", "wait 30");
					Assert.False(host.App.m_errorState.ErrorExists());
					Assert.Equal(GameStateType.MAIN_MENU, host.State);
					// Neither the boot nor dismissing the error wrote over the damaged file.
					Assert.Equal("<?xml version=\"1.0\"?><GameDataSave><d>PEdhbWVEYX", File.ReadAllText(SaveFile));
				}
			}
			finally
			{
				// Reset even when an assert fails, because later tests share this static flag.
				GameDataFile.ErrorFlag = false;
			}
		}
	}
}
