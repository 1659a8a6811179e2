/*
 * One worker thread. Start hands it an action, waiting first if it is still running the previous
 * one; the last share of a split loop runs at once on the caller's thread instead. WaitAll blocks
 * until every worker is idle.
 */
using System;
using System.Threading;

namespace Game.Framework
{
	public class ThreadWorker : IDisposable
	{
		private Thread m_thread;
		private object m_sync = new object();
		private Action m_action;
		private bool m_busy;
		private bool m_quit;

		public ThreadWorker(ThreadPriority priority)
		{
			m_thread = new Thread(Loop);
			m_thread.Priority = priority;
			m_thread.IsBackground = true;
			m_thread.Start();
		}

		public void Start(Action action, bool last)
		{
			if (last)
			{
				action();
				return;
			}
			lock (m_sync)
			{
				while (m_busy)
				{
					Monitor.Wait(m_sync);
				}
				m_action = action;
				m_busy = true;
				Monitor.PulseAll(m_sync);
			}
		}

		public static void WaitAll(ThreadWorker[] workers)
		{
			foreach (var w in workers)
			{
				lock (w.m_sync)
				{
					while (w.m_busy)
					{
						Monitor.Wait(w.m_sync);
					}
				}
			}
		}

		/// <summary>
		/// Lets a running action finish, then ends the thread.
		/// </summary>
		public void Dispose()
		{
			lock (m_sync)
			{
				m_quit = true;
				Monitor.PulseAll(m_sync);
			}
			m_thread.Join();
		}

		private void Loop()
		{
			while (true)
			{
				Action action;
				lock (m_sync)
				{
					while (!m_busy && !m_quit)
					{
						Monitor.Wait(m_sync);
					}
					if (!m_busy)
					{
						return;
					}
					action = m_action;
				}
				action();
				lock (m_sync)
				{
					m_action = null;
					m_busy = false;
					Monitor.PulseAll(m_sync);
				}
			}
		}
	}
}
