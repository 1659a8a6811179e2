// Runs the program as AppMain.Main does, frame by frame, with a scripted input and its output kept.
using System;
using System.IO;
using Sce.PlayStation.Core.Environment;
using life_born;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class GameHost : IDisposable
	{
		public readonly GameFrameworkApp App;
		public readonly StringWriter Output = new StringWriter();
		private readonly TextWriter m_stdout = Console.Out;

		/// <summary>
		/// Links /Application to the checkout's Application folder and makes /Documents, as run.sh does;
		/// removeSave false keeps /Documents/game.dat from the last run.
		/// </summary>
		public static void Device(bool removeSave = true)
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(System.IO.Path.Combine(dir, "Game.sln")))
			{
				dir = System.IO.Path.GetDirectoryName(dir);
			}
			string app = System.IO.Path.Combine(dir, "Application");
			var link = new DirectoryInfo("/Application");
			if (link.LinkTarget != app)
			{
				if (link.Exists || link.LinkTarget != null)
				{
					link.Delete();
				}
				Directory.CreateSymbolicLink("/Application", app);
			}
			Directory.CreateDirectory("/Documents");
			if (removeSave)
			{
				File.Delete("/Documents/game.dat");
				File.Delete("/Documents/game.tmp");
			}
			System.Environment.SetEnvironmentVariable("FRAME_WAIT", "0");
		}

		public GameHost(bool removeSave = true)
		{
			Device(removeSave);
			Console.SetOut(Output);
			SystemEvents.SetInput(new StringReader(""), false);
			App = new GameFrameworkApp();
			App.Initialize();
		}

		public GameStateType State
		{
			get { return App.StateManager.CurrentState; }
		}

		public T GetState<T>(GameStateType type) where T : class
		{
			return App.StateManager.GetState(type) as T;
		}

		/// <summary>
		/// Replaces what is left of the input with these lines.
		/// </summary>
		public void Input(params string[] lines)
		{
			SystemEvents.SetInput(new StringReader(string.Join("\n", lines)), false);
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				SystemEvents.CheckEvents();
				App.Update();
				App.Render();
			}
		}

		/// <summary>
		/// Runs frames until the condition holds; false when it still doesn't after max frames or 30 seconds
		/// (loading runs on worker threads, so a frame count alone is no bound).
		/// </summary>
		public bool RunUntil(Func<bool> condition, int max = 100000)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 0; i < max && !condition() && clock.ElapsedMilliseconds < 30000; i++)
			{
				Frames(1);
			}
			return condition();
		}

		/// <summary>
		/// Runs frames until the input script is used up and the state has settled (no transition pending).
		/// </summary>
		public void RunInput(params string[] lines)
		{
			Input(lines);
			RunUntil(() => SystemEvents.InputEnded);
		}

		public bool RunUntilState(GameStateType type, int max = 100000)
		{
			return RunUntil(() => State == type, max);
		}

		public void Dispose()
		{
			App.Terminate();
			Console.SetOut(m_stdout);
		}
	}
}
