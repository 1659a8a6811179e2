/*
 * Makes a collectible obstacle that marks itself for removal when a creature touches it. On its
 * next update it requests a creature spawn, emits particles, plays the pickup sound and flags
 * itself dead, skipping the normal obstacle update.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Game.Framework;

namespace life_born
{
	// アイテム
	public class Item : Obstacle
	{
		int type;
		public ItemData m_itmData;

		// 生成
		public Item(SpriteB in_spr, Vector3 pos, float colli_radius, int in_type, ObstacleData in_od) : base(in_spr, pos, colli_radius, CollisionType.ITEM, true, in_od, 1f)
		{
			type = in_type;
			m_itmData = in_od as ItemData;
			// Falls back to a fresh ItemData when in_od is null or another type, so
			// m_itmData.Power can always be read.
			if (m_itmData == null) {
				m_itmData = new ItemData();
			}
		}

		//---------------------------------------------------
		// 更新
		//---------------------------------------------------
		public override float UpdateBase(float delta, ObstacleBase parent, bool mvflag, float bound_max)
		{
			if (DeadRequest) {	// 終了リクエスト
				PlayManager.charaManager.ItemSpawnRequest(Position, type, m_itmData.Power);
				PlayManager.playState.EmitItemParticle(Position.Xy);
				//アイテム後から処理
				GameFrameworkApp.Sound.PlaySE("item", 1f, 1f, false, true);	//アイテム取得音
				// Cleared here so the spawn, particles and sound happen once; several collisions
				// in one frame only set the same flag.
				DeadRequest = false;

				IsDead = true;

			} else {
				// 通常更新
				bound_max = base.UpdateBase(delta, parent, mvflag, bound_max);
			}

			return bound_max;
		}

		// 衝突コールバック
		public override void OnCollision(Collidable other)
		{
			if (other.CollisionType == CollisionType.CHARA) {
				// キャラと衝突したら消える
				DeadRequest = true;
			}
		}
	}
}
