// Stage objects, items, the tap and the pause menu, played through the states as the program joins them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using life_born;
using Sce.PlayStation.Core;

namespace Game.Tests
{
	public class StageObjectTests
	{
		/// <summary>
		/// Looked up by name, because the tests reach PlayManager only through reflection, and
		/// Charas reads its static charaManager property.
		/// </summary>
		static readonly Type PlayManagerType = typeof(GameFrameworkApp).Assembly.GetType("life_born.PlayManager");

		/// <summary>
		/// Walks the type and then each base type, because GetField does not return private fields
		/// declared on a base class. If no class in the chain has the field, it throws
		/// MissingFieldException.
		/// </summary>
		static T Field<T>(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (f != null)
				{
					return (T)f.GetValue(o);
				}
			}
			throw new MissingFieldException(name);
		}

		static CharaManager Charas
		{
			// Read again on each use with a null target, so it returns whatever manager the static
			// property holds after a restart.
			get { return (CharaManager)PlayManagerType.GetProperty("charaManager").GetValue(null); }
		}

		static List<Chara> Creatures
		{
			// Returns the manager's own list, so a change to a creature in it is a change in the
			// running game.
			get { return Field<List<Chara>>(Charas, "m_chara_list"); }
		}

		static object Play(GameHost host)
		{
			return host.App.StateManager.GetState(GameStateType.PLAY);
		}

		static List<ObstacleBase> Obstacles(GameHost host)
		{
			return Field<ObstacleManager>(Play(host), "m_obstacleManager").ObstaclesList;
		}

		static T Find<T>(GameHost host) where T : ObstacleBase
		{
			return Obstacles(host).OfType<T>().First();
		}

		[Fact]
		public void ItemsReleaseCreaturesTheStarGivesEightSecondsAndPearlsReachTheStageSelect()
		{
			using (var host = EnterStage(6))
			{
				// An offset into the output log. Since returns only the text written after it and
				// moves it forward, so each assert sees only the sounds of its own step.
				int from = host.Output.ToString().Length;
				int n = Charas.CharaCount;
				Send(Find<Item>(host).Position.Xy);
				host.Frames(2);
				// One item releases 12 creatures.
				Assert.Equal(n + 12, Charas.CharaCount);
				Assert.Contains("[audio] se play content/se/item3.wav", Since(host, ref from));

				Send(Find<ItemStar>(host).Position.Xy);
				host.Frames(2);
				string star = Since(host, ref from);
				Assert.Contains("[audio] se play content/se/item1.wav", star);
				Assert.Contains("[audio] bgm rate 1.25 content/bgm/game.mp3", star);
				Assert.All(Creatures, c => Assert.True(c.IsInvincible));
				// 8 s are 240 frames of the program's fixed step.
				host.Frames(230);
				Assert.All(Creatures, c => Assert.True(c.IsInvincible));
				Assert.DoesNotContain("bgm rate", Since(host, ref from));
				// That makes 242 frames since the pickup (2 + 230 + 10), past the 240-frame mark,
				// so invincibility ends and the BGM rate goes back to 1.
				host.Frames(10);
				Assert.DoesNotContain(Creatures, c => c.IsInvincible);
				Assert.Contains("[audio] bgm rate 1 content/bgm/game.mp3", Since(host, ref from));

				// Kept alive while the pearl scrolls into view.
				Charas.StartInvincible(100f);
				// RunUntil returns true once a pearl has entered the obstacle list.
				Assert.True(host.RunUntil(() => Obstacles(host).OfType<ItemPerl>().Any()));
				Send(Find<ItemPerl>(host).Position.Xy);
				host.Frames(2);
				Assert.Contains("[audio] se play content/se/item1.wav", Since(host, ref from));
				Assert.Equal(1, Play(host).GetType().GetProperty("PearlCount").GetValue(Play(host)));

				// Reaching the goal: the result keeps the pearl for the stage select.
				Field<StageManager>(Play(host), "m_stageManager").IsStageClear = true;
				Assert.True(host.RunUntilState(GameStateType.RESULT));
				Assert.Equal(1u, GameDataFile.Data.StageScores[6].pearl);
				// From the result screen, two Right presses and then Enter lead back to the stage
				// select, as the next assert checks.
				host.RunInput("wait 60", "press Right", "wait 10", "press Right", "wait 10", "press Enter");
				Assert.True(host.RunUntilState(GameStateType.STAGE_SELECT));
				object menu = Field<object>(host.App.StateManager.GetState(GameStateType.STAGE_SELECT), "m_menu");
				// The seventh stage button, index 6, belongs to the stage just cleared.
				MenuButtonStageSel button = Field<List<MenuButton>>(menu, "m_buttons").OfType<MenuButtonStageSel>().ElementAt(6);
				Assert.Equal(1, Field<int>(button, "pearl"));
			}
		}

