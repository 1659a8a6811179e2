/*
 * Builds obstacle trees in which a root follows an optional stage path and children ride along a
 * rotating parent transform. Each frame the root's Update moves it along the path. UpdateBase then
 * recursively spins each node, places children through the parent's matrix, widens the rightmost
 * bound and prunes dead children. Every node registers its collision sphere in a quad tree in
 * screen space and stirs the water when it moves.
 */
namespace life_born
{
	using System;
	using System.Collections.Generic;
	using Sce.PlayStation.Core;
	using Sce.PlayStation.Core.Graphics;
	using System.Diagnostics;
	using Game.Framework;

	public class ObstacleBase : Entity
	{
		/// <summary>
		/// Horizontal extent on the stage: max is raised as children move, and CombineBoundMin
		/// takes min over the whole tree.
		/// </summary>
		public AABB1 Bound;
		public ObstacleData m_refData;

		public List<ObstacleBase> m_child;

		public Vector3 LocalPosition;
		public float LocalRotation;
		public Matrix4 m_matrix;
		
		protected Path m_refPath;
		protected float m_pathSpeed;
		/// <summary>
		/// m_path_t grows without limit and is folded into the range m_path_t0 to m_path_t1 before
		/// lookup.
		/// </summary>
		protected float m_path_t0 = 0.0f;
		protected float m_path_t = 0.0f;
		protected float m_path_t1 = 1.0f;

		public ObstacleBase(Vector3 pos, CollisionType colli_type, ObstacleData in_od)
			:base(pos, colli_type, in_od.Type)
		{
			m_matrix = Matrix4.Identity;

			m_refData = in_od;
			LocalPosition.X = in_od.localPositionX;
			LocalPosition.Y = in_od.localPositionY;
			LocalRotation = 0.0f;
		}

		public virtual void Dispose()
		{
			if(m_child == null) return;
			foreach(ObstacleBase child in m_child) {
				child.Dispose();
			}
		}
		/// <summary>
		/// Returns the smallest of the passed value and every Bound.min in this subtree, e.g.
		/// passing 500 with an own min of 320 and a child min of 280 yields 280.
		/// </summary>
		public float CombineBoundMin(float bound_min)
		{
			if(Bound.min < bound_min) bound_min = Bound.min;

			if(m_child == null) return bound_min;

			foreach(ObstacleBase child in m_child) {
				bound_min = child.CombineBoundMin(bound_min);
			}

			return bound_min;
		}

		/// <summary>
		/// A rotating node forces mvflag true, so its children are repositioned even when the node
		/// itself did not move along a path.
		/// </summary>
		public virtual float UpdateBase(float delta, ObstacleBase parent, bool mvflag, float bound_max)
		{
			if(m_refData.RotationFlag) {
				LocalRotation += m_refData.RotationSpeed * delta;
				// Wraps the angle into the range ±2π so it does not grow without bound over a long
				// stage.
				LocalRotation = FMath.Repeat(LocalRotation, -FMath.PI * 2.0f, FMath.PI * 2.0f);
				mvflag = true;
			}
			
			if(m_child != null) {
				if(parent == null) {
					// The root builds a matrix from its own position and angle, and its children
					// place their local offsets with it.
					m_matrix = Matrix4.Translation(Position) * Matrix4.RotationZ(LocalRotation);
				} else {
					// A child with children of its own chains its offset and angle onto the
					// parent's matrix, so grandchildren follow and turn with the whole tree.
					m_matrix = parent.m_matrix * Matrix4.Translation(LocalPosition) * Matrix4.RotationZ(LocalRotation);
				}

				for(int i = 0; i < m_child.Count; i++) {
					ObstacleBase child = m_child[i];
					
					bound_max = child.UpdateBase(delta, this, mvflag, bound_max);

					if(child.IsDead) {
						// Removing shifts later items down, so the index steps back to visit the
						// child that moved into this slot.
						m_child.Remove(child);
						child.Dispose();
						i--;
					}
				}
			}

			return bound_max;
		}

		public virtual void Draw(SpriteBuffer sb, TrailBuffer tb) {}
		public virtual void DebugDraw(LineBuffer lb) {}

