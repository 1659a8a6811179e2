/*
 * Demo play that explains the game.
 */
using Sce.PlayStation.Core.Input;

using Game.Framework;

namespace life_born
{
	/// <summary>
	/// The first creature follows the first path of the loaded config, so the config needs at least
	/// one path.
	/// </summary>
	class DemoPlayState : PlayState
	{
		Path m_demoPath;		// デモ用パス

		public DemoPlayState(GameFrameworkApp game)
			: base(game)
		{
		}

		public override void OnEnter(GameStateType prevState)
		{
			base.OnEnter(prevState);

			// 先頭キャラはgame.cfgのパスに沿って動く
			m_demoPath = GameConfigData.Conf.PathList[0];
			PlayManager.charaManager.SetDemoPath(m_demoPath);

			m_playState = PlayStateType.PLAY;
		}

		public override void Update(float delta)
		{
			m_playTimer += delta;

			updatePlay(delta);

			// 決定、タップ、パスの終端でメインメニューに戻る
			GamePadData pad = InputManager.Instance.padData;
			ITouch touch = TouchFactory.get_touch();
			// The demo ends on Enter, on a single tap, or once the timer times the demo speed
			// reaches the path's total length.
			if((pad.ButtonsDown & GamePadButtons.Enter) != 0 || touch.getTouchGesture().getSingleTap() > 0
				|| m_playTimer*DebugInfo.DebDemoCharaSpeed >= m_demoPath.TotalLength) {
				Framework.ChangeStateViaWaitScreen(GameStateType.MAIN_MENU);
			}
		}
	}
}
