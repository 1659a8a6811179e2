/*
 * Rotation centre for its child obstacles, without collision.
 */
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born
{
	public class Pivot : Obstacle
	{
		public Pivot(SpriteB in_spr, Vector3 pos, ObstacleData in_od)
			: base(in_spr, pos, 0.0f, CollisionType.OBSTACLE, false, in_od)
		{
		}

		public override void Draw(SpriteBuffer sb, TrailBuffer tb)
		{
			// The pivot itself shows only as a debug aid; its children always draw.
			if(DebugInfo.DebPivotDispFlag) {
				base.Draw(sb, tb);
				return;
			}

			if(m_child == null) return;

			foreach(ObstacleBase child in m_child) {
				child.Draw(sb, tb);
			}
		}
	}
}
