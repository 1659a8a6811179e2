/*
 * Screen shown after a failed stage: "GAME OVER" over the stage's last frame, darkened, with
 * RETRY and SELECT as on the result screen.
 */
using Game.Framework;

namespace life_born
{
	class GameOverState : ResultState
	{
		public GameOverState(GameFrameworkApp game)
			: base(game)
		{
		}

		public override void Initialize()
		{
		}

		protected override void DrawInfo()
		{
			Framework.m_spriteFont.DrawText(SpriteFont.Align.CENTER, m_spriteBatch, "GAME OVER", 480, 200, 1);
		}

		public override void OnEnter(GameStateType prevState)
		{
			Open(2);
			AddButton("RETRY", () => Manager.ChangeState(prevState, 0.6f));
			AddButton("SELECT", () => Framework.ChangeStateViaWaitScreen(GameStateType.STAGE_SELECT));
			Start();

			GameFrameworkApp.Sound.PlayBgm("over");
		}
	}
}