		[Fact]
		public void TappingACreatureKillsItPushesTheOthersAndTheWeedsAndWaitsBeforeTheNextTap()
		{
			using (var host = EnterStage(4))
			{
				// Turns a world position into a tap. X is made screen-relative by subtracting the
				// camera's visible-area X, and Y is used as it is.
				Func<Chara, string> tap = c => string.Format("tap {0} {1}", (int)(c.Position.X - host.App.Camera.VisibleArea.X), (int)c.Position.Y);
				int from = host.Output.ToString().Length;
				int n = Charas.CharaCount;
				Vector2 at = Creatures.First(c => c.Position.X > 20).Position.Xy;
				// near is 20 to 80 units from the tap point, far enough not to be the one tapped
				// and close enough to feel the push.
				Chara near = Creatures.First(c => c.Position.Xy.Distance(at) > 20 && c.Position.Xy.Distance(at) < 80);
				host.RunInput(tap(Send(at)));
				Assert.Equal(n - 1, Charas.CharaCount);
				Assert.Contains("[audio] se play content/se/item2.wav", Since(host, ref from));
				// The part of near's acceleration along the unit vector pointing away from the tap
				// point is over 0.3, so it is pushed outward.
				Assert.True(Vector2.Dot(near.acceleration, (near.Position.Xy - at).Normalize()) > 0.3f);

				// A tap within 0.8 s (24 frames) does not count; the next one does.
				host.RunInput(tap(Send(at)), "wait 10");
				Assert.Equal(n - 1, Charas.CharaCount);
				// This brings the time since the counted tap past the 24-frame wait.
				host.RunInput("wait 15");
				// Beside the weed: the tap throws it aside.
				ObstacleWeed weed = Find<ObstacleWeed>(host);
				ParticleLink.ParticleData tip = Field<ParticleLink>(weed, "m_pl").particle[3];
				float tipX = tip.pos.X;
				// The creature is placed 60 units left of the weed tip and tapped, which kills it
				// and pushes the tip to the right.
				host.RunInput(tap(Send(tip.pos - new Vector2(60, 0))), "wait 3");
				Assert.Equal(n - 2, Charas.CharaCount);
				Assert.Contains("[audio] se play content/se/item2.wav", Since(host, ref from));
				Assert.True(tip.pos.X > tipX + 5);
			}
		}

		[Fact]
		public void PauseMenuResumesRestartsAndQuitsAndKeepsTheSoundToggles()
		{
			using (var host = EnterStage(6))
			{
				// Reads the private mode by its enum name, for example "PAUSE" or "GAME".
				Func<string> mode = () => Field<object>(Play(host), "m_playGameMode").ToString();
				int from = host.Output.ToString().Length;
				host.RunInput("press L", "wait 5");
				Assert.Equal("PAUSE", mode());
				Assert.Contains("[audio] se play content/se/pause.wav", Since(host, ref from));
				float camX = host.App.Camera.VisibleArea.X;
				host.Frames(30);
				// Thirty paused frames leave the camera where it was, so scrolling is held while
				// paused.
				Assert.Equal(camX, host.App.Camera.VisibleArea.X);
				host.RunInput("press L", "wait 5");
				Assert.Equal("GAME", mode());

				// The pause icon, then RESUME.
				host.RunInput("tap 920 30", "wait 5");
				Assert.Equal("PAUSE", mode());
				host.RunInput("press Enter", "wait 5");
				Assert.Equal("GAME", mode());

				// RESTART plays the stage again from its start.
				host.RunInput("press L", "wait 5", "press Down", "wait 5", "press Enter", "wait 60");
				Assert.Equal(GameStateType.PLAY, host.State);
				Assert.Equal("GAME", mode());
				Assert.Equal(0f, host.App.Camera.VisibleArea.X);
				Assert.Equal(50, Charas.CharaCount);

				// SE and BGM off, then QUIT through the wait screen to the stage select.
				host.RunInput("wait 80", "press L", "wait 5", "press Down", "wait 5", "press Down", "wait 5", "press Down", "wait 5", "press Enter",
					"wait 5", "press Down", "wait 5", "press Enter", "wait 5");
				Assert.False(GameFrameworkApp.Sound.m_seEnable);
				Assert.False(GameFrameworkApp.Sound.m_bgmEnable);
				// Two Ups from the last toggle reach QUIT.
				host.RunInput("press Up", "wait 5", "press Up", "wait 5", "press Enter");
				Assert.True(host.RunUntilState(GameStateType.WAIT_SCREEN));
				Assert.True(host.RunUntilState(GameStateType.STAGE_SELECT));
			}
			// This runs after the host is disposed and reads from disk, so it shows the toggles
			// were saved.
			Assert.True(GameDataFile.Load());
			Assert.True(GameDataFile.Data.Option.SeOffFlag);
			Assert.True(GameDataFile.Data.Option.BgmOffFlag);
		}

