/*
 * Defines the base for positioned game objects, which hold a position and a two-step death flag
 * pair. It also defines a collidable subclass that records a collision category and offers an
 * empty collision callback for overriding. Each object carries a counter that lets derived classes
 * fire a periodic effect on every eighth update.
 */
using Game.Framework;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using System;
using Math = System.Math;

namespace life_born
{
	/// <summary>
	/// ポジションへゲームオブジェクトの生成
	/// ポジションの取得
	/// </summary>
	public class GameObject
	{
		private const	int			DISTURB_INTERVAL = 7;	// 水面画像処理の間隔(減算回数)

		public	bool				IsDead			{ get; set; }	// 処理終了リクエスト
		public	bool				DeadRequest		{ get; set; }
		public	Vector3				Position;			// 座標

		protected		int			disturb_counter;	// 水面画像処理間隔カウンター
		/// <summary>
		/// Shared by all instances and wrapped with &amp; DISTURB_INTERVAL, so successive objects
		/// start their counters at 0, 1, …, 7, 0 and their periodic effects land on different
		/// frames.
		/// </summary>
		private	static	int			disturb_base;		// 初期カウンター値作成用

		public GameObject( Vector3 pos )
		{
			Position = pos;
			IsDead = false;
			DeadRequest = false;
			disturb_counter = disturb_base;
			disturb_base++;
			disturb_base &= DISTURB_INTERVAL;
		}

		public virtual void Initialize( Vector3 pos )
		{
			Position = pos;
			IsDead = false;
			DeadRequest = false;
		}

		public virtual void Update( float delta )
		{
		}

		protected bool	checkDisturb()
		{
			disturb_counter++;
			// The interval constant acts as a bit mask, so the counter cycles 0..7 and this
			// returns true once in eight calls, e.g. 7 + 1 = 8, 8 & 7 = 0.
			disturb_counter &= DISTURB_INTERVAL;
			return disturb_counter == 0;
		}
	}

	/// <summary>
	/// 衝突可能オブジェクト
	/// </summary>
	public class Collidable : GameObject
	{
		protected CollisionType	m_collisionType;	// コリジョン種別

		public CollisionType CollisionType	{
			get	{	return m_collisionType;	}
		}

		public Collidable( Vector3 pos, CollisionType colli_type ) : base( pos )
		{
			m_collisionType	= colli_type;
		}

		/// <summary>
		/// 衝突時呼び出し
		/// </summary>
		/// <param name="other">当たった相手</param>
		public virtual void OnCollision( Collidable other )
		{
		}
	}
}
