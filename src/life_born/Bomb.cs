/*
 * Green coral obstacle. Touched by a creature or by another blast, it explodes once on its next
 * update and is gone; for that frame its sphere, grown to the blast radius, is handed to the
 * collision manager so that bombs in reach go off too.
 */
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born
{
	public class Bomb : Obstacle
	{
		private const float _BLAST_SCALE = 3.0f;

		public Bomb(SpriteB in_spr, Vector3 pos, float colli_radius, CollisionType colli_type, bool colli_flag, ObstacleData in_od)
			: base(in_spr, pos, colli_radius, colli_type, colli_flag, in_od)
		{
		}

		public override float UpdateBase(float delta, ObstacleBase parent, bool mvflag, float bound_max)
		{
			if(DeadRequest) {
				float radius = m_sphere.Radius * _BLAST_SCALE;
				m_sphere.SetRadius(radius);
				PlayManager.collisionManager.AddExtraObstacle(this);
				PlayManager.playState.EmitBombParticle(Position.Xy, radius);
				PlayManager.playState.CameraShake();
				GameFrameworkApp.Sound.PlaySE("explosion", 1.0f, 1.0f, false, true);
				DeadRequest = false;
				IsDead = true;
				return bound_max;
			}
			return base.UpdateBase(delta, parent, mvflag, bound_max);
		}

		public override void OnCollision(Collidable other)
		{
			if(other.CollisionType == CollisionType.CHARA || other is Bomb) {
				DeadRequest = true;
			}
		}
	}
}
