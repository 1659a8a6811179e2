/*
 * Eases a value from start to end over a duration with the lerp it was made with.
 */
using System;

namespace GameUtil
{
	public class TweenControl<T>
	{
		private Func<T, T, float, T> m_lerp;
		private Func<float, float> m_ease;
		private T m_start;
		private T m_end;
		private float m_duration;
		private float m_time;

		public bool IsActive { get; private set; }
		public T CurrentValue { get; private set; }

		public TweenControl(Func<T, T, float, T> lerp)
		{
			m_lerp = lerp;
		}

		/// <summary>
		/// ease maps elapsed 0..1 to progress 0..1; null eases in and out.
		/// </summary>
		public void Start(T start, T end, float duration, Func<float, float> ease)
		{
			m_start = start;
			m_end = end;
			m_duration = duration;
			m_ease = ease;
			m_time = 0.0f;
			CurrentValue = start;
			IsActive = true;
		}

		public void Update(float delta)
		{
			if (!IsActive)
			{
				return;
			}
			m_time += delta;
			float t = (m_time >= m_duration) ? 1.0f : m_time / m_duration;
			float e = (m_ease != null) ? m_ease(t) : t * t * (3.0f - 2.0f * t);
			CurrentValue = m_lerp(m_start, m_end, e);
			if (t >= 1.0f)
			{
				IsActive = false;
			}
		}
	}
}
