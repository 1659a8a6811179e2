/*
 * Runs the game: the entry point builds the framework app, and the app owns the shared sound,
 * camera, worker threads, resource loader, fonts, error display and the screen state manager.
 * Initialize creates these, hooks AddResource up as the loader callback so that each loaded asset
 * is filed into the texture, sound, shader, font or config store by its category, registers every
 * screen state and starts BOOT. PostBootSetup expects the font textures and font files to be
 * registered already; it builds the fonts, then restores save data and sound options. Each Update
 * advances the transition and then either the error dialog or the current state by a fixed step,
 * and Render draws the states and then the error overlay. Terminate releases everything, with the
 * manager shutdowns coming after base.Terminate.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Prj;

namespace life_born
{
	public class AppMain
	{
		public static void Main(string[] args)
		{
			using (var game = new GameFrameworkApp())
			{
				game.Run(args);
			}
		}
	}

	public class GameFrameworkApp : Game.Framework.GameFramework
	{
		/// <summary>
		/// Static, so the Sound property can be read without an instance. AddResource routes sound
		/// and bgm assets through it, so it must be created before any load runs.
		/// </summary>
		private static Game.Framework.SoundManager m_sound = null;
		private GameStateManager<GameStateType>	m_stateManager = null;
		public ulong appCounter = 0;
		private bool m_pause = false;
		/// <summary>
		/// While above zero, Update keeps running even when paused and counts this down once per
		/// frame, so it steps a set number of frames forward.
		/// </summary>
		private int forwardFrame = 0;
		public static Game.Framework.SoundManager Sound
		{
			get { return m_sound; }
		}

		public GameStateManager<GameStateType> StateManager
		{
			get { return m_stateManager; }
		}

		public bool PauseFlag
		{
			get { return m_pause; }
		}
		
		private Camera2D m_camera = null;

		public Camera2D Camera
		{
			get { return m_camera; }
		}

		public GameData m_gameData = null;
		public GameSequence		m_gameSequence = null;
		
		public Game.Framework.ThreadWorker[] m_workers = null;
		public Game.Framework.ResourceLoader m_loader = null;
		public int m_loadCount = 0;

		
		public Game.Framework.SpriteFont m_spriteFont = null;
		public Game.Framework.SpriteFont m_spriteFontSmall;

		public Game.Framework.SpriteFont m_systemFont = null;
		public Game.Framework.SpriteMaterial m_menuMat = null;

		public GameFrameworkApp()
		{
		}

		/// <summary>
		/// Loader callback: it logs each asset and drops a null resource without counting it. Any
		/// non-null resource is counted, including categories it ignores and "dat" files that match
		/// none of the cases below.
		/// </summary>
		private void AddResource(string index, string filename, int param, string category, object resource)
		{
			string status = (resource != null) ? "ok" : "error";
			// The extension keeps its dot, so "base.fnt" gives ".fnt", which the "dat" branch
			// compares against.
			var ext = System.IO.Path.GetExtension(filename);
			System.Console.Write("load #{0} {1} ( {2} {3} )\n", index, filename, category, status);

			
			// リソース置き場を共通化しているので、
			// カテゴリーに合わせた振り分けが必要
			if (null == resource) {
				return;
			}
			
			// Each as cast yields null when the object does not match its category, and that null
			// is passed on to the store.
			switch (category)
			{
			case "texture":
				{
					var res = resource as Texture2D;
					Game.Framework.TextureManager.SetTexture(res, index);
					break;
				}
			case "sound":
				{
					var res = resource as Sce.PlayStation.Core.Audio.Sound;
					Sound.AddSE(res, index, param);
					break;
				}
			case "bgm":
				{
					var res = resource as Bgm;
					Sound.AddBgm(res, index);
					break;
				}
			case "shader":
				{
					var res = resource as ShaderProgram;
					Game.Framework.ShaderManager.SetShader(res, index);
					break;
				}
			case "dat":
				{
					// "config" is checked by index before the extension tests, so that entry
					// always goes to GameConfigData whatever its file type.
					if (index == "config") {
						var res = resource as byte[];
						GameConfigData.LoadConfig(res);
					}
					else if (ext == ".fnt")
					{
						var res = resource as byte[];
						var fontFile = BmFont.FontLoader.Load(res);
						Game.Framework.FontManager.SetFontFile(fontFile, index);
					}
					else if (ext == ".xml")
					{
						var res = resource as byte[];

						var textureInfo = Game.Framework.UnifiedTexture.GetDictionaryTextureInfo(res);
						Game.Framework.TextureInfoManager.SetTextureInfo(textureInfo, index);
					}
				}
				break;
			default:
				break;
			}

			m_loadCount++;
		}

		/// <summary>
		/// Loads the menu texture and its atlas info directly rather than through the loader, so
		/// the menu material is ready before any boot loading.
		/// </summary>
		public void LoadContent()
		{
			Game.Framework.TextureManager.Load("/Application/content/texture/menu.png", "menu");
			Game.Framework.TextureInfoManager.SetTextureInfo(Game.Framework.UnifiedTexture.GetDictionaryTextureInfo("/Application/content/texture/menu.xml"), "menu");

			Game.Framework.ShaderManager.GetShader("Sprite");
			Game.Framework.ShaderManager.GetShader("SpriteIR");

			m_menuMat = new Game.Framework.SpriteMaterial(Game.Framework.TextureManager.GetTexture("menu"));
			CommonMessageData.LoadData ();
		}
		
		/// <summary>
		/// Only drops references. The fonts are rebuilt in PostBootSetup.
		/// </summary>
		public void UnLoadContent()
		{
			m_menuMat = null;
			m_systemFont = null;
			m_spriteFontSmall = null;
			m_spriteFont = null;
		}

		/// <summary>
		/// Fonts are built from textures and font files that share one key, so "base-font" needs
		/// both a texture and a .fnt entry under that name.
		/// </summary>
		public void PostBootSetup()
		{
			// フォントの初期化
			var baseTexture = Game.Framework.TextureManager.GetTexture("base-font");
			var baseFontFile = Game.Framework.FontManager.GetFontFile("base-font");
			m_spriteFont = new Game.Framework.SpriteFont(baseFontFile, baseTexture);


			var baseSmallTexture = Game.Framework.TextureManager.GetTexture("base-small");
			var baseSmallFontFile = Game.Framework.FontManager.GetFontFile("base-small");
			m_spriteFontSmall = new Game.Framework.SpriteFont(baseSmallFontFile, baseSmallTexture);


			var mPlusTexture = Game.Framework.TextureManager.GetTexture("mplus-font");
			var mPlusFontFile = Game.Framework.FontManager.GetFontFile("mplus-font");
			m_systemFont = new Game.Framework.SpriteFont(mPlusFontFile, mPlusTexture);
			
			// トランジションマスクの設定
			m_stateManager.InitTransition(Game.Framework.TextureManager.GetTexture("transition_mask"));
			
			//データファイル読み込み
			if(GameDataFile.Exists())
			{
				// A failed load sets ErrorFlag and queues the LOAD_ERROR dialog. While that dialog
				// exists, Update runs it instead of the current state.
				if(!GameDataFile.Load())
				{
					GameDataFile.ErrorFlag = true;
					m_errorState.CreateDialog(CommonMessageData.MessageType.LOAD_ERROR);
				}
			}
			else
			{
				// With no save file, the in-memory data is reset to its cleared state and written
				// out.
				GameDataFile.Data.Clear();
				if(GameDataFile.Save(false))
				{
					m_errorState.CreateDialog(CommonMessageData.MessageType.SAVE_ERROR);
				}
			}
			
			//保存されているオプション設定を反映
			bool bgmFlag = (GameDataFile.Data.Option.BgmOffFlag == false) ? true : false;
			bool seFlag = (GameDataFile.Data.Option.SeOffFlag == false) ? true : false;
			Sound.m_bgmEnable = bgmFlag;
			Sound.m_seEnable = seFlag;
		}

// デバッグ線がらみの機能を切ったので、開放しておく
		public Game.Framework.LineBuffer	m_lineBuffer = null;

		private InputSetting m_inputSetting = null;
		public ErrorDispState m_errorState = null;

		/// <summary>
		/// Order matters here: m_errorState must exist before the first Update or Render, which
		/// call it unconditionally. The sound manager must also exist before the loader can deliver
		/// sounds to AddResource.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize(Defs.FRAME_WIDTH, Defs.FRAME_HEIGHT);
			DebugInit();
			Game.Framework.TextureManager.Initialize();

			m_errorState = new ErrorDispState(this);

			m_sound = new Game.Framework.SoundManager(false, false);
			m_camera = new Camera2D(Defs.SCREEN_WIDTH, Defs.SCREEN_HEIGHT);
			m_gameSequence = new GameSequence();

			// スレッド処理の準備
			m_workers = new Game.Framework.ThreadWorker[Defs.THREAD_COUNT];
			for (int i = 0; i < m_workers.Length; ++i)
			{
				m_workers[i] = new Game.Framework.ThreadWorker(System.Threading.ThreadPriority.Normal);
			}

			// リソース読み込みスレッドの準備
			m_loader = new Game.Framework.ResourceLoader("/Application/");
			// Every asset the loader finishes goes through AddResource. m_loadCount starts at zero
			// so it counts this session's loads.
			m_loader.LoadAction = AddResource;
			m_loadCount = 0;

			// 共存リソース
			LoadContent ();

			m_inputSetting = new InputSetting();

			// ゲーム内のどのステートを最初に切り替えるか
			m_stateManager = new GameStateManager<GameStateType>(this);
			m_stateManager.AddState(GameStateType.BOOT, new BootState(this));
			m_stateManager.AddState(GameStateType.PLAY, new PlayState(this));

			m_stateManager.AddState(GameStateType.STAGE_SELECT, new StageSelectState(this));
			m_stateManager.AddState(GameStateType.MAIN_MENU, new MainMenuState(this));
			m_stateManager.AddState(GameStateType.RESULT, new ResultState(this));
			m_stateManager.AddState(GameStateType.GAME_OVER, new GameOverState(this));
			m_stateManager.AddState(GameStateType.FIELD_EDIT, new EditorState(this));
			m_stateManager.AddState(GameStateType.FIELD_EDIT_PLAY, new EditorPlayState(this));

			m_stateManager.AddState(GameStateType.WAIT_SCREEN, new WaitScreenState(this));

			// ゲーム説明デモ
			m_stateManager.AddState(GameStateType.DEMO_PLAY, new DemoPlayState(this));

			m_stateManager.AddState(GameStateType.OPTIONS, new OptionsState(this));
			m_stateManager.AddState(GameStateType.CREDITS, new CreditsState(this));

			// BOOT runs first; the other states are reached from there.
			m_stateManager.StartState(GameStateType.BOOT);
		}

		/// <summary>
		/// Terminate assumes Initialize ran, because m_workers is walked without a null check. The
		/// HeightFieldInst singleton is disposed here because it holds a vertex array.
		/// </summary>
		public override void Terminate()
		{
			// VA削除したので破棄しないと駄目
			UnLoadContent();

			// VertexArray使ってるので削除する
			Singleton<HeightFieldInst>.Instance.Dispose();

			// エラー表示を開放
			if(null != m_errorState)
			{
				m_errorState.Shutdown();
				m_errorState = null;
			}
			if(null != m_stateManager)
			{
				m_stateManager.Shutdown();
				m_stateManager = null;
			}

			m_loader = null;
			for (int i = 0; i < m_workers.Length; ++i)
			{
				m_workers[i].Dispose();
				m_workers[i] = null;
			}
			m_workers = null;
			
			m_sound.Dispose();
			m_sound = null;

			m_inputSetting = null;

			base.Terminate();

			Game.Framework.FontManager.Shutdown();
			Game.Framework.ShaderManager.Shutdown();
			Game.Framework.TextureInfoManager.Shutdown();
			Game.Framework.TextureManager.Shutdown();
		}
		

		public override void Update()
		{
			base.Update();

			// ゲーム起動から進めたフレームをカウント
			appCounter++;

			if (forwardFrame > 0 || !m_pause)
			{
				// A fixed step of about 1/29.97 s, so state timing goes by frame count rather than
				// by real elapsed time.
				var seconds = 0.033366702f;
				m_stateManager.UpdateTransition(seconds);
				
				// The transition keeps advancing while an error dialog is shown, but the current
				// state is frozen until the dialog is gone.
				if(m_errorState.ErrorExists())
				{
					// エラー表示を専用ステートのように更新
					m_errorState.Update(seconds);
					m_errorState.UpdateCoroutine();					
				}
				else
				{
					m_stateManager.Update(seconds);
				}

				if (forwardFrame > 0)
				{
					forwardFrame--;
				}
			}
			// sound manager をゲーム（ポーズメニューが無い）側で進行する
			m_sound.Update(appCounter);
		}

		/// <summary>
		/// DrawPre comes before the frame buffer is bound, because it may create and draw into
		/// render targets of its own.
		/// </summary>
		public override void Render()
		{
			// レンダターゲットが必要であれば作る。
			m_stateManager.DrawPre();

			// どこに描くかをセットする
			graphics.SetFrameBuffer(null);
			// 実際描く先（スクリーンのフレームバッファにセットしてある解像度が返ってくる）
			var fb = graphics.GetFrameBuffer();
			graphics.SetViewport(0, 0, fb.Width, fb.Height);
			
			// 背景をクリア
			graphics.SetClearColor(0, 0, 0, 255);
			// デプスバッファを初期値に戻す（手前から1.0の深さまでを描画してよい）
			graphics.SetClearDepth(1.0f);
			graphics.Clear();
			// デプスの機能を有効にしてデプスバッファを更新するように設定する（重なる時は手前のみを描画する）
			graphics.Enable(EnableMode.DepthTest);
			graphics.SetDepthFunc(DepthFuncMode.GEqual, true);
			m_stateManager.Draw();
			// The error overlay is drawn after the states.
			m_errorState.Draw();
			graphics.Disable(EnableMode.CullFace);
			DebugRender();
			base.Render();
		}

		/// <summary>
		/// Stores the target in the wait screen, then switches to WAIT_SCREEN with a 0.6 argument.
		/// If that state is not a WaitScreenState, the switch still happens but no target is
		/// stored.
		/// </summary>
		public void ChangeStateViaWaitScreen(GameStateType newState)
		{
			WaitScreenState waitState = (m_stateManager.GetState (GameStateType.WAIT_SCREEN)) as WaitScreenState;
			if(null != waitState)
			{
				waitState.RequestState (newState);
			}
			m_stateManager.ChangeState (GameStateType.WAIT_SCREEN, 0.6f);
		}


		/// <summary>
		/// Calls to this method are only compiled into DEBUG builds.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private void DebugInit()
		{
			m_lineBuffer = new Game.Framework.LineBuffer(graphics, graphics.Screen, Defs.LINE_NUM_MAX);
		}

		[System.Diagnostics.Conditional("DEBUG")]
		private void DebugRender()
		{
			// The buffer is cleared after each render, so debug lines must be added again every
			// frame.
			if (null != m_lineBuffer)
			{
				var cameraMat = m_camera.GetMatrix(graphics.Screen);
				m_lineBuffer.Render(cameraMat);
				m_lineBuffer.Clear();
			}
		}
	}
}
