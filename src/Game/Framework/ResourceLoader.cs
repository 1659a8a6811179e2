/*
 * Loads a list of files under a root folder on the worker threads, each worker taking the next
 * request in turn. FinishLoading, called on the main thread, hands the finished ones to LoadAction
 * in request order. The extension picks the category; a file that fails to load gives null.
 */
using System;
using System.IO;
using System.Threading;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework
{
	public class ResourceLoader
	{
		/// <summary>
		/// Receives index, filename, param, category and the resource (null on failure).
		/// </summary>
		public Action<string, string, int, string, object> LoadAction;

		private string m_root;
		private ResourceRequest[] m_requests;
		private string[] m_categories;
		private object[] m_resources;
		private bool[] m_done;
		private int m_handed;

		public ResourceLoader(string root)
		{
			m_root = root;
		}

		public void StartLoading(ResourceRequest[] requests, ThreadWorker[] workers)
		{
			var categories = new string[requests.Length];
			var resources = new object[requests.Length];
			var done = new bool[requests.Length];
			for (int i = 0; i < requests.Length; ++i)
			{
				categories[i] = Category(requests[i].filename);
			}
			m_requests = requests;
			m_categories = categories;
			m_resources = resources;
			m_done = done;
			m_handed = 0;

			int next = -1;
			Action action = () =>
			{
				int i;
				while ((i = Interlocked.Increment(ref next)) < requests.Length)
				{
					object res = Load(m_root + requests[i].filename, categories[i]);
					lock (done)
					{
						resources[i] = res;
						done[i] = true;
						Monitor.PulseAll(done);
					}
				}
			};
			foreach (var w in workers)
			{
				w.Start(action, false);
			}
		}

		/// <summary>
		/// Returns true once every request has been handed over; wait blocks until then.
		/// </summary>
		public bool FinishLoading(bool wait)
		{
			while (m_handed < m_requests.Length)
			{
				int i = m_handed;
				object res;
				lock (m_done)
				{
					while (wait && !m_done[i])
					{
						Monitor.Wait(m_done);
					}
					if (!m_done[i])
					{
						return false;
					}
					res = m_resources[i];
					m_resources[i] = null;
				}
				m_handed++;
				LoadAction(m_requests[i].index, m_requests[i].filename, m_requests[i].param, m_categories[i], res);
			}
			return true;
		}

		private static string Category(string filename)
		{
			switch (Path.GetExtension(filename))
			{
			case ".png":	return "texture";
			case ".wav":	return "sound";
			case ".mp3":	return "bgm";
			case ".cgx":	return "shader";
			default:		return "dat";
			}
		}

		private static object Load(string path, string category)
		{
			try
			{
				switch (category)
				{
				case "texture":	return new Texture2D(path, false);
				case "sound":	return new Sound(path);
				case "bgm":		return new Bgm(path);
				case "shader":	return new ShaderProgram(path);
				default:		return File.ReadAllBytes(path);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
