/*
 * Holds a plain sprite record: an atlas UV rectangle, a position with Z depth, colour, scale,
 * pivot and rotation. On-screen size is derived as texel size times scale. A static comparison
 * orders sprites by depth.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Game.Framework
{
	/// <summary>
	/// Sprite
	///  Game.Fromework 仮置き
	/// </summary>
	public class AbsSprite
	{
	}

	public class SpriteB: AbsSprite
	{
		public Vector2		UVSize		= Vector2.One;
		public Vector2		UVOffset;
		public Vector3		Position;
		public Rgba			Color		= new Rgba( 255, 255, 255, 255 );
		public Vector2		Scale		= Vector2.One;
		public Vector2		Center;
		public float		Rotation;
		private float		_width;
		private float		_height;
		public float		Width
		{
			get
			{
				// Scaled size: a sprite 64 texels wide at Scale.X 0.5 reports 32.
				return	_width*Scale.X;
			}
		}
		public float		Height
		{
			get
			{
				return	_height*Scale.Y;
			}
		}

		/// <summary>
		/// The texture constructor keeps the full UV range (offset zero, size one).
		/// </summary>
		public		SpriteB		( Texture2D	texture )
		{
			this._width = texture.Width;
			this._height = texture.Height;
		}

		public		SpriteB		( UnifiedTextureInfo textureInfo )
		{
			SetTextureInfo( textureInfo );
		}

		public SpriteB clone()
		{
			// All fields are value types, so the shallow copy is fully independent of the source.
			return ( SpriteB )this.MemberwiseClone();
		}

		public		void		SetColor	( Rgba	in_color )
		{
			this.Color = in_color;
		}

		public		void		SetTextureInfo(	UnifiedTextureInfo	textureInfo )
		{
			this.UVOffset.X = textureInfo.u0;
			this.UVOffset.Y	= textureInfo.v0;
			this.UVSize.X	= textureInfo.uvw;
			this.UVSize.Y	= textureInfo.uvh;
			this._width		= textureInfo.w;
			this._height	= textureInfo.h;
		}

		public static int CompareZDepthBackToFront( SpriteB sprite01, SpriteB sprite02 )
		{
			// Higher Z sorts first: a deeper sprite02 returns 1, which places sprite01 after it.
			if ( sprite02.Position.Z - sprite01.Position.Z > 0 ) {
				return 1;
			} else if ( sprite02.Position.Z - sprite01.Position.Z < 0 ) {
				return -1;
			} else {
				return 0;
			}
		}
	}

	public class AbsSpriteBuffer
	{
		public		virtual	void			Add					( AbsSprite spr )
		{
		}
	}

}
