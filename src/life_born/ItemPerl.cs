/*
 * Makes a collectible pearl obstacle: a collision with a CHARA-type object sets a death request,
 * and the next UpdateBase spends it once by emitting pearl particles, raising the pearl count,
 * playing a sound and marking the item dead.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;

using Game.Framework;
using GameUtil;

namespace life_born
{
	/// <summary>
	/// アイテム真珠
	/// </summary>
	public class ItemPerl : Obstacle
	{
		int type;

		public ItemPerl( SpriteB in_spr, Vector3 pos, float colli_radius, int in_type, ObstacleData in_od )
			: base(in_spr, pos, colli_radius, CollisionType.ITEM, true, in_od, 1.0f)
		{
			type = in_type;
		}

        override public float UpdateBase(float delta, ObstacleBase parent, bool mvflag, float bound_max)
		{
			NextFrame( delta);

			// On the frame a death is requested, the base movement update is skipped and bound_max
			// is returned unchanged.
			if( DeadRequest )
			{
				// パーティクル
				PlayManager.playState.EmitPearlParticle( Position.Xy );
				// カウント加算
				PlayManager.playState.GetPearl();
				// SE
				GameFrameworkApp.Sound.PlaySE( "star", 1.0f, 1.0f, false, true );

				// Clearing the request keeps the burst, count and sound from repeating on later
				// frames.
				DeadRequest = false;
				IsDead = true;
			}
			else
            {
				bound_max = base.UpdateBase( delta, parent, mvflag, bound_max );
			}

            return bound_max;
		}



		/// <summary>
		/// 被弾
		/// </summary>
		/// <param name="other"></param>
		public override void OnCollision(Collidable other)
		{
			if( other.CollisionType == CollisionType.CHARA )
				DeadRequest = true;
		}

	}; // public class ItemPerl : Obstacle

} // namespace life_born
