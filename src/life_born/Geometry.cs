using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace life_born
{
	/**
	* Simple 1-dimensional axis-aligned bounding box
	*/
	public struct AABB1 {
		/// <summary>
		/// The min bound
		/// </summary>
		public float min;

		/// <summary>
		/// The max bound
		/// </summary>
		public float max;

		/**
		* Constructor. Sets the bounds to the provided values
		*
		* @param in_min the minimum bound
		* @param in_max the maximum bound
		*/
		public AABB1(float in_min, float in_max) {
			min = in_min;
			max = in_max;
		}
	} // public AABB1

	public class CollisionSphere : CollisionBase
	{
		public Vector2		m_p;					///原点からの変位

		private float		m_radius;				///半径
		private float		m_radiusSq;				///半径の2乗

		/**
	     * 半径の設定
	     */
	    public float Radius {
	        get { return m_radius; }
	        set { m_radius = value; m_radiusSq = m_radius * m_radius; }
	    }

		public CollisionSphere()
			: base(false, null)
		{
			m_p = Vector2.Zero;
			Radius = 0.0f;
		}

		public CollisionSphere(Vector2 p, float r, bool in_enable, Collidable in_owner = null)
			: base(in_enable, in_owner)
		{
			m_p = p;
			Radius = r;

			//AABBの更新(STEP 3)
			this.m_Bound.c = this.m_p;
			this.m_Bound.r.X = this.Radius;
			this.m_Bound.r.Y = this.Radius;
		}
		public void SetPos(Vector2 p)
		{
			m_p = p;

			//AABBの更新(STEP 3)
			this.m_Bound.c = this.m_p;
		}

		public void SetRadius(float r)
		{
			this.Radius = r;

			//AABBの更新(STEP 3)
			this.m_Bound.r.X = this.Radius;
			this.m_Bound.r.Y = this.Radius;
		}

		public override bool TestColliding(CollisionSphere one)
		{
			float csq = one.Radius + this.Radius;
			csq *= csq;
			float distSq = Vector2.DistanceSquared(one.m_p, this.m_p);
			return distSq <= csq;
		}

		public override bool TestColliding( Vector2 p ) {
			float distSq = Vector2.DistanceSquared( p, this.m_p );
			return distSq <= this.m_radiusSq;
		}

		public void DebugDraw(Game.Framework.LineBuffer lb)
		{
		}

	} // public class CollisionSphere
}
