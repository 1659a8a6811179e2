// Stands in for the device's input hardware: SystemEvents.CheckEvents takes one frame of pad,
// touch and motion data from an input script, one command a line (# starts a comment):
// wait N, press B..., hold N B..., tap X Y, swipe X1 Y1 X2 Y2 N, tilt X Y N, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Sce.PlayStation.Core.Input
{
	internal static class InputScript
	{
		internal static GamePadData Pad;
		internal static List<TouchData> Touches = new List<TouchData>();
		internal static MotionData Sensor;
		internal static bool Ended;

		private static TextReader s_reader = Console.In;
		private static bool s_exitAtEnd = true;
		private static Queue<Frame> s_frames = new Queue<Frame>();

		private struct Frame
		{
			public GamePadButtons Buttons;
			public TouchStatus Status;
			public float X, Y, TiltX, TiltY;
		}

		internal static void SetInput(TextReader reader, bool exitAtEnd)
		{
			s_reader = reader;
			s_exitAtEnd = exitAtEnd;
			s_frames.Clear();
			Ended = false;
		}

		/// Takes the next frame, reading lines only when the queued frames are used up.
		internal static void NextFrame()
		{
			while (s_frames.Count == 0 && !Ended)
				ReadCommand();
			Frame f = s_frames.Count > 0 ? s_frames.Dequeue() : new Frame();
			GamePadButtons prev = Pad.Buttons;
			Pad = new GamePadData();
			Pad.Buttons = f.Buttons;
			Pad.ButtonsDown = f.Buttons & ~prev;
			Pad.ButtonsUp = prev & ~f.Buttons;
			Touches = new List<TouchData>();
			if (f.Status != TouchStatus.None)
				Touches.Add(new TouchData { Status = f.Status, X = f.X / 960.0f - 0.5f, Y = f.Y / 544.0f - 0.5f });
			Sensor.Acceleration = new Vector3(f.TiltX, f.TiltY, 0.0f);
		}

		private static void ReadCommand()
		{
			string line = s_reader.ReadLine();
			if (line == null)
				line = "quit";
			int hash = line.IndexOf('#');
			string[] w = (hash < 0 ? line : line.Substring(0, hash)).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				return;
			switch (w[0])
			{
			case "wait":
				Add(new Frame(), Count(w[1]));
				break;
			case "press":
				Add(new Frame { Buttons = Buttons(w, 1) }, 1);
				Add(new Frame(), 1);
				break;
			case "hold":
				Add(new Frame { Buttons = Buttons(w, 2) }, Count(w[1]));
				Add(new Frame(), 1);
				break;
			case "tap":
				Add(new Frame { Status = TouchStatus.Down, X = Num(w[1]), Y = Num(w[2]) }, 1);
				Add(new Frame { Status = TouchStatus.Up, X = Num(w[1]), Y = Num(w[2]) }, 1);
				break;
			case "swipe":
			{
				float x1 = Num(w[1]), y1 = Num(w[2]), x2 = Num(w[3]), y2 = Num(w[4]);
				int n = Count(w[5]);
				Add(new Frame { Status = TouchStatus.Down, X = x1, Y = y1 }, 1);
				for (int i = 1; i <= n; i++)
					Add(new Frame { Status = TouchStatus.Move, X = x1 + (x2 - x1) * i / n, Y = y1 + (y2 - y1) * i / n }, 1);
				Add(new Frame { Status = TouchStatus.Up, X = x2, Y = y2 }, 1);
				break;
			}
			case "tilt":
				Add(new Frame { TiltX = Num(w[1]), TiltY = Num(w[2]) }, Count(w[3]));
				break;
			case "quit":
				if (s_exitAtEnd)
				{
					Console.WriteLine("[host] end");
					System.Environment.Exit(0);
				}
				Ended = true;
				break;
			default:
				throw new FormatException("input: " + line);
			}
		}

		private static void Add(Frame f, int count)
		{
			for (int i = 0; i < count; i++)
				s_frames.Enqueue(f);
		}

		private static int Count(string s)
		{
			return int.Parse(s, CultureInfo.InvariantCulture);
		}

		private static float Num(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		/// Cross and Enter go together, as do Circle and Back (the button meaning is CrossIsEnter).
		private static GamePadButtons Buttons(string[] w, int start)
		{
			GamePadButtons b = 0;
			for (int i = start; i < w.Length; i++)
				b |= (GamePadButtons)Enum.Parse(typeof(GamePadButtons), w[i]);
			if ((b & (GamePadButtons.Cross | GamePadButtons.Enter)) != 0)
				b |= GamePadButtons.Cross | GamePadButtons.Enter;
			if ((b & (GamePadButtons.Circle | GamePadButtons.Back)) != 0)
				b |= GamePadButtons.Circle | GamePadButtons.Back;
			return b;
		}
	}
}
