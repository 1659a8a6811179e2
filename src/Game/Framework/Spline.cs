/*
 * Evaluates cubic Hermite curves for floats and Vector2 values. The U methods take a normalized
 * parameter u with endpoint values p0 and p1 and tangents v0 and v1. The time-based wrappers map t
 * in [t0, t1] onto u and multiply the tangents by the interval length so they can be given per
 * unit of time. When the interval is empty or reversed, the wrappers return the start value or
 * start tangent.
 */
using Sce.PlayStation.Core;

namespace Game.Framework
{
	public static class Spline
    {
        // 半径のコントロールポイント計算
        public static float CalcFloatU( float u, float p0, float p1, float v0, float v1 )
        {
			// These are the Hermite basis weights. At u=0.5 they are 0.5, 0.5, 0.125 and -0.125,
			// so p0=0 and p1=10 with zero tangents give 5.
			var u2 = u*u;
			var u3 = u2*u;
			var result = p0 * ( 2.0f*u3 - 3.0f*u2 + 1.0f ) ;
			result += p1 * ( -2.0f*u3 + 3.0f*u2 );
			result += v0 * ( u3 - 2.0f*u2 + u );
			result += v1 * ( u3 - u2 );
			return result;
		}

        // 時間を使った計算
        public static float CalcFloat( float t, float t0, float t1, float p0, float p1, float v0, float v1 )
        {
			if ( t0 < t1 )
			{
				var dt = t1 - t0;
				// u is not clamped, so a t outside [t0, t1] extrapolates the cubic beyond its
				// endpoints.
				var u = ( t - t0 ) / dt;
				return CalcFloatU( u, p0, p1, v0 * dt, v1 * dt );
			}
			return p0;
		}

        // 半径のコントロールポイントの接線計算
        public static float CalcTangentFloatU( float u, float p0, float p1, float v0, float v1 )
        {
			var u2 = u*u;
			// Each weight is the derivative in u of the matching basis weight in CalcFloatU, so
			// the result is the slope per unit of u.
			var result = p0 * ( 6.0f*u2 - 6.0f*u ) ;
			result += p1 * ( -6.0f*u2 + 6.0f*u );
			result += v0 * ( 3.0f*u2 - 4.0f*u + 1.0f );
			result += v1 * ( 3.0f*u2 - 2.0f*u );
			return result;
		}

       // 時間を使った計算
        public static float CalcTangentFloat( float t, float t0, float t1, float p0, float p1, float v0, float v1 )
        {
			if ( t0 < t1 )
			{
				var dt = t1 - t0;
				var u = ( t - t0 ) / dt;
				var result = CalcTangentFloatU( u, p0, p1, v0 * dt, v1 * dt );
				// Dividing by dt turns the slope per unit of u back into a slope per unit of time,
				// which undoes the dt scaling applied to the tangents.
				return result / dt;
			}
			return v0;
		}

        // 位置のコントロールポイント計算
        public static Vector2 CalcVecto2U( float u, Vector2 p0, Vector2 p1, Vector2 v0, Vector2 v1 )
        {
			var u2 = u*u;
			var u3 = u2*u;
			var result = p0 * ( 2.0f*u3 - 3.0f*u2 + 1.0f ) ;
			result += p1 * ( -2.0f*u3 + 3.0f*u2 );
			result += v0 * ( u3 - 2.0f*u2 + u );
			result += v1 * ( u3 - u2 );
			return result;
		}

        // 時間を使った計算
        public static Vector2 CalcVecto2( float t, float t0, float t1, Vector2 p0, Vector2 p1, Vector2 v0, Vector2 v1 )
        {
			if ( t0 < t1 )
			{
				var dt = t1 - t0;
				var u = ( t - t0 ) / dt;
				return CalcVecto2U( u, p0, p1, v0 * dt, v1 * dt );
			}
			return p0;
		}
	}
}
