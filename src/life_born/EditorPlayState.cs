/*
 * Runs a stage for test play from the editor and overlays two touch buttons. OnEnter loads a
 * bitmap font, builds EDIT and RESTART buttons with it, and forces the play phase to PLAY. Update
 * advances the play timer, runs the shared play logic and then checks the buttons for taps. The
 * EDIT button switches to FIELD_EDIT and the RESTART button requests FIELD_EDIT_PLAY.
 * LoadEditLevel reads the stage from a temporary file under /Documents/. OnExit drops the buttons
 * and removes the font texture by the key it was registered under.
 */
using life_born;
using Game.Framework;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using System.Collections.Generic;


namespace life_born {
    class EditorPlayState : PlayState {
        //--------------------------------------------------------------------------------
        // 表示物
        //--------------------------------------------------------------------------------
        private Texture2D m_fontTexture;
        private SpriteFont m_spriteFont;

        // メニューボタン
        private List<MenuButton> m_menuButtons;


        //--------------------------------------------------------------------------------
        // constructor
        //--------------------------------------------------------------------------------
        public EditorPlayState(GameFrameworkApp game) : base(game) {
        }

        // -----------------------------------------------------
        // フォント関係の初期化
        // -----------------------------------------------------
        private void uiInit(SpriteFont font) {
            // The button list exists only between OnEnter and OnExit, because uiTerm sets it to
            // null. Update and uiDraw assume it is present.
            m_menuButtons = new List<MenuButton>();

            // Editボタン
            MenuButton editButton = new MenuButton(
                font, "EDIT", 0, new Vector3( 850, 10, 0 ), new Vector2( 100, 20 )
                );
            // A single tap on EDIT calls EditorAction. Both handlers ignore their button and side
            // arguments.
            editButton.m_inputEventSingleTap += new EventMenuTouchInput( this.EditorAction );
            m_menuButtons.Add( editButton );

            // Restartボタン
            MenuButton restartButton = new MenuButton(
                font, "RESTART", 0, new Vector3(850, 40, 0), new Vector2(100, 20)
                );
            restartButton.m_inputEventSingleTap += new EventMenuTouchInput( this.RestartAction );
            m_menuButtons.Add( restartButton );
        }
        private void uiTerm() {
            m_menuButtons.Clear();
            m_menuButtons = null;
        }

        //--------------------------------------------------------------------------------
        // 描画処理
        //--------------------------------------------------------------------------------
        private void uiDraw(){
            foreach (MenuButton mb in m_menuButtons) {
                mb.Draw( null, m_spriteBatch );
            }
        }


        //--------------------------------------------------------------------------------
        // ステート関係
        //--------------------------------------------------------------------------------
        public override void OnEnter(GameStateType prevState){
            base.OnEnter( prevState );
            // The font description and its page texture load separately. The texture is registered
            // under "mplus-1m-regular", and OnExit must pass that same key to
            // TextureManager.Remove.
            var font = BmFont.FontLoader.Load( "/Application/content/font/mplus-1p-regular/mplus-1m-regular.fnt" );
            m_fontTexture = TextureManager.Load( "/Application/content/font/mplus-1p-regular/mplus-1m-regular_0.png", "mplus-1m-regular" );
            m_spriteFont = new SpriteFont( font, m_fontTexture );

            uiInit( m_spriteFont );

            // This is set after base.OnEnter so the play phase starts as PLAY whatever the base
            // left it as.
            m_playState = PlayState.PlayStateType.PLAY;
        }

        public override void OnExit(GameStateType nextState){
            // Buttons are torn down before the font they render with is released, and the base
            // exit runs last.
            uiTerm();

            TextureManager.Remove( "mplus-1m-regular" );
            m_fontTexture = null;
            m_spriteFont = null;
            base.OnExit( nextState );
        }


        // 更新
        public override void Update( float delta ) {
            // プレイ時間を追加.
            m_playTimer += delta;

            updatePlay( delta );

            //メニューボタンのタッチ判定
            foreach ( MenuButton mb in m_menuButtons ) {
                // The loop stops at the first button that reports a tap, so one frame triggers at
                // most one button handler.
                if ( mb.CheckSingleTap() ) {
                    break;
                }
            }
        }

        // 2D描画
        public override void DrawEdit2D( Camera2D in_camera ){
            /* -------------------------------------------
             * 簡易エディタ用 2D表示
             * ------------------------------------------ */
            uiDraw();
        }

        public override bool LoadEditLevel( GameStateType prevState ) {
            // The stage comes from the file named by EditorState.TMP_STAGE_FNAME in /Documents/,
            // not from the packaged level folder.
            return m_stageManager.LoadLevelXml( "/Documents/" + EditorState.TMP_STAGE_FNAME );
        }


        public void EditorAction( MenuButton b, bool right_side ) {
            // The 0.6f passed here is the same value as every other ChangeState call in these
            // files.
            Manager.ChangeState( GameStateType.FIELD_EDIT, 0.6f );
        }

        public void RestartAction( MenuButton b, bool right_side ) {
            // Restart requests FIELD_EDIT_PLAY, so the stage is read again from the temporary file
            // through LoadEditLevel.
            Manager.ChangeState( GameStateType.FIELD_EDIT_PLAY, 0.6f );
        }
    }
}
