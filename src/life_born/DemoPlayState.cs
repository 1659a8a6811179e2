/*
 * Demo play that explains the game.
 */
namespace life_born
{
	class DemoPlayState : PlayState
	{
		public DemoPlayState(GameFrameworkApp game)
			: base(game)
		{
		}
	}
}
