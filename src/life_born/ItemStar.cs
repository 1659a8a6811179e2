/*
 * Implements an invincibility pickup. Touching a character marks it, and on its next update it
 * grants invincibility, raises the music playback rate, emits star particles and plays a sound
 * before dying.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Game.Framework;

namespace life_born
{
	//---------------------------------------------------------------
	//
	//	ItemStar
	//	無敵アイテム
	//
	//---------------------------------------------------------------
	public class ItemStar : Obstacle
	{
		private const float _BGM_PITCH = 1.25f;

		private Int32 type;

		public ItemStar( Game.Framework.SpriteB in_spr, 
			Vector3 pos, 
			float colli_radius,
			Int32 in_type,
			ObstacleData in_od )
			: base(in_spr, 
			pos, 
			colli_radius, 
			CollisionType.ITEM, 
			true, 
			in_od,
			1.0f ) {
				type = in_type;
		}

		public override float UpdateBase( float delta, ObstacleBase parent, bool mvflag, float bound_max ) 
		{
			NextFrame( delta );

			// The effects fire only once, because the request is cleared and IsDead is set; the
			// base update's movement is skipped on that call, so bound_max is returned unchanged.
			if(DeadRequest)
			{
				PlayManager.charaManager.StartInvincible(8.0f);
				GameFrameworkApp.Sound.SetBgmPlaybackRate(_BGM_PITCH);
				PlayManager.playState.EmitStarParticle(Position.Xy);
				GameFrameworkApp.Sound.PlaySE("star", 1.0f, 1.0f, false, true);
				DeadRequest = false;
				IsDead = true;
			}
			else
			{
				bound_max = base.UpdateBase(delta, parent, mvflag, bound_max);

			}

			return bound_max;
		}

		// 当たり判定つけたいならこれ使って
		public override void OnCollision( Collidable other )
		{
			// Only contact with a character counts; other collisions are ignored.
			if(other.CollisionType == life_born.CollisionType.CHARA)
			{
				DeadRequest = true;
			}
		}
	}

}
