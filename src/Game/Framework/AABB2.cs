/*
 * 2D axis-aligned box as centre and half size.
 */
using Sce.PlayStation.Core;

namespace Game.Framework
{
	public struct AABB2
	{
		public Vector2 c;	// centre
		public Vector2 r;	// half size
	}
}
