// Stands in for the device runtime's music API (Sce.PlayStation.Core.Audio): nothing is heard,
// each start, stop and change is written to standard output as an "[audio] bgm ..." line.
using System;

namespace Sce.PlayStation.Core.Audio
{
	public enum BgmStatus
	{
		Stopped,
		Playing,
		Paused,
	}

	public class Bgm : IDisposable
	{
		internal string m_path;

		public Bgm(string filename)
		{
			AudioLog.Read(filename);
			m_path = AudioLog.Name(filename);
		}

		public Bgm(byte[] fileImage)
		{
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer(this);
		}

		public void Dispose()
		{
		}
	}

	/// Playing from Play until Stop (or Pause).
	public class BgmPlayer : IDisposable
	{
		private Bgm m_bgm;
		private float m_volume = 1.0f;
		private float m_rate = 1.0f;

		internal BgmPlayer(Bgm bgm)
		{
			m_bgm = bgm;
		}

		public BgmStatus Status { get; private set; }

		public bool Loop { get; set; }

		public float Volume
		{
			get { return m_volume; }
			set { if (value != m_volume) AudioLog.Write("bgm volume " + AudioLog.Num(value), m_bgm.m_path); m_volume = value; }
		}

		public float PlaybackRate
		{
			get { return m_rate; }
			set { if (value != m_rate) AudioLog.Write("bgm rate " + AudioLog.Num(value), m_bgm.m_path); m_rate = value; }
		}

		public void Play()
		{
			Set(BgmStatus.Playing, "play");
		}

		/// A stop is heard (and written) only while the music plays or is paused.
		public void Stop()
		{
			if (Status != BgmStatus.Stopped)
				Set(BgmStatus.Stopped, "stop");
		}

		public void Pause()
		{
			Set(BgmStatus.Paused, "pause");
		}

		public void Resume()
		{
			Set(BgmStatus.Playing, "resume");
		}

		public void Dispose()
		{
		}

		private void Set(BgmStatus status, string what)
		{
			Status = status;
			AudioLog.Write("bgm " + what, m_bgm.m_path);
		}
	}
}
