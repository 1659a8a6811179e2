/*
 * Test cases of TestState; none is registered or reachable, so each does nothing.
 */
namespace life_born
{
	class TestParticle : TestBase {}
	class TestHeightField : TestBase {}
	class WaitScreenTest : TestBase {}
	class Water2DTest : TestBase {}
	class PurchaseTest : TestBase {}
}
