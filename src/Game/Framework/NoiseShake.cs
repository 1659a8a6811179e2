/*
 * Camera shake: Offset follows Perlin noise over time, scaled down as the remaining time runs out.
 */
using Sce.PlayStation.Core;

namespace Game.Framework
{
	public class NoiseShake
	{
		private const float AMPLITUDE = 12.0f;		// pixels at the start
		private const float FREQUENCY = 20.0f;		// noise cells per second
		private float m_duration;
		private float m_remain;
		private float m_time;

		public bool Enabled { get; private set; }
		public Vector2 Offset { get; private set; }

		public void Start(float seconds)
		{
			m_duration = seconds;
			m_remain = seconds;
			Enabled = true;
		}

		public void Update(float delta)
		{
			if (!Enabled)
			{
				return;
			}
			m_time += delta;
			m_remain -= delta;
			if (m_remain <= 0.0f)
			{
				Enabled = false;
				Offset = Vector2.Zero;
				return;
			}
			float t = m_time * FREQUENCY;
			float s = AMPLITUDE * m_remain / m_duration;
			Offset = new Vector2(Perlin.Fbm(new Vector2(t, 0.5f), 2) * s, Perlin.Fbm(new Vector2(0.5f, t + 64.0f), 2) * s);
		}
	}
}
