/*
 * Pink coral obstacle.
 */
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born
{
	public class Corpse : Obstacle
	{
		public Corpse(SpriteB in_spr, Vector3 pos, float colli_radius, CollisionType colli_type, bool colli_flag, ObstacleData in_od)
			: base(in_spr, pos, colli_radius, colli_type, colli_flag, in_od)
		{
		}
	}
}