		[Conditional("DEBUG")]
		public void DebugDrawBound(LineBuffer lb)
		{
			lb.Add(new LineB(new Vector2(Bound.min, 0), new Vector2(Bound.min , Prj.Defs.SCREEN_HEIGHT)));
			lb.Add(new LineB(new Vector2(Bound.max, 0), new Vector2(Bound.max , Prj.Defs.SCREEN_HEIGHT)));
		}

		public virtual void RegistSpace(QuadTree<CollisionBase> tree, Vector2 screen_offset) {}
		public virtual void RemoveSpace() {}

		public virtual void SetPath(StageData stg_data)
		{
			if(stg_data == null) return;
			
			// An unknown ID leaves m_refPath null, which UpdatePathPosition treats as no path.
			stg_data.PathDict.TryGetValue(m_refData.PathID, out m_refPath);

			m_pathSpeed = m_refData.Speed;

			// Starts the parameter at the data's Ratio, and the zero-delta update puts the object
			// there at once.
			m_path_t = m_refData.Ratio;

			UpdatePathPosition(0.0f);
		}

		// @ Caution: value is assumed in [list[0].Ratio, list[max].Ratio].
		public static int SearchSection(List<PathNode> list, float value)
		{
			// Binary search for the segment whose node ratios bracket value, with right starting
			// at the last segment's first node so sec_i + 1 is still a node. For ratios 0, 0.4, 1
			// and value 0.5: mid 0 gives left 1, the loop ends, 0.4 is not above 0.5, so the
			// result is 1.
			int left = 0, right = list.Count - 2;
			
			while(left < right) {
				int mid = (right + left) / 2;
				
				if(list[mid].Ratio <= value)
					left = mid + 1;
				else
					right = mid - 1;
			}
			
			// The tolerance keeps a value equal to a node ratio in the segment that starts at that
			// node, while a node above the value sends the index back one, e.g. value 0.2 against
			// 0.4 gives 0.
			if(list[left].Ratio - value > 0.000001f)
				--left;
			
			return left;
		}

		protected bool UpdatePathPosition(float delta)
		{
			bool hasPath = (m_refPath != null);
			if(hasPath)
			{
				// Converts distance to a ratio, e.g. Speed 100 on a path of total length 400 adds
				// 0.25 per unit of delta.
				m_path_t += delta * m_refData.Speed / m_refPath.TotalLength;

				float t = 0.0f;
				switch(m_refData.MoveType) {
				case PathMoveType.PING_PONG:
				// Unknown move types fall through to ping-pong, which reflects the parameter back
				// and forth between the range ends.
				default:                     t = FMath.Mirror(m_path_t, m_path_t0, m_path_t1); break;
				case PathMoveType.REPEAT:    t = FMath.Repeat(m_path_t, m_path_t0, m_path_t1); break;
				case PathMoveType.CLAMP:     t = FMath.Clamp(m_path_t, m_path_t0, m_path_t1); break;
				}
	
				int sec_i = SearchSection(m_refPath.Nodes, t);
				float st0 = m_refPath.Nodes[sec_i].Ratio;
				float st1 = m_refPath.Nodes[sec_i + 1].Ratio;
				
				// The segment's two ratios let the interpolation rescale t to a position inside
				// that segment.
				Position.Xy = StagePath.InterpT(m_refPath.controlPoints, sec_i, t, st0, st1);
			}

			return hasPath;
		}
	};

	public class Obstacle : ObstacleBase
	{
		protected SpriteB m_sprite = null;

		private float m_boundRadius;
		public CollisionSphere m_sphere;
		public OBJECT_FOR_TREE<CollisionBase> m_oftObj = null;


		public Obstacle(SpriteB in_spr, Vector3 pos, float colli_radius, CollisionType colli_type, bool colli_flag, ObstacleData in_od, float in_scale = 1.0f)
			:base(pos, colli_type, in_od)
		{
			m_sprite = in_spr;
			m_sprite.Center.X = 0.5f;
			m_sprite.Center.Y = 0.5f;
			m_sprite.Scale = new Vector2(in_scale);

			m_sphere = new CollisionSphere(pos.Xy, colli_radius, colli_flag, this);
			m_oftObj = new OBJECT_FOR_TREE<CollisionBase>(m_sphere);

			// Takes the larger of the collision radius and half the sprite width, e.g. radius 20
			// with a 64-wide sprite gives 32.
			m_boundRadius = (colli_radius > in_spr.Width * 0.5f)? colli_radius: in_spr.Width * 0.5f;
			SetBound();

			Reset();
		}

