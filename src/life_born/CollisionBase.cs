/*
 * Base for collision shapes: both hit tests report no hit unless a subclass overrides them, and
 * CalcSSBound copies the bounding box with its centre shifted by the given offset.
 */
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born {
	public class CollisionBase {
		public bool Enable { get; set; }
		protected AABB2 m_Bound;
		public AABB2 SSBound;
		
		public Vector2 CenterPos { get { return m_Bound.c; } }

	
		public Collidable OwnerRef;
		public int Id;
		
		public CollisionBase(bool in_enable, Collidable in_owner, int in_id = 0) {
			Enable = in_enable;
			OwnerRef = in_owner;
			Id = in_id;
		}
		
		public virtual bool TestColliding(CollisionSphere one) {
			return false;
		}

 		public virtual bool TestColliding(Vector2 p) {
			return false;
		}

		
		public void CalcSSBound(Vector2 offset) {
			SSBound = m_Bound;
			SSBound.c -= offset;
		}

	}
}