		[Fact]
		public void CoralsTakeTheCreaturesDeathAndBlowUpInAChainWhileRocksFollowTheirPaths()
		{
			using (var host = EnterStage(6))
			{
				int from = host.Output.ToString().Length;
				Obstacle rock = Obstacles(host).OfType<Obstacle>().First(o => o.m_objectType == StageObjType.OB_IWA_1);
				float y0 = rock.Position.Y;
				host.Frames(30);
				// Thirty frames later the rock's Y has changed, so it is moving along its path.
				Assert.NotEqual(y0, rock.Position.Y);

				Corpse coral = Find<Corpse>(host);
				// The creature is placed 40 units left of the coral. Two frames later the creature
				// is gone, the coral takes its StainColor, and the coral itself stays in the list.
				Chara c = Send(coral.Position.Xy - new Vector2(40, 0));
				host.Frames(2);
				Assert.DoesNotContain(c, Creatures);
				Assert.Equal(coral.m_spec.StainColor, Field<Game.Framework.SpriteB>(coral, "m_sprite").Color);
				Assert.Contains(coral, Obstacles(host));

				Assert.Equal(3, Obstacles(host).OfType<Bomb>().Count());
				Send(Find<Bomb>(host).Position.Xy);
				// One bomb set off, and five frames later none of the three is left, so the blast
				// spread to the rest.
				host.Frames(5);
				Assert.Empty(Obstacles(host).OfType<Bomb>());
				Assert.Contains("[audio] se play content/se/explosion.wav", Since(host, ref from));
			}
		}

		[Fact]
		public void ItemKindsReleaseTwelveOrTwentyAndPearlsStopAtThree()
		{
			using (var host = EnterStage(0))
			{
				int n = Charas.CharaCount;
				Charas.ItemSpawnRequest(new Vector3(300, 272, 0), 0, 0f);
				host.Frames(1);
				Assert.Equal(n + 12, Charas.CharaCount);
				Charas.ItemSpawnRequest(new Vector3(300, 272, 0), 1, 0f);
				host.Frames(1);
				// Kind 1 adds 20 more on top of kind 0's 12, which gives n + 32.
				Assert.Equal(n + 32, Charas.CharaCount);

				object play = Play(host);
				for (int i = 0; i < 4; i++)
				{
					play.GetType().GetMethod("GetPearl").Invoke(play, null);
				}
				// Four pickups, but the count stops at 3.
				Assert.Equal(3, play.GetType().GetProperty("PearlCount").GetValue(play));
			}
		}

		[Fact]
		public void ATapCountsOnlyWhileMoreThanOneCreatureLives()
		{
			using (var host = EnterStage(0))
			{
				foreach (Chara c in Creatures.Skip(1))
				{
					// Marking the creatures dead removes them on the next frame, which leaves one.
					c.IsDead = true;
				}
				host.Frames(1);
				Assert.Equal(1, Charas.CharaCount);
				int from = host.Output.ToString().Length;
				Chara last = Send(Creatures[0].Position.Xy);
				host.RunInput(string.Format("tap {0} {1}", (int)(last.Position.X - host.App.Camera.VisibleArea.X), (int)last.Position.Y), "wait 2");
				Assert.Equal(1, Charas.CharaCount);
				// A tap on the only creature left neither kills it nor plays the tap sound.
				Assert.DoesNotContain("item2.wav", Since(host, ref from));
			}
		}

