/*
 * Implements the swarm creature. Each frame UpdateMove either pulls it toward the leader or,
 * inside the influence radius, pushes it along a force map sampled by its offset from the leader.
 * It then damps and clamps the motion and records the new position in a 16-slot ring. UpdateChara
 * turns a collision-raised death request into effects and the dead flag, and runs the
 * invincibility flicker. The ring feeds two trail drawers: DrawDirect writes a fixed-size slice
 * per index so threads can fill shared buffers in parallel, while Draw appends only the valid
 * history.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Game.Framework;
using Math = System.Math;

namespace life_born
{
	// キャラクター基底クラス

	// 初期化・解放
	// 行動処理
	// 衝突判定（エリア＆詳細）
	// 描画

	public struct CharaSpawnReq
	{
		/// <summary>
		/// Queued by item pickups; type picks the ring size and power adds to the launch speed when
		/// the manager serves the request.
		/// </summary>
		public Vector3 pos;
		public int type;
		public float power;
		public CharaSpawnReq( Vector3 in_pos, int in_type, float in_power )
		{
			pos = in_pos;
			type = in_type;
			power = in_power;
		}
	}

	public class Chara: Collidable
	{
		public static Rgba	InvincibleColour	= new Rgba( 230, 180, 34, 255 );

		/// <summary>
		/// Must stay a power of two, because ring indices wrap with &amp; HistMax instead of a
		/// modulo.
		/// </summary>
		public const	uint	HistNum		= 16;
		public const	uint	HistMax		= HistNum - 1;	// & 演算用に最大値も
		/// <summary>
		/// Shared gradient: entry 0 colours the newest trail segment and higher entries colour
		/// older ones; SetTrailColor must fill it before any trail is drawn.
		/// </summary>
		private static Rgba[]	m_trailColor		= new Rgba[HistNum];

		private const float _COLOUR_FLICK_WAIT_DURATION	= 0.0375f;				// 無敵時の点滅間隔（秒）

		public readonly float chAccScale = 1.0f;
		public readonly float chSize_x = 100; // デフォは100
		public readonly float chSize_y = 100; // デフォは100
		/// <summary>
		/// Prepare for Flocking
		/// </summary>
		private float _SEPARATION_MULTIPLYER = 1.0f;
		private float _ALIGNMENT_MULTIPLYER = 1.0f;
		private float _COHESION_MULTIPLYER = 1.0f;
		private float _DESIRED_SEPARATION = 100.0f;
		private float _MAX_SPEED = 10;
		private float _MAX_FORCE = 2.0f;
		private float _NEIGHBORDIST = 50;
		private float _STEERING_MULTIPLYER = 1f;

		public bool					IsInvincible { get; private set; }
		protected Game.Framework.SpriteB		sprite;
		public CollisionSphere			m_sphere;
		public OBJECT_FOR_TREE<CollisionBase>	m_oftObj;
		public Vector2				velocity;	// ベクトル方向
		public Vector2				acceleration;	// ベクトル方向
		private Vector2[]			PositionHist;
		/// <summary>
		/// Next slot to write; it advances with wrap after each write.
		/// </summary>
		private uint				write_pt;
		/// <summary>
		/// Slot where backward reads stop. Before the ring fills, it is the still-unwritten last
		/// slot. Once the writer reaches it, it is pushed along and from then on equals write_pt,
		/// marking the oldest sample, which is overwritten next. Readers therefore see at most
		/// HistNum - 1 points.
		/// </summary>
		private uint				rnot_pt;

		protected float				m_invincibleTimer;	// 無敵剰余時間（秒）
		protected float				m_colourTimer;		// 保滅処理用タイマー
		protected bool				m_isColourFlipped;	// 通常色、無敵色などの処理用

		public Vector2 _vVelocity;	// Position に適応するベクトル
		private Vector2 _vAcceleration;	// _vVelocity に適応するベクトル

		private uint prev_pt( uint pt )
		{
			// Unsigned wrap: for pt = 0, 0 - 1 underflows to uint.MaxValue and & 15 gives 15, the
			// last slot.
			return ( pt - 1 ) & HistMax;
		}

		public static void SetTrailColor()
		{
			Rgba st_col = new Rgba( 114, 226, 114, 255 );
			Rgba ed_col = new Rgba( 0, 85, 0, 80 );
			Vector4 st_vec = st_col.ToVector4();
			// Step over HistNum divisions, so the last entry (i = 15) lies 15/16 of the way to the
			// end colour and never fully reaches it.
			Vector4 d_col = ( ed_col.ToVector4() - st_vec ) / HistNum;
			for ( int i=0; i<HistNum; i++ ) {
				Vector4 mix_c = st_vec + d_col * i;
				m_trailColor[i] = new Rgba( mix_c );
			}
		}

		public Chara( Game.Framework.SpriteB in_spr, Vector3 pos, float colli_radius, bool colli_flag ) : base( pos, CollisionType.CHARA )
		{
			sprite = in_spr;
			sprite.Center.X = 0.5f;
			sprite.Center.Y = 0.5f;
			m_sphere = new CollisionSphere( pos.Xy, colli_radius, colli_flag, this );
			m_oftObj = new OBJECT_FOR_TREE<CollisionBase>( m_sphere );
			PositionHist = new Vector2[HistNum];
			write_pt = 0;
			// The read boundary starts on the empty last slot, so a fresh character has no trail
			// history to draw.
			rnot_pt = HistMax;
			IsInvincible = false;
			m_invincibleTimer	= 0.0f;
			m_colourTimer		= 0.0f;
			m_isColourFlipped	= false;
		}

		public override void Initialize( Vector3 pos )
		{
			base.Initialize( pos );
			velocity				= Vector2.Zero;
			acceleration			= Vector2.Zero;
			m_sphere.SetPos( pos.Xy );
			m_sphere.Enable = true;
			// Only the ring indices are reset; old samples stay in the array but lie past the
			// boundary and are never read.
			write_pt = 0;
			rnot_pt = HistMax;
			IsInvincible = false;
			m_invincibleTimer	= 0.0f;
			m_colourTimer		= 0.0f;
			m_isColourFlipped	= false;
		}

		public void Dispose()
		{
			RemoveSpace();
		}

		/// <summary>
		/// ステージの動きに合わせてキャラクターの位置を動かす
		/// </summary>
		public void SetStagePos( float stgCharaMove )
		{
			Position.X += stgCharaMove;
		}

		/// <summary>
		/// 移動処理
		/// </summary>
		/// <param name="delta"></param>
		public void UpdateMove( float delta, CenterChara center_chr, CharaManager mng, Camera2D camera )
		{
			// speed 基本定義
			Vector2 subVec = Position.Xy - center_chr.Position.Xy;
			// Squared lengths are compared to avoid a square root.
			float vlen2 = subVec.LengthSquared();
			float in_r2 = DebugInfo.InfluenceRadius * DebugInfo.InfluenceRadius;
			// Outside the influence radius: accelerate straight toward the leader, scaled by
			// delta.
			if ( vlen2 > in_r2 ) {
				Vector2 dir = -subVec; // キャラから中央座標へのベクトル
				dir = dir.Normalize(); // 正規化
				acceleration += dir * DebugInfo.CenterScale * DebugInfo.AmoutScale * delta; // 方向と速さを定義
			} else {
				// Inside, the offset from the leader picks a force-map cell, and an offset of
				// chSize_x spans the whole map. For example, an X offset of 50 with width 128
				// gives 50 * 127 / 100 = 63.5, truncated to 63. Offsets left of or above the
				// leader are negative and clamp to cell 0. Offsets beyond 100 clamp to the last
				// cell.
				int map_x = ( int )( ( subVec.X ) * ( mng.width - 1 ) / chSize_x );
				int map_y = ( int )( ( subVec.Y ) * ( mng.height - 1 ) / chSize_y );
				if ( map_x < 0 ) {
					map_x = 0;
				}
				if ( map_x >= mng.width ) {
					map_x = ( int )mng.width - 1;
				}
				if ( map_y < 0 ) {
					map_y = 0;
				}
				if ( map_y >= mng.height ) {
					map_y = ( int )mng.height - 1;
				}
				acceleration += mng.vmap[map_x, map_y] * DebugInfo.AmoutScale * delta * chAccScale;
			}

			// Acceleration accumulates across frames and decays only through the damping below, so
			// a single push keeps acting for several frames.
			velocity += acceleration;
			Position.Xy += velocity;

			// These per-call damping factors are not scaled by delta, so the decay follows the
			// update rate.
			acceleration *= 0.9600f;
			velocity *= 0.9200f;

			// Vertical clamp to a fixed 0..544 band; the horizontal clamp keeps characters inside
			// the camera's visible area.
			if ( Position.Y < 0 ) {
				Position.Y = 0f;
			} else if ( Position.Y > Prj.Defs.SCREEN_HEIGHT ) {
				Position.Y = Prj.Defs.SCREEN_HEIGHT;
			}
			if ( Position.X < camera.VisibleArea.X ) {
				Position.X = camera.VisibleArea.X;
			} else if ( Position.X > ( camera.VisibleArea.X + camera.VisibleArea.Width ) ) {
				Position.X = ( camera.VisibleArea.X + camera.VisibleArea.Width );
			}

			// Keeps the collision sphere on the clamped position for the next collision pass.
			m_sphere.SetPos( Position.Xy );

			// 座標履歴セット
			PositionHist[write_pt] = Position.Xy;
			// When the writer reaches the read boundary, the boundary moves one slot ahead so it
			// stays on the oldest sample.
			if ( rnot_pt == write_pt ) {
				rnot_pt = ( rnot_pt + 1 ) & HistMax;
			}
			write_pt = ( write_pt + 1 ) & HistMax;
		}

		public virtual void UpdateChara( float delta, Camera2D camera )
		{
			// Two-step death: OnCollision only sets DeadRequest. Here the effects play once and
			// IsDead is set, which the manager then detects in order to return the character to
			// its pool.
			if ( DeadRequest ) {
				PlayManager.playState.EmitCharaParticle( Position.Xy );
				PlayManager.playState.DisturbWater( Position.Xy, 3, 255 );
				int se_id = Prj.Rand.Random_Int( 3, Prj.Rand.Type.COMMON );
				float sepi = 0.4f;
				// Pitch multiplier centred on 1.0: a random amount within the 0.4 range, minus
				// half that range.
				float sepidif = 1.0f + Prj.Rand.Random_Range( sepi, Prj.Rand.Type.COMMON ) - sepi / 2;
				GameFrameworkApp.Sound.PlaySE( "dead" + se_id, 1.0f, sepidif, false, true );
				DeadRequest = false;
				IsDead = true;
			}

			if ( IsDead ) {
				return;
			}

			// Small ripple on every eighth update, staggered per object by the shared base
			// counter.
			if ( checkDisturb() ) {
				PlayManager.playState.DisturbWater( Position.Xy, 0.3f, 64 );
			}

			UpdateInvincible( delta );
		}

		/// <summary>
		/// 無敵状態の処理
		/// </summary>
		/// <param name="delta"></param>
		protected virtual void UpdateInvincible( float delta )
		{
			if ( !IsInvincible ) {
				return;
			}	// 無敵でなければ抜ける

			m_invincibleTimer -= delta;	// 残り時間を減らす
			// On expiry, restore white, reset the flicker state and return the BGM playback rate
			// to default.
			if ( m_invincibleTimer <= 0.0f ) {
				IsInvincible		= false;	// 無敵ではない
				m_invincibleTimer	= 0.0f;	// カウンターの掃除（保険で）
				sprite.Color			= Prj.Defs.COLOR_WHITE;
				m_colourTimer		= 0.0f;
				m_isColourFlipped	= false;
				GameFrameworkApp.Sound.SetBgmPlaybackRateToDefault();
				return;
			}
			m_colourTimer -= delta;
			// Flicker: every 0.0375 s the colour alternates between white and the invincible
			// colour.
			if ( m_colourTimer <= 0.0f ) {
				m_colourTimer = _COLOUR_FLICK_WAIT_DURATION;
				if ( m_isColourFlipped ) {
					sprite.Color = Prj.Defs.COLOR_WHITE;
				} else {
					sprite.Color = InvincibleColour;
				}
				m_isColourFlipped = !m_isColourFlipped;
			}
		}

		public void DrawDirect( SpriteBuffer sb, LineBuffer tlb, int index )
		{
			// 自分の画像描画
			if ( sprite != null ) {
				sprite.Position = Position;
				sb.Copy2Buffer( sprite, index );	// 4倍ブーステッド
			}

			// 軌跡にする版

			int spr_idx = index * 15;
			int line_idx = index * ( ( int )HistNum - 2 );
			bool rn_flag = false;

			// 線をつなぐ用

			uint pt01 = prev_pt( write_pt );
			Vector2 p01 = PositionHist[pt01];
			// With no history, this falls back to the current position. rn_flag then makes every
			// later point repeat the last valid one, so the slice is always fully written, using
			// zero-length segments where history runs out.
			if ( pt01 == rnot_pt ) {
				p01 = Position.Xy;
				rn_flag = true;
			}
			uint pt02 = prev_pt( pt01 );
			Vector2 p02 = PositionHist[pt02];
			if ( pt02 == rnot_pt || rn_flag ) {
				p02 = p01;
				rn_flag = true;
			}
			tlb.AddDirect( new LineB( p01, p02, m_trailColor[0], m_trailColor[1] ), spr_idx, line_idx );
			spr_idx += 2;
			line_idx += 1;

			// 線を書く用

			Vector2 last_pos = p02;
			pt02 = prev_pt( pt02 );
			for ( uint i=3; i<HistNum; i++ ) {
				if ( pt02 != rnot_pt && !rn_flag ) {
					last_pos = PositionHist[pt02];
				} else {
					rn_flag = true;
				}
				tlb.AddStripDirect( last_pos, m_trailColor[i], spr_idx, line_idx );
				pt02 = prev_pt( pt02 );
				spr_idx += 1;
				line_idx += 1;
			}
		}

		public void Draw( SpriteBuffer sb )
		{
			// 自分の画像描画
			if ( sprite != null ) {
				sprite.Position = Position;
				sb.Add( sprite );
			}
		}

		public void Draw( SpriteBuffer sb, LineBuffer tlb )
		{
			Draw( sb );

			// 軌跡にする版

			// 線をつなぐ用
			uint pt01 = prev_pt( write_pt );
			// Unlike DrawDirect, this stops at the read boundary and emits only real history, so
			// the number of strip points varies per character.
			if ( pt01 == rnot_pt ) {
				return;
			}
			Vector2 p01 = PositionHist[pt01];
			uint pt02 = prev_pt( pt01 );
			if ( pt02 == rnot_pt ) {
				return;
			}
			Vector2 p02 = PositionHist[pt02];
			tlb.Add( new LineB( p01, p02, m_trailColor[0], m_trailColor[1] ) );

			// 線を書く用
			int coli = 3;
			pt02 = prev_pt( pt02 );
			for ( ; pt02!=rnot_pt; pt02=prev_pt( pt02 ) ) {
				Vector2 last_pos = PositionHist[pt02];
				tlb.AddStrip( last_pos, m_trailColor[coli++] );
			}
		}

		public override void OnCollision( Collidable other )
		{
			// Only obstacles kill, and invincibility ignores them completely; other collision
			// types do nothing.
			if ( other.CollisionType == CollisionType.OBSTACLE ) {
				if ( IsInvincible ) {
					return;
				}
				DeadRequest = true;
			}
		}

		/// <summary>
		/// 無敵状態に設定する
		/// </summary>
		/// <param name="duration">無敵状態を継続する時間</param>
		public void StartInvicible( float duration )
		{
			m_invincibleTimer = duration;
			IsInvincible = true;
			sprite.Color = InvincibleColour;
			// The first flicker toggle comes one interval after the start.
			m_colourTimer = _COLOUR_FLICK_WAIT_DURATION;
		}

		public void RegistSpace( QuadTree<CollisionBase> tree, Vector2 screen_offset )
		{
			if ( IsDead ) {
				return;
			}
			// The old tree entry is dropped first so the object is registered at most once. It is
			// then re-registered with its screen-space box (centre ± radius) if the sphere is
			// enabled.
			m_oftObj.Remove();
			if ( m_sphere.Enable ) {
				m_sphere.CalcSSBound( screen_offset );
				tree.Regist(
					m_sphere.SSBound.c.X - m_sphere.SSBound.r.X,
					m_sphere.SSBound.c.Y - m_sphere.SSBound.r.Y,
					m_sphere.SSBound.c.X + m_sphere.SSBound.r.X,
					m_sphere.SSBound.c.Y + m_sphere.SSBound.r.Y,
					m_oftObj
				);
			}
		}

		public void RemoveSpace()
		{
			m_oftObj.Remove();
		}

		/// <summary>
		/// 群集処理
		/// </summary>
		/// <param name="delta"></param>
		/// <param name="input">キャラクター、オブジェクト</param>
		public void UpdateFlock( float delta, List<Chara> input )
		{
			Vector2 sep = Separate( input );
			Vector2 ali = Align( input );
			Vector2 coh = Cohesion( input );
			Vector2.Multiply( sep, _SEPARATION_MULTIPLYER );
			Vector2.Multiply( ali, _ALIGNMENT_MULTIPLYER );
			Vector2.Multiply( coh, _COHESION_MULTIPLYER );
			_vAcceleration += sep;
			_vAcceleration += ali;
			_vAcceleration += coh;

			// Steering is summed into _vAcceleration, which is cleared after use; the resulting
			// velocity is capped at _MAX_SPEED before it moves the position.
			_vVelocity += _vAcceleration;
			if ( _vVelocity.LengthSquared() > _MAX_SPEED * _MAX_SPEED ) {
				_vVelocity = _vVelocity.Normalize();
				_vVelocity *= _MAX_SPEED;
			}
			Position.Xy += _vVelocity;

			_vAcceleration = Vector2.Zero;
		}

		/// <summary>
		/// キャラクター間の分離
		/// </summary>
		/// <param name="input">相手</param>
		/// <returns>移動方向</returns>
		private Vector2 Separate( List<Chara> input )
		{
			Vector2 steer = Vector2.Zero;
			int cnt = 0;

			foreach ( var chara in input ) {
				float dist = Vector2.Distance( Position.Xy, chara.Position.Xy );
				// dist > 0 skips this character and exact overlaps. Each push is the unit
				// away-vector divided by the distance, so a neighbour at 20 contributes 0.05 and
				// one at 50 only 0.02.
				if ( dist > 0 && dist < _DESIRED_SEPARATION ) {
					Vector2 diff = Position.Xy - chara.Position.Xy;
					diff = diff.Normalize();
					diff /= dist;

					steer += diff;
					cnt++;
				}
			}


			if ( cnt > 0 ) {
				steer /= cnt;
			}
			// The averaged push becomes a desired full-speed velocity minus the current velocity,
			// with the result's magnitude capped at _MAX_FORCE.
			if ( steer.Length() > 0 ) {
				steer = steer.Normalize();
				steer *= _MAX_SPEED;
				steer -= _vVelocity;
				if ( steer.LengthSquared() > _MAX_FORCE * _MAX_FORCE ) {
					steer = steer.Normalize();
					steer *= _MAX_FORCE;
				}
			}

			return steer;
		}

		/// <summary>
		/// キャラクターの向きを合わせる
		/// </summary>
		/// <param name="input">相手</param>
		/// <returns>移動方向</returns>
		private Vector2 Align( List<Chara> input )
		{
			Vector2 sum = Vector2.Zero;
			int cnt = 0;

			foreach ( var chara in input ) {
				float dist = Vector2.Distance( Position.Xy, chara.Position.Xy );
				if ( dist > 0 && dist < _NEIGHBORDIST ) {
					sum += chara._vVelocity;
					cnt++;
				}
			}

			if ( cnt > 0 ) {
				sum /= cnt;
			}
			if ( sum.Length() > 0 ) {
				sum = sum.Normalize();
				sum *= _MAX_SPEED;
				sum -= _vVelocity;
				if ( sum.LengthSquared() > _MAX_FORCE * _MAX_FORCE ) {
					sum = sum.Normalize();
					sum *= _MAX_FORCE;
				}
			}

			return sum;
		}

		/// <summary>
		/// キャラクターの中心と接近する
		/// </summary>
		/// <param name="input">相手</param>
		/// <returns>移動方向</returns>
		private Vector2 Cohesion( List<Chara> input )
		{
			Vector2 sum = Vector2.Zero;
			int cnt = 0;

			foreach ( var chara in input ) {
				float dist = Vector2.Distance( Position.Xy, chara.Position.Xy );
				if ( dist > 0 && dist < _NEIGHBORDIST ) {
					sum += chara.Position.Xy;
					cnt++;
				}
			}

			// Average position of neighbours within _NEIGHBORDIST, which becomes the steering
			// target.
			if ( cnt > 0 ) {
				sum /= cnt;
				return Steer( ref sum, false );
			}

			return Vector2.Zero;
		}

		private Vector2 Steer( ref Vector2 target, bool slowdown )
		{
			Vector2 steer;
			Vector2 desired = target - Position.Xy;
			float dist = desired.Length();
			if ( dist > 0 ) {
				desired = desired.Normalize();
				// With slowdown, the desired speed scales with distance inside
				// _STEERING_MULTIPLYER, so half that distance gives half speed; Cohesion passes
				// false.
				if ( slowdown && dist < _STEERING_MULTIPLYER ) {
					desired *= _MAX_SPEED * ( dist / _STEERING_MULTIPLYER );
				} else {
					desired *= _MAX_SPEED;
				}

				steer = desired - _vVelocity;
				if ( steer.LengthSquared() > _MAX_FORCE * _MAX_FORCE ) {
					steer = steer.Normalize();
					steer *= _MAX_FORCE;
				}
			} else {
				steer = Vector2.Zero;
			}
			return steer;
		}

	}
}