		void SetBound()
		{
			Bound = new AABB1(Position.X - m_boundRadius, Position.X + m_boundRadius);
		}

		void setPathBound()
		{
			if(m_refPath == null) return;

			// A path follower's bound spans the whole path plus its radius, so it stays covered
			// wherever it is on the path.
			Bound = new AABB1(
				m_refPath.min - m_boundRadius,
				m_refPath.max + m_boundRadius);
		}

		public override void SetPath(StageData stg_data)
		{
			if(stg_data == null) return;

			base.SetPath(stg_data);
			setPathBound();
		}
		
		public override void Dispose()
		{
			base.Dispose();

			RemoveSpace();
		}

		public override void Update(float delta)
		{
			bool moved = UpdatePathPosition(delta);
			if(moved) {
				m_sphere.SetPos(Position.Xy);
				if(checkDisturb()) {
					PlayManager.playState.DisturbWater(Position.Xy, DebugInfo.DebObstacleDisturb, 64);
				}
			}
			
			// Path movement sets the move flag that makes children recompute their positions, and
			// the returned value widens Bound.max.
			Bound.max = UpdateBase(delta, null, moved, Bound.max);
		}

		public override float UpdateBase(float delta, ObstacleBase parent, bool mvflag, float bound_max)
		{
			// Animation advances on every node, moved or not, before any repositioning.
			NextFrame(delta);
			
			if(parent != null) {
				if(mvflag) {
					// The stage position comes from the parent's matrix applied to the local
					// offset.
					Position = parent.m_matrix.TransformPoint(LocalPosition);
					
					m_sphere.SetPos(Position.Xy);
					
					Bound.max = Position.X + m_boundRadius;
					if(Bound.max > bound_max) bound_max = Bound.max;

					if(checkDisturb()) {
						PlayManager.playState.DisturbWater(Position.Xy, DebugInfo.DebObstacleDisturb, 64);
					}
				}
			}
			return base.UpdateBase(delta, parent, mvflag, bound_max);
		}

		public override void Draw(SpriteBuffer sb, TrailBuffer tb)
		{
			if(m_sprite != null) {
				m_sprite.Position = Position;
				sb.Add(m_sprite);
			}

			if(m_child == null) return;
			
			foreach(ObstacleBase child in m_child) {
				child.Draw(sb, tb);
			}
		}

		public override void DebugDraw(LineBuffer lb)
		{
		}

		public override void RegistSpace(QuadTree<CollisionBase> tree, Vector2 screen_offset)
		{
			if(IsDead) return;
			
			// Removed first so the object is never linked into the tree twice, and a disabled
			// sphere stays out of the tree.
			m_oftObj.Remove();
			if(m_sphere.Enable) {
				m_sphere.CalcSSBound(screen_offset);
				// Registers the square around the screen-space circle, the center minus and plus
				// the radius on each axis.
				tree.Regist(m_sphere.SSBound.c.X - m_sphere.SSBound.r.X, 
				            m_sphere.SSBound.c.Y - m_sphere.SSBound.r.Y, 
				            m_sphere.SSBound.c.X + m_sphere.SSBound.r.X, 
				            m_sphere.SSBound.c.Y + m_sphere.SSBound.r.Y, m_oftObj);
			}

			if(m_child == null) return;
			
			foreach(ObstacleBase child in m_child) {
				child.RegistSpace(tree, screen_offset);
			}
		}

		public override void RemoveSpace()
		{
			m_oftObj.Remove();
			
			if(m_child == null) return;
			
			foreach(ObstacleBase child in m_child) {
				child.RemoveSpace();
			}
		}

		public override bool NextFrame(float delta)
		{
			bool changed = base.NextFrame(delta);
			if(changed && m_sprite != null) {
				m_sprite.SetTextureInfo(GetTextureInfo());
			}
			return changed;
		}

		public override bool SetAnimType(AnimType set_type)
		{
			bool ret = base.SetAnimType(set_type);
			
			if(ret && m_sprite != null) {
				m_sprite.SetTextureInfo(GetTextureInfo());
			}

			return ret;
		}
		
		public override void Reset()
		{
			// Without animation, the sprite keeps the texture it was built with.
			if(m_anim.Available()) {
				base.Reset();

				if(m_sprite != null) {
					m_sprite.SetTextureInfo(GetTextureInfo());
				}
			}
		}		
	}
}
