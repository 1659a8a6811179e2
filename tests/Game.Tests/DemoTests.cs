/*
 * Checks the attract demo end to end: it boots, leaves the main menu idle until demo play starts
 * on stage index 1 with the game music, checks through reflection that the leading character has
 * moved along the demo path, and then checks that Enter returns to the main menu with the music
 * switched back.
 */
using System.Reflection;
using Sce.PlayStation.Core;
using Xunit;
using life_born;

namespace Game.Tests
{
	public class DemoTests
	{
		[Fact]
		public void IdleMenuPlaysTheDemoAlongThePathAndEnterReturnsToTheMenu()
		{
			// ErrorFlag is static and can be left set by an earlier test in the same process.
			GameDataFile.ErrorFlag = false;
			using (var host = new GameHost())
			{
				Assert.True(host.RunUntilState(GameStateType.MAIN_MENU), host.Output.ToString());
				// 45 s with no input: stage 2 in demo mode, through the wait screen.
				Assert.True(host.RunUntilState(GameStateType.DEMO_PLAY), host.Output.ToString());
				Assert.True(host.App.m_gameSequence.IsDemoMode);
				Assert.Equal(1, host.App.m_gameSequence.Stage);
				Assert.Contains("[audio] bgm play content/bgm/game.mp3", host.Output.ToString());

				// About 9 s on: the leader has left (60, 272) for the path's second leg, down toward (600, 420).
				host.Frames(300);
				// The leader is private, so it is read through PlayManager's static charaManager
				// property and its m_center_chr field.
				var charaManager = typeof(GameFrameworkApp).Assembly.GetType("life_born.PlayManager")
					.GetProperty("charaManager", BindingFlags.Public | BindingFlags.Static).GetValue(null);
				var leader = (CenterChara)charaManager.GetType()
					.GetField("m_center_chr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(charaManager);
				Vector2 pos = leader.Position.Xy;
				Assert.True(pos.X > 300 && pos.X < 600 && pos.Y > 300, pos.X + ", " + pos.Y);

				// Only output written after this point is checked, so the game music started
				// earlier does not satisfy the stop and play checks.
				int before = host.Output.ToString().Length;
				host.Input("press Enter");
				Assert.True(host.RunUntilState(GameStateType.MAIN_MENU), host.Output.ToString());
				host.Frames(30);
				string after = host.Output.ToString().Substring(before);
				Assert.Contains("[audio] bgm stop content/bgm/game.mp3", after);
				Assert.Contains("[audio] bgm play content/bgm/start.mp3", after);
			}
		}
	}
}
