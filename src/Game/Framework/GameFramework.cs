/*
 * Base of the app. Run calls Initialize, then each frame CheckEvents, Update and Render, and
 * Terminate once the loop ends; on the device the system ends the process instead.
 */
using System;
using System.Diagnostics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Prj.Utility;

namespace Game.Framework
{
	public abstract class GameFramework : IDisposable
	{
		protected GraphicsContext graphics;
		public Stopwatch stopwatch;
		public DebugString debugString;
		private bool m_loop = true;

		public GraphicsContext Graphics
		{
			get { return graphics; }
		}

		public void Run(string[] args)
		{
			Initialize();
			while (m_loop)
			{
				SystemEvents.CheckEvents();
				Update();
				Render();
			}
			Terminate();
		}

		public abstract void Initialize();

		public void Initialize(int width, int height)
		{
			graphics = new GraphicsContext(width, height, PixelFormat.Rgba, PixelFormat.Depth16, MultiSampleMode.None);
			stopwatch = Stopwatch.StartNew();
			InputManager.Instance.Start();
			debugString = new DebugString(graphics);
		}

		public virtual void Terminate()
		{
			debugString.Dispose();
			debugString = null;
			stopwatch.Stop();
			graphics.Dispose();
			graphics = null;
		}

		public virtual void Update()
		{
			InputManager.Instance.Update();
		}

		public virtual void Render()
		{
			debugString.Render();
			debugString.Clear();
			graphics.SwapBuffers();
		}

		// Terminate has released everything already.
		public void Dispose()
		{
		}
	}
}
