/*
 * Screen shown after a failed stage.
 */
namespace life_born
{
	class GameOverState : GameState<GameStateType>
	{
		public GameOverState(GameFrameworkApp game)
			: base(game)
		{
		}

		public override void Update(float delta)
		{
		}

		public override void DrawPre()
		{
		}

		public override void Draw()
		{
		}

		public override void OnEnter(GameStateType prevState)
		{
		}

		public override void OnExit(GameStateType nextState)
		{
		}
	}
}
