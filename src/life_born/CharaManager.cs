/*
 * Owns the swarm: a fixed pool of 512 characters, the list of active ones, the single leader, and
 * a noise-based force map that characters sample while near the leader. Each frame, Update moves
 * the leader and hands slices of the active list to worker threads for movement. It then updates
 * each character, removes the dead, and serves queued item spawns, which release new characters in
 * a ring. Draw splits the list across workers the same way, and each worker writes its own fixed
 * slice of shared sprite and line buffers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Game.Framework;
using Math = System.Math;

namespace life_born
{
	/// <summary>
	/// キャラクター(Child)の生成
	/// 時間で休みのないスポーン
	///
	/// Chara 管理
	/// 中心オブジェクト管理
	/// </summary>
	public class CharaManager
	{
		public int				CharaCount { get { return m_chara_list.Count; } }
		private List<Chara>		m_chara_list;	// アクティブなキャラクターしか配列に入らない
		private Pool<Chara>		m_charaPool;	// Chara のプール
		private CenterChara		m_center_chr;	// 画面中央キャラクター
		private const float _INVINCIBLE_DURATION	= 8f;	// 無敵になる時間（秒）
		private const int itemCharaNum = 12;
		private const int itemCharaNum2 = 20;

		// キャラクター生成リクエスト
		public List<CharaSpawnReq> m_chara_spawn_req;

		// マップ生成
		public Vector3 spwanR = new Vector3( 200, 200, 0 );

		/// <summary>
		/// Noise step per map cell; together with width and height it sets how much of the noise
		/// field the 128×128 map covers.
		/// </summary>
		public float scale = 0.05f;
		public float width = 128;
		public float height = 128;

		float verticesTime;

		float ofsx;
		float ofsy;
		public float ofsxAdd = 1.3f;
		public float ofsyAdd = 1.0f;

		public int octave = 3;

		public float verticesFrequency = 0.5f;
		public float frequencyScale = 1.0f;

		public float size_x = 100;
		public float size_y = 100;

		public float accAddScale_p0 = 0.2f;
		public float accAddScale_p1 = 0.8f;

		/// <summary>
		/// The map characters currently sample, indexed [x, y]; it refers to one of the two
		/// forceMap buffers.
		/// </summary>
		public Vector2[,] vmap;
		Vector2[][,] forceMap;
		int mapId;
		public float iv = 0.18f;
		public float ia = 0.4f;

		public CharaManager( Dictionary<string, UnifiedTextureInfo> dict )
		{
			m_chara_list		= new List<Chara>( Prj.Defs.CHARA_LIST_INIT_NUM );

			{
				UnifiedTextureInfo chti = dict["base/player00.png"];
				// Builds 512 characters up front, each with a collision radius of half its sprite
				// width. When all of them are in use, SpawnChara returns null.
				m_charaPool			= new Pool<Chara>( Prj.Defs.CHARA_NUM_MAX, ( p ) =>
				{
					SpriteB spr = new SpriteB( chti );
					return new Chara( spr, Vector3.Zero, spr.Width / 2f, true );
				} );
			}

			m_chara_spawn_req	= new List<CharaSpawnReq>( 10 );

			AwakeMove( 0 );
			StartMove();
		}

		public Chara SpawnChara( Vector3 pos )
		{
			// Activation registers the character in the active list and the collision manager, and
			// the pool tracks it as an active node. RemoveChara undoes all three and also drops
			// its tree entry.
			if ( m_charaPool.AvailableCount > 0 ) {
				Chara c = m_charaPool.Get().Item;
				c.Initialize( pos );
				m_chara_list.Add( c );
				PlayManager.collisionManager.AddChara( c );
				return c;
			} else {
				return null;
			}
		}

		public void RemoveChara( Pool<Chara>.Node node )
		{
			Chara c = node.Item;
			PlayManager.collisionManager.RemoveChara( c );
			m_chara_list.Remove( c );
			c.Dispose();
			m_charaPool.Return( node );
		}

		public void RemoveAllChara()
		{
			foreach ( Pool<Chara>.Node item in m_charaPool.ActiveNodes ) {
				RemoveChara( item );
			}
			PlayManager.collisionManager.ClearChara();
			m_chara_list.Clear();
			m_center_chr = null;
		}

		public void Update( float delta, float stg_spd, Camera2D camera, ThreadWorker[] workers )
		{
			// 中央キャラクター移動
			float stgCharaMove = stg_spd * delta;
			// The leader gets the stage scroll and its per-frame update here, but it is outside
			// the list and pool, so the force map never moves it and this loop never removes it.
			if ( m_center_chr != null ) {
				m_center_chr.SetStagePos( stgCharaMove );
				m_center_chr.UpdateChara( delta, camera );
			}

			// 動き方向計算
			UpdateMove( delta, stgCharaMove, camera, workers );

			// charaloop
			Vector2 pick_pos;
			pick_pos = default( Vector2 );
			// Count before removals, used below to detect the swarm dropping to zero this frame;
			// pick_pos keeps the position of the last character removed.
			int actived_count = CharaCount;
			foreach ( Pool<Chara>.Node cnode in m_charaPool.ActiveNodes ) {
				Chara chara = cnode.Item;
				chara.UpdateChara( delta, camera );
				if ( chara.IsDead ) {
					pick_pos = chara.Position.Xy;
					RemoveChara( cnode );
				}
			}

			// アイテム生成管理
			foreach ( CharaSpawnReq chara_req in m_chara_spawn_req ) {
				itemSpawn( chara_req.pos, chara_req.type, chara_req.power );
			}
			m_chara_spawn_req.Clear();

			// パーティクルエフェクトの生成
			if ( actived_count > 0 && CharaCount <= 0 ) {
				PlayManager.playState.EmitCharaParticleLarge( pick_pos );
			}
		}

		public void Draw( Game.Framework.SpriteBuffer sb, Game.Framework.LineBuffer tlb, Game.Framework.LineBuffer dlb, ThreadWorker[] workers )
		{
			int chr_num = CharaCount;
			{
				int wn = workers.Length;
				for ( int i=0; i<wn; ++i ) {
					// Contiguous slices cover every index; for example, 10 characters on 3 workers
					// give 0-3, 3-6 and 6-10.
					int start	= chr_num * i / wn;
					int end		= chr_num * ( i + 1 ) / wn;
					Action action = new Action( () =>
					{
						for ( int j=start; j<end; j++ ) {
							Chara chr = m_chara_list[j];
							// Using j as the slot index lets threads write the shared buffers
							// without overlapping.
							chr.DrawDirect( sb, tlb, j );
						}
					} );
					bool last = i == wn - 1;
					workers[i].Start( action, last );
				}
			}

			sb.SetDirectRender( chr_num );
			// Counts match DrawDirect's fixed slice of 15 vertices and 14 segments per character.
			tlb.SetDirectRender( chr_num * 15, chr_num * 14 ); // assume HistNum = 16

			// Waits for all workers so the buffers are complete on return.
			ThreadWorker.WaitAll( workers );
		}

		/// <summary>
		/// センター用キャラクターの生成をする
		/// </summary>
		/// <param name="pos">座標</param>
		/// <returns>センターキャラクター</returns>
		public Chara SpawnCenter( Vector3 pos )
		{
			// Each call creates a new leader outside the pool and list and replaces any previous
			// one.
			CenterChara cchr = new CenterChara(
				new SpriteB( PlayManager.dicTextureUnified["base/player02.png"] ),
				pos
			);
			m_center_chr = cchr;
			return cchr;
		}

		/// <summary>
		/// 初期のキャラクターの生成をする
		/// </summary>
		public void InitialSpawn( int initialCharaNum )
		{
			SpawnCenter( new Vector3( 60, 272, 0 ) );
			for ( int i=0; i<initialCharaNum; ++i ) {
				Vector3 pos = m_center_chr.Position;
				// Scatter within a 200×200 square centred on the leader: shift back by half the
				// size, then add a random offset of up to the full size on each axis, truncated to
				// whole pixels.
				pos -= spwanR / 2;
				pos.X += ( int )Prj.Rand.Random_Range( spwanR.X, Prj.Rand.Type.COMMON );
				pos.Y += ( int )Prj.Rand.Random_Range( spwanR.Y, Prj.Rand.Type.COMMON );
				SpawnChara( pos );
			}
		}

		public void ItemSpawnRequest( Vector3 pos, int type, float power )
		{
			m_chara_spawn_req.Add( new CharaSpawnReq( pos, type, power ) );
		}

		/// <summary>
		/// Calls to this method are removed from builds that do not define DEBUG.
		/// </summary>
		[Conditional( "DEBUG" )]
		public void DebSpawnRequest()
		{
			m_chara_spawn_req.Add( new CharaSpawnReq( m_center_chr.Position, 0, 0f ) );
		}

		private void itemSpawn( Vector3 pos, int type, float power )
		{
			// 生成量の決定
			int num = type == 0 ? itemCharaNum : itemCharaNum2;
			float extraPower = 1.0f + Prj.Rand.Random_Range( 0.3f, Prj.Rand.Type.COMMON ) + power;
			if ( type != 0 ) {
				extraPower += 0.3f;
			}

			// 生成
			for ( int i=0; i<num; ++i ) {
				// Evenly spaced directions converted to radians; for 12 characters that is one
				// every 30 degrees.
				float rot = FMath.Radians(360f / num * i);
				Vector2 d = Prj.Util.RotateAround( new Vector2( 1.0f, 0 ), rot );
				Chara chr = SpawnChara( pos );
				if ( chr != null ) {
					// All start at the item position and burst outward, with speed and
					// acceleration both scaled by extraPower. Characters that the exhausted pool
					// cannot supply are skipped.
					chr.velocity		= d * iv * extraPower;
					chr.acceleration	= d * ia * extraPower;
				}
			}
		}

		// 移動制御

		private void AwakeMove( float delta_time )
		{
			mapId = 0;

			ofsx = Prj.Rand.Random_Range( 1000f, Prj.Rand.Type.COMMON );
			ofsy = Prj.Rand.Random_Range( 1000f, Prj.Rand.Type.COMMON );

			// Two buffers: calculate fills forceMap[mapId], then switch_map points vmap at that
			// buffer and flips mapId so the other buffer is next to be filled.
			forceMap = new Vector2[2][,];
			forceMap[0] = new Vector2[( int )width, ( int )height];
			forceMap[1] = new Vector2[( int )width, ( int )height];

			calculate( delta_time );
		}

		/// <summary>
		/// 移動を開始する
		/// </summary>
		private void StartMove()
		{
			switch_map();
		}

		/// <summary>
		/// 使用しているマップを切り替える
		/// </summary>
		private void switch_map()
		{
			vmap = forceMap[mapId];
			mapId++;
			mapId &= 1;
		}

		/// <summary>
		/// ベクトルの演算をする
		/// </summary>
		/// <param name="delta_time"></param>
		private void calculate( float delta_time )
		{
			verticesTime += delta_time * verticesFrequency * frequencyScale;

			ofsx += ofsxAdd;
			ofsy += ofsyAdd;

			for ( int y=0; y < height; ++y ) {
				for ( int x=0; x < width; ++x ) {
					// Both components come from fractal noise at diagonally shifted coordinates
					// and differ only by offset: ofsx for the X component, ofsy for Y. Each value
					// is doubled.
					float forceX = Perlin.Fbm( new Vector2( x * scale + verticesTime + ofsx, y * scale + verticesTime + ofsx ), octave );
					float forceY = Perlin.Fbm( new Vector2( x * scale + verticesTime + ofsy, y * scale + verticesTime + ofsy ), octave );

					forceMap[mapId][x, y] = new Vector2(
						forceX * 2.0f,
						forceY * 2.0f
						);
				}
			}
		}

		/// <summary>
		/// キャラクターの移動
		/// </summary>
		/// <param name="delta"></param>
		private void UpdateMove( float delta, float stg_spd, Camera2D camera, ThreadWorker[] workers )
		{
			if ( m_center_chr == null ) {	// リトライとかで初期化した場合は return
				return;
			}

			// ミューティスレッド
			{
				int wn = workers.Length;
				for ( int i=0; i<wn; ++i ) {
					int start	= CharaCount * i / wn;
					int end		= CharaCount * ( i + 1 ) / wn;
					Action action = new Action( () =>
					{
						for ( int j = start; j < end; j++ ) {
							Chara chr = m_chara_list[j];
							// Each character also receives the stage scroll here, before its move.
							chr.SetStagePos( stg_spd );
							chr.UpdateMove( delta, m_center_chr, this, camera );
						}
					} );
					bool last = i == wn - 1;
					workers[i].Start( action, last );
				}
				ThreadWorker.WaitAll( workers );
			}
		}

		public void SetDemoPath( Path demo_path )
		{
			if ( m_center_chr != null ) {
				m_center_chr.SetDemoPath( demo_path );
			}
		}

		public void StartInvincible( float duration = _INVINCIBLE_DURATION )
		{
			// Applies only to characters active now; the leader and later spawns are not affected.
			for ( int count = m_chara_list.Count, j = 0; j < count; j++ ) {
				m_chara_list[j].StartInvicible( duration );
			}
		}
	}

}
