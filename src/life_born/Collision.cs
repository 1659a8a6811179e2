/*
 * Tests whether a point lies inside an axis-aligned rectangle, counting points on the edges as
 * inside.
 */
using Sce.PlayStation.Core;

namespace life_born {
	public static class Collision {
		public static bool TestContains(Rectangle bound, Vector2 pos) {
			if (bound.X > pos.X || bound.X + bound.Width < pos.X) return false;
			if (bound.Y > pos.Y || bound.Y + bound.Height < pos.Y) return false;
			return true;
		}
	} // public class Collision
} // namespace life_born
