/*
 * Moves a menu cursor smoothly between positions by running a Vector3 tween built on Vector3.Lerp
 * and copying its current value into Position on each Update. It then queues its sprite into a
 * sprite buffer at that position when drawing is on.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Game.Framework;
using GameUtil;

namespace life_born
{
	/// <summary>
	/// メニューカーソル
	/// </summary>
	public class MenuCursor : GameObject
	{
		public const float _MOVE_DURATION = 0.125f;

		SpriteB m_sprite;
		TweenControl<Vector3> m_moveTweener;
		
		public bool IsDraw { get; set; }

		public MenuCursor( SpriteB sprite, Vector3 pos )
			: base( pos )
		{
			IsDraw = true;

			m_sprite = sprite;
			m_moveTweener = new TweenControl<Vector3>( Vector3.Lerp );
		}

		public bool IsMoving
		{
			get { return m_moveTweener.IsActive; }
		}

		public override void Update( float delta )
		{
			if( m_moveTweener.IsActive )
			{
				m_moveTweener.Update( delta );
				Position = m_moveTweener.CurrentValue;
			}
			base.Update(delta);
		}

		/// <summary>
		/// Starts from the current Position, so calling this during a glide continues from wherever
		/// the cursor is now.
		/// </summary>
		public void MoveTo( Vector3 end, float duration = _MOVE_DURATION )
		{
			MoveTo( Position, end, duration );
		}

		public void MoveTo( Vector3 start, Vector3 end, float duration = _MOVE_DURATION )
		{
			m_moveTweener.Start( start, end, duration, null );
			// Snaps Position to start at once, because Update only writes Position while the tween
			// is active.
			Position = start;
		}

		/// <summary>
		/// バッファに入れ替え
		/// </summary>
		public virtual void Draw( SpriteBuffer buffer )
		{
			if (!IsDraw)
				return;

			if (buffer!=null && m_sprite!=null)
			{
				// The shared sprite is moved just before being added, so the buffer gets the
				// cursor's latest position.
				m_sprite.Position = Position;
				buffer.Add( m_sprite );
			}
		}

	};

} // namespace life_born
