/*
 * Keeps one System.Random per Type, so draws made under COMMON leave the GAME sequence untouched.
 * All static helpers go through the shared Instance.
 */
using System;

namespace Prj
{
	/// <summary>
	/// 乱数管理クラス
	/// </summary>
	public class Rand
	{
		/// <summary>
		/// 乱数の種別
		/// </summary>
		public enum Type
		{
			COMMON,
			GAME,
			MAX
		};

		/// <summary>
		/// MAX is not a stream; it is the array length.
		/// </summary>
		public System.Random[] m_random = new System.Random[(int)Type.MAX];

		public static Rand Instance = new Rand();

		public Rand()
		{
			// Seeds are consecutive tick counts, so each stream gets a different seed even when
			// created in the same tick.
			int time = System.Environment.TickCount;
			for (int i = 0; i < m_random.Length; ++i)
			{
				// 個別の種で初期化すること
				m_random[i] = new System.Random(time++);
			}
		}

		// intへのキャストは個別でもの中でしていただく。
		public static double Math_random(Rand.Type t = Type.COMMON)
		{
			return Instance.m_random[(int)t].NextDouble();
		}
		
		/// <summary>
		/// Random_Range ランダムな指定範囲を生成する。
		// 引数：0-range
		// 返り値：float
		/// </summary>
		public static float Random_Range(float range, Rand.Type t = Type.COMMON)
		{
			// Result lies in [0, range).
			return (float)Rand.Math_random(t) * range;
		}

		/// <summary>
		/// Random_Range ランダムな指定範囲を生成する。
		// 引数：min-max
		// 返り値：float
		/// </summary>
		public static float Random_Range(float min, float max, Rand.Type t = Type.COMMON)
		{
			// Result lies in [min, max), e.g. (2,5) gives 2 + [0,3).
			return Random_Range(max-min, t) + min;
		}
		
		/// <summary>
		/// Random_value 0-1.0の範囲の値を出す。
		// 返り値：Floatの乱数
		/// </summary>
		public static float Random_value(Rand.Type t = Type.COMMON)
		{
			int rand = Instance.m_random[(int)t].Next();

			// Next() returns 0 to int.MaxValue-1, so dividing by int.MaxValue-1 can reach 1.0,
			// giving the inclusive range [0, 1].
			double random = (double)rand / (int.MaxValue - 1);
		
			return (float)random;
		}
		
		/// <summary>
		/// Random_IntValue ランダムな範囲Int値を出す
		/// </summary>
		public static int Random_Int(int min, int max, Rand.Type t = Type.COMMON)
		{
			// The +1 makes max inclusive, e.g. (1,6) returns 1 through 6.
			return Instance.m_random[(int)t].Next(min, max + 1);
		}
		/// <summary>
		/// The default stops max+1 from overflowing. The result lies in 0 to max inclusive.
		/// </summary>
		public static int Random_Int(int max = int.MaxValue - 1, Rand.Type t = Type.COMMON)
		{
			return Instance.m_random[(int)t].Next(max + 1);
		}
	}
}
