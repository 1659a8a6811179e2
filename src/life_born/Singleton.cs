/*
 * Gives each derived type one shared instance, created lazily on the first read of Instance;
 * constructing any derived object also replaces the stored instance.
 */
using System;

namespace life_born
{
	public abstract class Singleton<T> where T : class, new()
	{
		private static T m_instance;

		protected Singleton()
		{
			m_instance = (object)this as T;
		}

		~Singleton()
		{
			if (m_instance == (object)this as T) {
				m_instance = default(T);
			}
		}

		public static T Instance
		{
			get
			{
				if (m_instance == null) {
					m_instance = Activator.CreateInstance<T>();
				}
				return m_instance;
			}
			protected set
			{
				m_instance = value;
			}
		}
	}
}
