/*
 * Converts colours between RGB and HSV, with hue in degrees and saturation and value on the same
 * scale as the RGB components. FromRgb builds an instance from a Vector3 read as (r, g, b). ToRgb
 * maps an instance back to an opaque Rgba and can rotate the hue by an offset. The H setter wraps
 * hue into 0..360, but the constructor writes the fields directly and does not wrap.
 */
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
namespace Game.Framework
{
	public class ColorHSV
	{
		float _h, _s, _v;

		public float H{
			get{
				return _h;
			}
			set{
				// Wraps out-of-range hues, so 370 is stored as 10.
				_h = FMath.Repeat( value, 0, 360);
			}
		}

		public float S{
			get{
				return _s;
			}
			set{
				_s = value;
			}
		}
		public float V{
			get{
				return _v;
			}
			set{
				_v = value;
			}
		}

		public ColorHSV Clone()
		{
			return ( ColorHSV ) MemberwiseClone();
		}

		//constructor
		public ColorHSV( float hue=0, float saturation=1, float brightness=1)
		{
			_h = hue;
			_s = saturation;
			_v = brightness;
		}


		//static
		public static ColorHSV FromRgb( Vector3 rgb)
		{
			float r = rgb.X, g=rgb.Y, b=rgb.Z;
			float max_c = FMath.Max( r, FMath.Max( g, b));
			float min_c = FMath.Min( r, FMath.Min( g,b ));
			float bright = max_c;
			float h, s;

			if( max_c == min_c)
			{
				h = 0;
				s = 0;
			}else
			{
				float diff = max_c - min_c;
				// Picks the hue sector from the largest channel. For (1, 0.5, 0): r is max, diff
				// 1, h = 0.5, giving 30 degrees with s = 1 and v = 1.
				if( max_c == r) h = (g-b)/ diff;
				else if( max_c == g) h = (b-r)/diff +2;
				else h = (r-g)/diff +4;
				h = h * 60;
				// Only the red sector can give a negative value here.
				if( h <0) h +=360;
				s = diff / max_c;
			}
			return new ColorHSV(h, s, bright);
		}

		public static Rgba ToRgb( ColorHSV hsv, float hofs=0)
		{
			float v = hsv.V;
			float s = hsv.S;
			float r,g,b;
			if( s== 0)
			{
				r = v;
				g = v;
				b = v;
			}else
			{
				// Splits the hue into a sector index and a fraction p. For H = 30: hue 0.5, index
				// 0, p 0.5, so q = v*(1-0.5*s). With s = v = 1 this gives (1, 0.5, 0), which
				// matches the FromRgb example.
				float hue = FMath.Repeat( hsv.H +hofs, 0,360)/60;
				int index = (int) FMath.Floor( hue);
				float p = hue - index;

				float q=0;
				// In even sectors q rises with p, and in odd sectors it falls.
				if( index %2 ==0)
				{
					q = v * (1-(1-p)*s);
				}else
				{
					q = v* (1- p * s );
				}
				float t = v *(1-s);
				switch( index)
				{
				case 0:
					r = v;
					g = q;
					b = t;
					break;
				case 1:
					r = q;
					g = v;
					b = t;
					break;
				case 2:
					r = t;
					g = v;
					b = q;
					break;
				case 3:
					r = t;
					g = q;
					b = v;
					break;
				case 4:
					r = q;
					g = t;
					b = v;
					break;
				case 5:
					r = v;
					g = t;
					b = q;
					break;
				// Any index outside 0..5 produces white.
				default:
					r = 1;
					g = 1;
					b = 1;
					break;
				}
			}
			return new Rgba( new Vector4( r,g,b,1));
		}
	}
}
