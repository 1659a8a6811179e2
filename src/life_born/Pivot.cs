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
	}
}
