using System.Collections.Generic;
using System.Reflection;
using Sce.PlayStation.Core.Input;
using Xunit;
using Game.Framework;
using life_born;

namespace Game.Tests
{
	public class PlayTests
	{
		// Steering: straight on through the middle, or up and right into the rocks at the top.
		const string Straight = "0.5 0";
		const string IntoRocks = "0.5 0.8";

		/// <summary>
		/// A fresh program at the stage select.
		/// </summary>
		static GameHost Boot()
		{
			GameDataFile.ErrorFlag = false;
			var host = new GameHost();
			Assert.True(host.RunUntilState(GameStateType.MAIN_MENU), host.Output.ToString());
			host.RunInput("wait 30", "press Enter", "wait 30");
			Assert.Equal(GameStateType.STAGE_SELECT, host.State);
			return host;
		}

		/// <summary>
		/// A member of the (internal) PlayState, public or not.
		/// </summary>
		static object Play(GameHost host, string name)
		{
			object play = host.App.StateManager.GetState(GameStateType.PLAY);
			var p = play.GetType().GetProperty(name);
			if (p != null)
			{
				return p.GetValue(play);
			}
			return typeof(GameFrameworkApp).Assembly.GetType("life_born.PlayState").GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(play);
		}

		/// <summary>
		/// The input that starts a stage, then the steering until the stage ends.
		/// </summary>
		static GameStateType PlayStage(GameHost host, string start, string tilt)
		{
			host.RunInput(start);
			Assert.True(host.RunUntilState(GameStateType.PLAY));
			host.Input("wait 30", "press Enter", "tilt " + tilt + " 5000");
			host.RunUntil(() => host.State == GameStateType.RESULT || host.State == GameStateType.GAME_OVER);
			// Sounds asked for on entering start with the next frame.
			host.Frames(1);
			return host.State;
		}

		[Fact]
		public void StageOneIsClearedAndSavedThenNextAndRetry()
		{
			using (var host = Boot())
			{
				Assert.Equal(GameStateType.RESULT, PlayStage(host, "press Enter", Straight));
				int survivors = (int)Play(host, "CharaCount");
				Assert.True(survivors > 0);
				string output = host.Output.ToString();
				Assert.Contains("[audio] bgm play content/bgm/game.mp3", output);
				Assert.Contains("[audio] bgm play content/bgm/result.mp3", output);
				Assert.Contains("[audio] se play content/se/result.wav", output);
				Assert.Null(Play(host, "m_charaSprite"));
				Assert.Null(Play(host, "m_obstacleSprite"));
				// The file on disk holds the score, and stage 2 open.
				Assert.True(GameDataFile.Load());
				Assert.Equal((uint)survivors, GameDataFile.Data.StageScores[0].score);
				Assert.False(GameDataFile.Data.StageScores[1].IsLocked);
				Assert.True(GameDataFile.Data.StageScores[2].IsLocked);

				// NEXT plays stage 2; RETRY plays it again.
				Assert.Equal(GameStateType.RESULT, PlayStage(host, "press Enter", Straight));
				Assert.Equal(1, host.App.m_gameSequence.Stage);
				Assert.False(GameDataFile.Data.StageScores[2].IsLocked);
				host.RunInput("press Right", "wait 5", "press Enter");
				Assert.True(host.RunUntilState(GameStateType.PLAY));
				Assert.Equal(1, Play(host, "StageNumber"));
			}
		}

		[Fact]
		public void StageSteeredIntoRocksIsLostThenRetryAndSelect()
		{
			using (var host = Boot())
			{
				Assert.Equal(GameStateType.GAME_OVER, PlayStage(host, "press Enter", IntoRocks));
				Assert.Equal(0, Play(host, "CharaCount"));
				string output = host.Output.ToString();
				Assert.Contains("[audio] se play content/se/dead", output);
				Assert.Contains("[audio] bgm play content/bgm/over.mp3", output);

				Assert.Equal(GameStateType.GAME_OVER, PlayStage(host, "press Enter", IntoRocks));
				Assert.Equal(0, host.App.m_gameSequence.Stage);
				host.RunInput("press Right", "wait 5", "press Enter");
				Assert.True(host.RunUntilState(GameStateType.WAIT_SCREEN));
				Assert.True(host.RunUntilState(GameStateType.STAGE_SELECT));
			}
		}

		[Fact]
		public void LockedStageIsRefusedAndBackReturnsToTheMainMenu()
		{
			using (var host = Boot())
			{
				// Stage 2's button.
				host.RunInput("tap 320 190", "wait 30");
				Assert.Equal(GameStateType.STAGE_SELECT, host.State);
				Assert.Contains("[audio] se play content/se/cancel.wav", host.Output.ToString());
				// A held arrow repeats after 0.5 s, then every 0.1 s (each frame is 1/29.97 s).
				host.Input("hold 40 Right");
				var repeats = new List<int>();
				for (int i = 0; i < 40; i++)
				{
					host.Frames(1);
					if (InputManager.Instance.IsRepeat(GamePadButtons.Right))
					{
						repeats.Add(i);
					}
				}
				Assert.Equal(new[] { 0, 14, 17, 20, 23, 26, 29, 32, 35, 38 }, repeats);
				host.RunInput("press Back", "wait 30");
				Assert.Equal(GameStateType.MAIN_MENU, host.State);
			}
		}

		[Fact]
		public void NextPageShowsStageEleven()
		{
			using (var host = Boot())
			{
				for (int i = 0; i < GameDataFile.Data.StageScores.Count; i++)
				{
					GameDataFile.Data.UnlockStage(i);
				}
				// Back to the main menu and in again, so that the page is built with every stage open.
				host.RunInput("press Back", "wait 40", "press Enter", "wait 40");
				var input = new List<string>();
				for (int i = 0; i < 10; i++)
				{
					input.Add("press Right");
					input.Add("wait 8");
				}
				// The next arrow, then stage 11, the first on the second page.
				input.Add("press Enter");
				input.Add("wait 8");
				input.Add("press Enter");
				host.RunInput(input.ToArray());
				Assert.True(host.RunUntilState(GameStateType.PLAY));
				Assert.Equal(10, host.App.m_gameSequence.Stage);
			}
		}

		[Fact]
		public void LevelsLoadFromCsvXmlOrTheDefault()
		{
			using (var host = Boot())
			{
				host.RunInput("press Enter");
				Assert.True(host.RunUntilState(GameStateType.PLAY));
				// stage0.csv, stage4.xml, and no file: the default stage.
				foreach (int stage in new int[] { 0, 4, 99 })
				{
					host.App.m_gameSequence.Stage = stage;
					host.App.StateManager.ChangeState(GameStateType.PLAY);
					host.Frames(1);
					var data = ((StageManager)Play(host, "m_stageManager")).m_stageData;
					var charas = (CharaManager)typeof(GameFrameworkApp).Assembly.GetType("life_born.PlayManager").GetProperty("charaManager").GetValue(null);
					Assert.Equal(stage == 0 ? 1600 : stage == 4 ? 2200 : 0, data.Goal);
					Assert.Equal(stage == 0 ? 4 : stage == 4 ? 9 : 0, data.Obstacles.Count);
					Assert.Equal(stage == 4, data.PivotCenter);
					Assert.Equal(50, charas.CharaCount);
				}
			}
		}
	}
}
