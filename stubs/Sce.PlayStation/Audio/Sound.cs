// Stands in for the device runtime's audio API (Sce.PlayStation.Core.Audio): nothing is heard,
// each start, stop and change is written to standard output as an "[audio] ..." line.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus
	{
		Stopped,
		Playing,
	}

	public class Sound : IDisposable
	{
		internal string m_path;
		internal double m_length;

		public Sound(string filename) : this(AudioLog.Read(filename))
		{
			m_path = AudioLog.Name(filename);
		}

		public Sound(byte[] fileImage)
		{
			m_length = WavLength(fileImage);
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer(this);
		}

		public void Dispose()
		{
		}

		/// Seconds of a WAV image from its RIFF header (data chunk size / byte rate); 0 when the header is bad.
		private static double WavLength(byte[] d)
		{
			if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE")
				return 0;
			long rate = 0;
			for (long i = 12; i + 8 <= d.Length; i += 8 + ((BitConverter.ToUInt32(d, (int)i + 4) + 1L) & ~1L))
			{
				string id = Encoding.ASCII.GetString(d, (int)i, 4);
				if (id == "fmt " && i + 20 <= d.Length)
					rate = BitConverter.ToUInt32(d, (int)i + 16);
				else if (id == "data")
					return rate > 0 ? (double)BitConverter.ToUInt32(d, (int)i + 4) / rate : 0;
			}
			return 0;
		}
	}

	public class SoundPlayer : IDisposable
	{
		private Sound m_sound;
		private Stopwatch m_clock = new Stopwatch();
		private bool m_playing;
		private float m_volume = 1.0f;
		private float m_rate = 1.0f;

		internal SoundPlayer(Sound sound)
		{
			m_sound = sound;
		}

		public bool Loop { get; set; }

		/// Playing from Play until Stop, or until the WAV's length has passed unless it loops.
		public SoundStatus Status
		{
			get
			{
				if (m_playing && !Loop && m_clock.Elapsed.TotalSeconds >= m_sound.m_length)
					m_playing = false;
				return m_playing ? SoundStatus.Playing : SoundStatus.Stopped;
			}
		}

		public float Volume
		{
			get { return m_volume; }
			set { if (value != m_volume) AudioLog.Write("se volume " + AudioLog.Num(value), m_sound.m_path); m_volume = value; }
		}

		public float PlaybackRate
		{
			get { return m_rate; }
			set { if (value != m_rate) AudioLog.Write("se rate " + AudioLog.Num(value), m_sound.m_path); m_rate = value; }
		}

		public void Play()
		{
			m_playing = true;
			m_clock.Restart();
			AudioLog.Write("se play", m_sound.m_path);
		}

		/// A stop is heard (and written) only while the sound plays.
		public void Stop()
		{
			if (Status == SoundStatus.Playing)
				AudioLog.Write("se stop", m_sound.m_path);
			m_playing = false;
		}

		public void Dispose()
		{
		}
	}

	/// The stand-in's output lines and file reading.
	internal static class AudioLog
	{
		internal static byte[] Read(string path)
		{
			if (!File.Exists(path))
				throw new FileNotFoundException("file not found", path);
			return File.ReadAllBytes(path);
		}

		/// The path as under /Application.
		internal static string Name(string path)
		{
			return path.StartsWith("/Application/") ? path.Substring(13) : path;
		}

		internal static string Num(float value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		internal static void Write(string what, string path)
		{
			Console.WriteLine(path == null ? "[audio] " + what : "[audio] " + what + " " + path);
		}
	}
}
