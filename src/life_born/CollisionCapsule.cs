/*
 * Capsule collider: a segment from m_a to m_b widened by m_radius, tested against points and
 * circles by squared distance.
 */
using System.Diagnostics;
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born {
	   	
	public class CollisionCapsule : CollisionBase {
		public Vector2 m_a;
		public Vector2 m_b;
		public float m_radius;
		
		public 	CollisionCapsule():base(false, null, 0){
			m_a = Vector2.Zero;
			m_b = Vector2.Zero;
			m_radius = 0f;
		}

		public CollisionCapsule(Vector2 a, Vector2 b, float r, bool in_enable, Collidable in_owner,int in_colli_id) : base(in_enable, in_owner, in_colli_id) {
			m_radius = r;
			SetPos(a, b);
		}

		/// <summary>
		/// m_radius must be set first. Example: a (0,0), b (10,4) and radius 2 give centre (5,2)
		/// and half-extents (7,4).
		/// </summary>
		public void SetPos(Vector2 a, Vector2 b) {
			m_a = a;
			m_b = b;
			m_Bound.c=(m_a+m_b)/2f;
			m_Bound.r.X=FMath.Abs(m_a.X-m_Bound.c.X)+m_radius;
			m_Bound.r.Y=FMath.Abs(m_a.Y-m_Bound.c.Y)+m_radius;
		}

		public AABB1 GetAABB1() {
			float min=(FMath.Min(m_a.X, m_b.X)-m_radius);
			float max=(FMath.Max(m_a.X, m_b.X)+m_radius);
			return new AABB1(min, max);
		}
			
		//デバグ用描画
		[Conditional("DEBUG")]
		public void DebugDraw(LineBuffer lb) {
			lb.Add(new LineB(m_a, m_b));
		}
		
		public override bool TestColliding(CollisionSphere one) {
			float dist2 = SqDistPointSegment(m_a, m_b, one.m_p);
			float radius = (one.Radius + m_radius);
			return dist2 <= radius * radius;
		}
		
		public override bool TestColliding(Vector2 p) {
			float dist2 = SqDistPointSegment(m_a, m_b, p);
			float radius = m_radius;
			return dist2 <= radius * radius;
		}
		
		//a,bを線分とした場合に、線分と点cとの最短距離
		//※距離の２乗で返る
		private static float SqDistPointSegment(Vector2 a, Vector2 b, Vector2 c) {
			// e is the projection of c onto ab; e <= 0 means a is nearest, and e >= |ab|² means b
			// is. Example: a (0,0), b (10,0), c (4,3) gives e 40 and f 100, so 25 - 1600/100 = 9.
			// A zero-length segment returns at the first test, so f is never zero in the division.
			Vector2 ab = b - a;
			Vector2 ac = c - a;
			float e = Vector2.Dot(ac, ab);
			if (e <= 0f) return Vector2.Dot(ac, ac);
			float f = Vector2.Dot(ab, ab);
			if (e >= f) {
				Vector2 bc = c - b;
				return Vector2.Dot(bc, bc);
			}
			return Vector2.Dot(ac, ac) - e * e / f;
		}
	}
}
