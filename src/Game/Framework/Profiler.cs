/*
 * Measures time spent in named code sections. Each Profiler registers itself in a global list, and
 * ProfileMarker starts it when created and stops it on Dispose at the end of a using block.
 * Elapsed seconds add up until AllUpdate sees a full second pass, then all profilers are cleared.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Prj.Utility;

namespace Game.Framework
{
	public struct ProfileMarker : IDisposable
	{
	    private Profiler m_profiler;

	    public ProfileMarker(Profiler profiler)
		{
	        m_profiler = profiler;
	        profiler.Start();
	    }

	    public void Dispose()
		{
	        m_profiler.Stop();
	    }
	}
	
	public class Profiler
	{
		public static List<Profiler> AllProfilers = new List<Profiler>();
		private static bool Active = false;
		private static double m_totalTime = 0.0;

		public static void SwitchActive(){ Active = !Active; }

		public static void AllUpdate(double dt)
		{
			m_totalTime += dt;
			if (m_totalTime >= 1.0) { //1秒経過
				foreach (var p in AllProfilers){ 
					p.Clear(); }
				m_totalTime = 0.0;
			}
		}

		public static void AllDraw(DebugString debstr)
		{
			if (Active) {
				foreach (var p in AllProfilers){ p.Draw(debstr, m_totalTime); }
			}
		}

		public Profiler(string name)
		{
			m_name = name;
			AllProfilers.Add(this);
			
		}

		public void Start()
		{
			m_stopwatch = Stopwatch.StartNew();
		}

		public void Stop()
		{
			// m_elapsed adds up across runs within the one-second window, while m_microseconds
			// holds only the latest run's ticks divided by ten.
			m_elapsed += m_stopwatch.Elapsed.TotalSeconds;
			m_microseconds = m_stopwatch.ElapsedTicks / 10;
		}

		public void Clear()
		{
			m_elapsed = 0.0;
		}

		public void Draw(DebugString debstr, double totalTime)
		{
			//0以外
			if (totalTime == 0.0) {totalTime = Double.MinValue;}
			// Shows elapsed time as a share of the time since the last reset, so 0.25 s over 0.5 s
			// prints 50.00%.
			debstr.WriteLine(String.Format("{0,-12} :{1,5:0.00}% {2}", m_name, m_elapsed*100.0 / totalTime, m_microseconds));
		}
		
		private string m_name;
		private double m_elapsed;
		private long m_microseconds;
		private Stopwatch m_stopwatch;
	}
}