		[Fact]
		public void WeedsKillOnTouch()
		{
			using (var host = EnterStage(4))
			{
				ObstacleWeed weed = Find<ObstacleWeed>(host);
				// A creature placed on one of the weed's particles dies within two frames.
				Chara c = Send(Field<ParticleLink>(weed, "m_pl").particle[2].pos);
				host.Frames(2);
				Assert.DoesNotContain(c, Creatures);
			}
		}

		[Fact]
		public void PivotsTurnTheirChildrenAroundThem()
		{
			using (var host = EnterStage(7))
			{
				Pivot pivot = Find<Pivot>(host);
				ObstacleBase child = pivot.m_child[0];
				float angle = pivot.LocalRotation;
				host.Frames(30);
				// Thirty frames at speed times one step of 1/29.97 s add up to this turn, checked
				// to 3 decimal places.
				Assert.Equal(pivot.m_refData.RotationSpeed * 30 * 0.033366702f, pivot.LocalRotation - angle, 3);
				// The child's world position is its local position rotated by the pivot's angle
				// and then moved to the pivot.
				Vector3 expected = (Matrix4.Translation(pivot.Position) * Matrix4.RotationZ(pivot.LocalRotation)).TransformPoint(child.LocalPosition);
				Assert.Equal(expected.X, child.Position.X, 2);
				Assert.Equal(expected.Y, child.Position.Y, 2);
				Assert.False(pivot.m_sphere.Enable);

				// A turning pivot on a turning pivot: the rock on the inner one follows both turns.
				var rock = new ObstacleData { Type = StageObjType.OB_IWA_0, localPositionX = 50 };
				var inner = new ObstacleData { Type = StageObjType.OB_PIVOT, RotationFlag = true, RotationSpeed = 1, localPositionX = 100,
					Children = new List<ObstacleData> { rock } };
				var outer = new ObstacleData { Type = StageObjType.OB_PIVOT, PositionX = 400, PositionY = 200, RotationFlag = true, RotationSpeed = 1,
					Children = new List<ObstacleData> { inner } };
				// Built outside the stage with no stage data. Two updates of 0.5 s at speed 1 turn
				// each pivot by 1 radian. The inner pivot ends at angle 1 around the outer one,
				// and the rock at 1 + 1 = 2, giving the cosines and sines below.
				ObstacleBase root = new ObstacleManager().SpawnBase(outer, null, true);
				root.Update(0.5f);
				root.Update(0.5f);
				Vector3 at = root.m_child[0].m_child[0].Position;
				Assert.Equal(400 + 100 * MathF.Cos(1) + 50 * MathF.Cos(2), at.X, 2);
				Assert.Equal(200 + 100 * MathF.Sin(1) + 50 * MathF.Sin(2), at.Y, 2);
			}
		}

		[Theory]
		[InlineData(PathMoveType.PING_PONG, 75f)]
		[InlineData(PathMoveType.REPEAT, 25f)]
		[InlineData(PathMoveType.CLAMP, 100f)]
		public void PathsPingPongRepeatOrClamp(PathMoveType mode, float x)
		{
			using (var host = EnterStage(0))
			{
				// A straight path from (0,100) to (100,100), 100 units long. At speed 100, five
				// updates of 0.25 s cover 125 units. PING_PONG goes to 100 and back 25 to 75,
				// REPEAT wraps to 25, and CLAMP stops at 100.
				var path = new life_born.Path { InstanceID = 1 };
				path.Nodes.Add(new PathNode { PositionX = 0, PositionY = 100 });
				path.Nodes.Add(new PathNode { PositionX = 100, PositionY = 100 });
				path.GenerateControlPoint();
				var stage = new StageData();
				stage.PathDict.Add(1, path);
				var data = new ObstacleData { Type = StageObjType.OB_IWA_0, PathID = 1, MoveType = mode, Speed = 100 };
				ObstacleBase rock = new ObstacleManager().SpawnBase(data, stage, true);
				// 1.25 path lengths.
				for (int i = 0; i < 5; i++)
				{
					rock.Update(0.25f);
				}
				Assert.Equal(x, rock.Position.X, 2);
				Assert.Equal(100f, rock.Position.Y, 2);
			}
		}

