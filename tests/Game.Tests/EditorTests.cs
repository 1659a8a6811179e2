using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using life_born;

namespace Game.Tests
{
	public class EditorTests
	{
		// Stage 1 (stage0.csv): four obstacles, goal at 1600. Taps on multiples of 15 and 17 map to exact pixels.
		// IWA_0 button, rocks at (240,170) and (405,306); weed button, weed at (600,136); DEL on the first rock's
		// middle (64x64); COLLI on the second; GOAL and Right for 30 frames.
		static readonly string[] Edits = { "tap 827 125", "wait 5", "tap 240 170", "wait 5", "tap 405 306", "wait 5",
			"tap 827 281", "wait 5", "tap 600 136", "wait 5", "tap 827 333", "wait 5", "tap 272 202", "wait 5",
			"tap 900 410", "wait 5", "tap 437 338", "wait 5", "tap 900 440", "wait 5", "hold 30 Right", "wait 5" };
		// PLAY/EDIT, SAVE/RESTART and EXIT buttons.
		const string Top = "tap 900 20", Second = "tap 900 50", Exit = "tap 900 520";
		const string Saved = "/Documents/stage0.xml", Tmp = "/Documents/tmpstg.xml";

		/// <summary>
		/// Boots, opens the stage select and confirms stage 1 with Select held, up to the editor.
		/// </summary>
		static GameHost Editor()
		{
			GameDataFile.ErrorFlag = false;
			var host = new GameHost();
			File.Delete(Saved);
			File.Delete(Tmp);
			Assert.True(host.RunUntilState(GameStateType.MAIN_MENU), host.Output.ToString());
			host.Frames(30);
			host.RunInput("press Enter", "wait 30");
			Assert.Equal(GameStateType.STAGE_SELECT, host.State);
			host.RunInput("hold 2 Select Enter");
			Assert.True(host.RunUntilState(GameStateType.FIELD_EDIT), host.Output.ToString());
			host.Frames(30);
			return host;
		}

		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// The stage data that the state (a PlayState) plays or edits.
		/// </summary>
		static StageData Stage(GameHost host)
		{
			return ((StageManager)Field(host.App.StateManager.CurrentGameState, "m_stageManager")).m_stageData;
		}

		/// <summary>
		/// The edits above, as a stage holds them.
		/// </summary>
		static void AssertEdited(StageData stage)
		{
			Assert.Equal(1630, stage.Goal);
			Assert.Equal(6, stage.Obstacles.Count);
			var weed = Assert.IsType<ObstacleWeedData>(stage.Obstacles.Single(o => o.Type == StageObjType.OB_WEED));
			Assert.Equal(new float[] { 136, 176, 216, 256, 296, 336 }, weed.Particles.Select(p => p.PositionY));
			Assert.All(weed.Particles, p => Assert.Equal(600, p.PositionX));
			var rock = stage.Obstacles.Single(o => o.Type == StageObjType.OB_IWA_0);
			Assert.Equal(new[] { 405, 306 }, new[] { rock.PositionX, rock.PositionY });
			Assert.False(rock.CollisionFlag);
			Assert.Equal(4, stage.Obstacles.Count(o => o.CollisionFlag && o.Type != StageObjType.OB_IWA_0));
		}

		[Fact]
		public void ConfirmingAStageWithSelectHeldOpensTheEditorWithItsGrid()
		{
			using (var host = Editor())
			{
				Assert.True(host.App.m_gameSequence.IsEditMode);
				Assert.Equal(0, host.App.m_gameSequence.Stage);
				Assert.Contains("[audio] bgm play content/bgm/game.mp3", host.Output.ToString());
				Assert.Equal(4, Stage(host).Obstacles.Count);
				// The grid: 26 vertical, 15 horizontal and the two red lines at y 0 and 544.
				var lines = host.App.m_lineBuffer;
				lines.Clear();
				host.App.StateManager.CurrentGameState.GetType().GetMethod("DrawEdit2D").Invoke(host.App.StateManager.CurrentGameState, new object[] { host.App.Camera });
				Assert.Equal(43, Field(lines, "m_lineCount"));
				// Halfway through a swipe to the left, the gesture's direction is (-1, 0).
				host.Input("swipe 600 300 300 300 10");
				host.Frames(5);
				ITouchGesture gesture = TouchFactory.get_touch().getTouchGesture();
				Assert.Equal(new Sce.PlayStation.Core.Vector2(-1, 0), gesture.GetType().GetMethod("getSwipeDir").Invoke(gesture, null));
			}
		}

