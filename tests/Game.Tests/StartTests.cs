/*
 * A full boot reaches the main menu. Thirty frames later the log shows no "error", the start BGM
 * has played, and the save file exists on disk.
 */
using System.IO;
using Xunit;
using life_born;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void BootLoadsEverythingAndReachesTheMainMenu()
		{
			using (var host = new GameHost())
			{
				Assert.True(host.RunUntilState(GameStateType.MAIN_MENU), host.Output.ToString());
				host.Frames(30);
				string output = host.Output.ToString();
				Assert.DoesNotContain("error", output);
				Assert.Contains("[audio] bgm play content/bgm/start.mp3", output);
				Assert.True(File.Exists("/Documents/game.dat"));
			}
		}
	}
}