		[Fact]
		public void ABlastSetsOffOnlyTheBombsInReach()
		{
			using (var host = EnterStage(0))
			{
				var stage = new StageData { Goal = 3000, PivotCenter = true };
				foreach (int x in new[] { 300, 420, 700 })
				{
					stage.Obstacles.Add(new ObstacleData { Type = StageObjType.OB_SANGO_G, PositionX = x, PositionY = 100, CollisionFlag = true });
				}
				// Replaces the running stage with three bombs at x 300, 420 and 700.
				Field<StageManager>(Play(host), "m_stageManager").SetStageData(stage);
				int from = host.Output.ToString().Length;
				Send(new Vector2(300, 100));
				host.Frames(10);
				List<Bomb> left = Obstacles(host).OfType<Bomb>().ToList();
				Assert.Single(left);
				// The bombs at 300 and 420, 120 apart, both go off. The one at 700, 280 from the
				// nearest, stays.
				Assert.Equal(700f, left[0].Position.X);
				Assert.Contains("[audio] se play content/se/explosion.wav", Since(host, ref from));
			}
		}

		[Fact]
		public void XmlStagesTogetherHoldEveryKindAPathInEachModeAndARotatingPivot()
		{
			GameHost.Device();
			var kinds = new HashSet<StageObjType>();
			var modes = new HashSet<PathMoveType>();
			bool pivot = false;
			// Declared as null first so the lambda can call itself. Children are visited with no
			// stage, so path modes are counted only for top-level obstacles.
			Action<ObstacleData, StageData> visit = null;
			visit = (d, stage) =>
			{
				kinds.Add(d.Type);
				if (stage != null && stage.PathList.Any(p => p.InstanceID == d.PathID))
				{
					modes.Add(d.MoveType);
				}
				pivot |= d.Type == StageObjType.OB_PIVOT && d.RotationFlag && d.Children != null && d.Children.Count > 0;
				foreach (ObstacleData c in d.Children ?? new List<ObstacleData>())
				{
					visit(c, null);
				}
			};
			foreach (string file in Directory.GetFiles("/Application/content/level", "*.xml"))
			{
				StageData stage = StageDataFile.Load(file);
				Assert.True(stage.Goal > 0, file);
				foreach (ObstacleData d in stage.Obstacles)
				{
					visit(d, stage);
				}
			}
			// Across all XML levels, the kinds found must be every StageObjType value. Both sides
			// are sorted so their order does not matter.
			Assert.Equal(Enum.GetValues(typeof(StageObjType)).Cast<StageObjType>().OrderBy(t => t), kinds.OrderBy(t => t));
			Assert.Equal(3, modes.Count);
			Assert.True(pivot);
		}

		/// <summary>
		/// Boots with every stage unlocked, picks the stage on the stage select by tapping its button and
		/// waits out the opening.
		/// </summary>
		static GameHost EnterStage(int stage)
		{
			GameDataFile.ErrorFlag = false;
			var host = new GameHost();
			Assert.True(host.RunUntilState(GameStateType.MAIN_MENU), host.Output.ToString());
			host.Frames(30);
			for (int i = 0; i < (int)Define.StageID.STAGE_MAX; i++)
			{
				GameDataFile.Data.UnlockStage(i);
			}
			host.RunInput("press Enter", "wait 40");
			Assert.Equal(GameStateType.STAGE_SELECT, host.State);
			// Buttons sit five to a row, 160 apart from x 90 and 190 apart from y 110, and the tap
			// lands 70 and 80 inside the button. For stage 6 that is column 1, row 1, so the tap
			// is at 320, 380.
			host.RunInput(string.Format("tap {0} {1}", 90 + 160 * (stage % 5) + 70, 110 + 190 * (stage / 5) + 80));
			Assert.True(host.RunUntilState(GameStateType.PLAY));
			Assert.Equal(stage, host.App.m_gameSequence.Stage);
			// Waits until the private play state reads PLAY, so the opening has ended.
			Assert.True(host.RunUntil(() => Field<object>(Play(host), "m_playState").ToString() == "PLAY"));
			return host;
		}

		/// <summary>
		/// Puts a creature where the obstacle is, as steering there would.
		/// </summary>
		static Chara Send(Vector2 pos)
		{
			// Always moves the first creature in the list.
			Chara c = Creatures[0];
			c.Position.Xy = pos;
			c.velocity = Vector2.Zero;
			// Zeroing its motion keeps the creature's own momentum from carrying it away from pos.
			c.acceleration = Vector2.Zero;
			return c;
		}

		static string Since(GameHost host, ref int from)
		{
			string all = host.Output.ToString();
			string s = all.Substring(from);
			from = all.Length;
			return s;
		}
	}
}
