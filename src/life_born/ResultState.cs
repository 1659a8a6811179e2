/*
 * Result screen shown after a cleared stage.
 */
namespace life_born
{
	class ResultState : GameState<GameStateType>
	{
		public ResultState(GameFrameworkApp game)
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
