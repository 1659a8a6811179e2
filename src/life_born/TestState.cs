/*
 * Hosts one test object, chosen by m_state, as a game state. OnEnter creates the test object,
 * gives it the graphics context and camera, and starts it. Update and Draw forward to the object,
 * and Draw also prints a marker line. The Back button returns to MAIN_MENU.
 */
using life_born;
using Game.Framework;
using Sce.PlayStation.Core;

namespace life_born {
    class TestBase {
		protected Sce.PlayStation.Core.Graphics.GraphicsContext Graphics;
		protected Camera2D Camera;
		public void base_init( Sce.PlayStation.Core.Graphics.GraphicsContext gc, Camera2D cam ) {
            Graphics = gc;
            Camera = cam;
        }

		public virtual void start() {}
		public virtual void end() {}
		public virtual void update( float delta ) {}
        public virtual void draw( LineBuffer lb ) {}
    }

    public class TestState : GameState<GameStateType> {
        public enum TestId {
			PARTICLE,
            HEIGHT_FIELD,
			WAIT_SCREEN,
			WATER2D,
			PURCHASE,
 			MAX,
		}

		TestBase m_test;
		/// <summary>
		/// No case in the switch matches MAX, so m_test stays null and only the marker and Back
		/// handling run until m_state holds another value.
		/// </summary>
		TestId m_state = TestId.MAX;

        public TestState(GameFrameworkApp game) : base(game) {
        }

        // 初期化
        public override void OnEnter(GameStateType prevState) {
			switch ( m_state ) {
				case TestId.PARTICLE:
					m_test = new TestParticle();
					break;
				case TestId.HEIGHT_FIELD:
					m_test = new TestHeightField();
					break;
				case TestId.WAIT_SCREEN:
					m_test = new WaitScreenTest();
					break;
				case TestId.WATER2D:
					m_test = new Water2DTest();
					break;
				case TestId.PURCHASE:
					m_test = new PurchaseTest();
					break;
			}

			if( m_test != null ) {
				// base_init runs before start so start can already use Graphics and Camera.
				m_test.base_init( Graphics, Camera );
				m_test.start();
			}
		}
        public override void OnExit(GameStateType nextState) {
			if( m_test != null ) {
				m_test.end();
				// Setting m_test to null makes Update and Draw skip the finished test.
				m_test = null;
			}
        }

        // 更新
        public override void Update(float delta) {
			if( m_test != null ) {
				m_test.update( delta );
			}
			if ( ( InputManager.Instance.padData.ButtonsDown & Sce.PlayStation.Core.Input.GamePadButtons.Back ) != 0 ) {
				Manager.ChangeState( GameStateType.MAIN_MENU, 0.6f );
			}
		}
        public override void DrawPre() {
		}

		// 描画
		public override void Draw() {
			Framework.debugString.WriteLine( "!!! TEST !!!" );

			if( m_test != null ) {
				m_test.draw( Framework.m_lineBuffer );
			}
		}
	}
}
