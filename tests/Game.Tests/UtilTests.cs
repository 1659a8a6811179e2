/*
 * Checks the bounds of Rand and the lookups of QuadTree. Init(3, ...) splits 800×800 into 8×8
 * cells of 100, and each object is registered in the smallest cell that holds all of it. A lookup
 * by Morton number returns the objects in that cell and in each cell above it.
 */
using System.Collections.Generic;
using Xunit;
using Prj;
using life_born;

namespace Game.Tests
{
	public class UtilTests
	{
		[Fact]
		public void RandomRangesKeepTheirBounds()
		{
			bool min = false, max = false;
			for (int i = 0; i < 10000; i++)
			{
				float f = Rand.Random_Range(2.0f, 5.0f);
				Assert.InRange(f, 2.0f, 5.0f);
				// The float range includes 2 and never returns 5.
				Assert.NotEqual(5.0f, f);
				Assert.InRange(Rand.Random_value(Rand.Type.GAME), 0.0f, 1.0f);
				int n = Rand.Random_Int(1, 6);
				Assert.InRange(n, 1, 6);
				min |= n == 1;
				max |= n == 6;
			}
			// Over 10000 draws, both 1 and 6 come up, so the int range includes its upper bound.
			Assert.True(min && max);
		}

		[Fact]
		public void QuadTreeFindsObjectsInTheCellAndItsAncestors()
		{
			// 800x800 in 8x8 cells of 100
			var tree = new QuadTree<string>();
			tree.Init(3, 0, 0, 800, 800);
			var a = new OBJECT_FOR_TREE<string>("a");
			tree.Regist(10, 10, 20, 20, a);										// top-left cell
			tree.Regist(10, 10, 790, 790, new OBJECT_FOR_TREE<string>("b"));		// whole space
			tree.Regist(710, 710, 720, 720, new OBJECT_FOR_TREE<string>("c"));	// bottom-right cell
			tree.Regist(150, 10, 250, 20, new OBJECT_FOR_TREE<string>("d"));		// across cells: top-left quarter

			// A box in the top-left cell finds a, plus b and d from the cells above it, but not c.
			Assert.Equal(new[] { "a", "b", "d" }, Find(tree, 30, 30, 40, 40));
			Assert.Equal(new[] { "b", "c" }, Find(tree, 730, 730, 740, 740));
			Assert.Equal(new[] { "a", "b", "c", "d" }, Find(tree, 0, 0, 799, 799));
			Assert.True(a.Remove());
			Assert.Equal(new[] { "b", "d" }, Find(tree, 30, 30, 40, 40));
		}

		private static string[] Find(QuadTree<string> tree, float left, float top, float right, float bottom)
		{
			var found = new List<string>();
			// The Morton number of the box picks its cell. The results are sorted so the test does
			// not depend on the order they are found in.
			tree.GetAllCollisionList2(tree.GetMortonNumber(left, top, right, bottom), found);
			found.Sort();
			return found.ToArray();
		}
	}
}
