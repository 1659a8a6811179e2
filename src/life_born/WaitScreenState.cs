/*
 * Loading screen shown between the menu and gameplay. The caller sets the target state with
 * RequestState before entering. OnEnter saves the game if it changed, releases the resources of
 * the side being left, and starts loading the resource list for the target. Update polls the
 * shared loader until it finishes and then changes to the requested state. Draw shows only the
 * "waitscreen" sprite.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using Game.Framework;

namespace life_born {
    class WaitScreenState : GameState<GameStateType> {
        /// <summary>
        /// 0 while resources load; 1 once loading has finished.
        /// </summary>
        private int loadStage;                          // ロード工程
        private ResourceLoader loader;
        private int fcount;
        private float progress;
        /// <summary>
        /// This stays NONE until RequestState is called, and NONE takes the default branch in
        /// OnEnter, which loads the menu resources.
        /// </summary>
        private GameStateType m_requestState;
        private SpriteBatch m_spriteBatch;
        private Sprite m_waitScreenSpr;

        public WaitScreenState(GameFrameworkApp game) : base(game) {
            loadStage = 0;
            loader = Framework.m_loader;
            fcount = 0;
            progress = 0;
            m_requestState = GameStateType.NONE;
        }

        public override void Initialize() {
        }

        public override void Shutdown() {
        }

        public override void OnEnter(GameStateType prevState) {
            m_spriteBatch = new SpriteBatch( Framework.Graphics, 32 );
            m_waitScreenSpr = new Sprite(
                new SpriteMaterial(
                    TextureManager.GetTexture( "waitscreen" )
                    ),
                    0
                );

            // セーブ
            if ( GameDataFile.Save( true ) ) {
                Framework.m_errorState.CreateDialog( life_born.CommonMessageData.MessageType.SAVE_ERROR );
            }

            // Gameplay targets release the menu set and then load the game set; any other target
            // does the reverse. Releasing first keeps both sets from being held at once.
            switch ( m_requestState ) {
            case GameStateType.PLAY:
            case GameStateType.RESULT:
            case GameStateType.GAME_OVER:
            case GameStateType.DEMO_PLAY:
            case GameStateType.FIELD_EDIT:
                ReleaseLoadingMenu();
                StartLoadingGame();
                break;

            default:
                ReleaseLoadingGame();
                StartLoadingMenu();
                break;
            }
        }

        public override void OnExit(GameStateType nextState) {
            m_waitScreenSpr = null;
            // The sprite batch is created in each OnEnter and disposed here, so Draw is only valid
            // between the two.
            m_spriteBatch.Dispose();
            m_spriteBatch = null;
        }

        public override void Update(float delta) {
            // fcount is 0 only before any StartLoding. In that case polling is skipped and the
            // state change is requested immediately.
            if ( loadStage == 0 && fcount > 0 ) {
                // ロード工程0 (リソースのロード)
                bool complete = loader.FinishLoading(false);
                if ( !complete ) {
                    // Progress is the share of finished requests. For example,
                    // Framework.m_loadCount at 5 of the 20 game requests gives 0.25.
                    progress = (float)Framework.m_loadCount / fcount;
                    // まだ終わってない
                    return;
                }
                progress = 1.0f;
                // Returning here delays the state change by one frame after loading completes.
                loadStage++;
                return;
            }
            // ロード工程1 (complete)
            Manager.ChangeState( m_requestState, 0.6f );
        }

        public override void DrawPre() {
        }

        public override void Draw() {
            m_spriteBatch.ClearSprite();
            m_spriteBatch.DrawSprite( m_waitScreenSpr );
            m_spriteBatch.Draw();
        }

        public void RequestState( GameStateType rs ) {
            m_requestState = rs;
        }

        void StartLoding( System.Collections.Generic.List<ResourceRequest> files ) {
            loadStage = 0;
            // fcount is the number of requests: 3 for the menu list and 20 for the game list.
            fcount	= files.Count;
            progress = 0;
            // The shared counter is reset here so progress measures only this batch.
            Framework.m_loadCount = 0;

            loader.StartLoading( files.ToArray(), Framework.m_workers );
        }



        public static System.Collections.Generic.List<ResourceRequest> LoadingMenuResourceList() {
            return new System.Collections.Generic.List<ResourceRequest>() {
                new ResourceRequest( "content/bgm/start.mp3", "start", 0 ),
                new ResourceRequest( "content/texture/menubg/startbg.png", "startbg" ),
                new ResourceRequest( "content/texture/menubg/tutorial00.png", "tutorial" ),
            };
        }

        void StartLoadingMenu() {
            StartLoding( LoadingMenuResourceList() );
        }

        void ReleaseLoadingMenu() {
            // These keys must match the names in LoadingMenuResourceList, or the resources stay
            // loaded.
            GameFrameworkApp.Sound.RemoveBgm( "start" );
            TextureManager.Remove( "startbg" );
            TextureManager.Remove( "tutorial" );
        }

        public static System.Collections.Generic.List<ResourceRequest> LoadingGameResourceList() {
            return new System.Collections.Generic.List<ResourceRequest>() {
                new ResourceRequest( "shaders/PointParticle.cgx", "PointParticle", 0 ),
                new ResourceRequest( "shaders/WaterRipple.cgx", "WaterRipple", 0 ),
                new ResourceRequest( "shaders/HeightField.cgx", "Water", 0 ),
                new ResourceRequest( "shaders/Caustics.cgx", "Caustics", 0 ),

                new ResourceRequest( "content/bgm/game.mp3", "game", 0 ),
                new ResourceRequest( "content/bgm/result.mp3", "result", 0 ),
                new ResourceRequest( "content/bgm/over.mp3", "over", 0 ),


                new ResourceRequest( "content/texture/water_tile.png", "back00" ),
                new ResourceRequest( "content/texture/back01.png", "shore" ),
                new ResourceRequest( "content/texture/goal00.png", "goal" ),

                new ResourceRequest( "content/texture/unified_texture.png", "unified" ),
                new ResourceRequest( "content/texture/unified_texture.xml", "unified" ),

                new ResourceRequest( "content/texture/obstacle0.png", "obstacle0" ),
                new ResourceRequest( "content/texture/obstacle1.png", "obstacle1" ),
                new ResourceRequest( "content/texture/obstacle0.xml", "obstacle0" ),


                new ResourceRequest( "content/texture/weed0.png", "weed0" ),
                new ResourceRequest( "content/texture/weed1.png", "weed1" ),
                new ResourceRequest( "content/texture/weed0.xml", "weed0" ),

                new ResourceRequest( "content/texture/particle.png", "particle" ),
                new ResourceRequest( "content/texture/particle.xml", "particle" ),
            };
        }

        void StartLoadingGame() {
            StartLoding( LoadingGameResourceList() );
        }

        void ReleaseLoadingGame() {
            // Each key here matches a name in LoadingGameResourceList. An entry added to that list
            // needs a matching removal here.
            ShaderManager.Remove( "PointParticle" );
            ShaderManager.Remove( "WaterRipple" );
            ShaderManager.Remove( "Water" );
            ShaderManager.Remove( "Caustics" );

            GameFrameworkApp.Sound.RemoveBgm( "game" );
            GameFrameworkApp.Sound.RemoveBgm( "result" );
            GameFrameworkApp.Sound.RemoveBgm( "over" );

            TextureManager.Remove( "back00" );
            TextureManager.Remove( "shore" );
            TextureManager.Remove( "goal" );

            TextureManager.Remove( "unified" );
            TextureInfoManager.Remove( "unified" );

            TextureManager.Remove( "obstacle0" );
            TextureManager.Remove( "obstacle1" );
            TextureInfoManager.Remove( "obstacle0" );

            TextureManager.Remove( "weed0" );
            TextureManager.Remove( "weed1" );
            TextureInfoManager.Remove( "weed0" );

            TextureManager.Remove( "particle" );
            TextureInfoManager.Remove( "particle" );
        }
    }
}