		[Fact]
		public void EditsAreSavedToTheStageFile()
		{
			using (var host = Editor())
			{
				host.RunInput(Edits);
				host.RunInput(Second, "wait 5");
				Assert.Equal(GameStateType.FIELD_EDIT, host.State);
				AssertEdited(StageDataFile.Load(Saved));
				// The moved goal is drawn and bounded at 1630 too.
				GoalObject goal = ((StageManager)Field(host.App.StateManager.CurrentGameState, "m_stageManager")).m_goal;
				var sprite = (Game.Framework.SimpleSprite)Field(goal, "m_goalSpr");
				Assert.Equal(1630f, sprite.Position.X);
				Assert.Equal(1630f, ((Game.Framework.SimpleSprite)Field(goal, "m_shoreSpr")).Position.X);
				Assert.Equal(1630f - sprite.Width / 2, goal.Bound.min);
			}
		}

		[Fact]
		public void PlayTestsTheTemporaryStageAndEditReturnsToIt()
		{
			using (var host = Editor())
			{
				host.RunInput(Edits);
				int music = host.Output.ToString().Split("bgm play content/bgm/game.mp3").Length;
				host.RunInput(Top, "wait 40");
				Assert.Equal(GameStateType.FIELD_EDIT_PLAY, host.State);
				AssertEdited(StageDataFile.Load(Tmp));
				AssertEdited(Stage(host));
				Assert.Equal(music + 1, host.Output.ToString().Split("bgm play content/bgm/game.mp3").Length);
				// RESTART enters the play-test again.
				host.RunInput(Second, "wait 40");
				Assert.Equal(GameStateType.FIELD_EDIT_PLAY, host.State);
				Assert.Equal(music + 2, host.Output.ToString().Split("bgm play content/bgm/game.mp3").Length);
				host.RunInput(Top, "wait 40");
				Assert.Equal(GameStateType.FIELD_EDIT, host.State);
				AssertEdited(Stage(host));
			}
		}

		[Fact]
		public void PlayTestReachingTheGoalShowsItsOwnResultAndRetryPlaysItAgain()
		{
			using (var host = Editor())
			{
				// GOAL moved from 1600 to 300, then PLAY and steered straight on.
				host.RunInput("tap 900 440", "wait 5", "hold 1300 Left", "wait 5", Top, "wait 40");
				Assert.Equal(300, Stage(host).Goal);
				host.Input("tilt 0.5 0 900");
				Assert.True(host.RunUntilState(GameStateType.RESULT), host.Output.ToString());
				object play = host.App.StateManager.GetState(GameStateType.FIELD_EDIT_PLAY);
				int survivors = (int)play.GetType().GetProperty("CharaCount").GetValue(play);
				Assert.True(survivors > 0);
				var texts = (string[])Field(host.App.StateManager.CurrentGameState, "m_texts");
				Assert.Equal(survivors + " / 50", texts[1]);
				// RETRY, the second button.
				host.RunInput("press Right", "wait 5", "press Enter", "wait 40");
				Assert.Equal(GameStateType.FIELD_EDIT_PLAY, host.State);
				Assert.Equal(300, Stage(host).Goal);
			}
		}

		[Fact]
		public void ExitWritesTheTemporaryStageAndReturnsToTheStageSelect()
		{
			using (var host = Editor())
			{
				host.RunInput(Edits);
				host.RunInput(Exit, "wait 5");
				Assert.True(host.RunUntilState(GameStateType.STAGE_SELECT), host.Output.ToString());
				AssertEdited(StageDataFile.Load(Tmp));
				Assert.False(File.Exists(Saved));
			}
		}
	}
}
