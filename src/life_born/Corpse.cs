/*
 * Pink coral obstacle. A creature that hits it dies as on any obstacle; on its next update the
 * coral splashes toward that creature and takes its spec's stain colour.
 */
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born
{
	public class Corpse : Obstacle
	{
		private bool m_hit = false;
		private Vector2 m_hitDir;

		public Corpse(SpriteB in_spr, Vector3 pos, float colli_radius, CollisionType colli_type, bool colli_flag, ObstacleData in_od)
			: base(in_spr, pos, colli_radius, colli_type, colli_flag, in_od)
		{
		}

		public override float UpdateBase(float delta, ObstacleBase parent, bool mvflag, float bound_max)
		{
			// Collisions come from worker threads, so the effect waits for this update.
			if(m_hit) {
				m_hit = false;
				PlayManager.playState.EmitCorpseParticle(Position.Xy, m_hitDir);
				m_sprite.Color = m_spec.StainColor;
			}
			return base.UpdateBase(delta, parent, mvflag, bound_max);
		}

		public override void OnCollision(Collidable other)
		{
			// An invincible creature survives, so the coral takes no death from it.
			Chara chara = other as Chara;
			if(chara != null && !chara.IsInvincible) {
				m_hitDir = (chara.Position.Xy - Position.Xy).Normalize();
				m_hit = true;
			}
		}
	}
}
