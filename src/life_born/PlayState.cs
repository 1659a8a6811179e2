/*
 * Runs one stage of play: an opening caption, then the main loop of characters, obstacles and
 * collisions, then the hand-off on game over or clear. Update branches first on pause mode, then
 * on stage phase. OnEnter creates the managers and render resources and loads the level, and
 * OnExit releases them, so each session, restarts included, rebuilds everything. DrawPre renders
 * characters, obstacle trails and particles offscreen and blurs them. Draw then composes
 * background, stage, obstacles, the blurred glow, characters and the 2D HUD.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;

using Game.Framework;

namespace life_born
{
	class PlayState : GameState<GameStateType>
	{
		/// <summary>
		/// Pause mode sits on top of the stage phase: PAUSE freezes whichever PlayStateType is
		/// current.
		/// </summary>
		private enum PlayGameMode{
			GAME,
			PAUSE
		}

		/// <summary>
		/// Only OPENING, PLAY and GAME_OVER are assigned in this class.
		/// </summary>
		protected enum PlayStateType{
			OPENING,
			PLAY,
			GAME_OVER,
			EDIT
		}

		private const int BlurOffscreenWidth = 960;
		private const int BlurOffscreenHeight = 544;

		protected StageManager 		m_stageManager;
		private Camera2D			camera;
		private	int					m_stageNumber;

		/// <summary>
		/// Accumulates delta on every GAME-mode update since OnEnter. It is passed to each particle
		/// emit and render as their shared time base.
		/// </summary>
		protected float				m_playTimer = 0f;
		protected PlayManager		m_playManager;
		protected ObstacleManager	m_obstacleManager;
		
		// 2Dの描画
		SpriteBuffer m_charaSprite;
		SpriteBuffer m_obstacleSprite;
		TrailBuffer	m_obstacleTrail;

		protected SpriteBatch	m_spriteBatch;
		Sprite		m_chrNumSpr;
		Sprite		m_infoBgSpr;
		Sprite[]	m_pearlNumSpr;
		
		MenuButton	m_pauseButton;

		// 操作説明用
		List<AnimData> VitaAnim = new List<AnimData>{
			new AnimData{ name = "menu/vita_00.png", frame = 6 },
			new AnimData{ name = "menu/vita_01.png", frame = 6 },
			new AnimData{ name = "menu/vita_00.png", frame = 6 },
			new AnimData{ name = "menu/vita_02.png", frame = 6 }
		};
		
		AnimPlay	m_howto;
		Sprite		m_howtoSpr;
		
		// 背景
		Background	m_background;
		FrameBuffer	m_blurFrameBuffer;
		Texture2D	m_blurRenderTexture;
		Gauss		m_gauss;
		
		PointParticle	m_pointParticle;
		
		LineBuffer		m_lineBufferChara;
		
		SimpleSprite	m_renderSpr;
		Composite		m_composite;

		// プレイヤ人数目標
		int m_charaAimingCount;

		// General
		GraphicsContext graphics;

		bool				m_editorMode;
		bool				m_editPlay;

		// メニューステートに渡す用
		public float Score {get; private set;}
		public int CharaCount {get; private set;}
		public int StageNumber {
			get { return m_stageNumber; }
			set { m_stageNumber = value;}
		}
		public int PearlCount {get; private set;}
		public int Aiming { get { return m_charaAimingCount; } }

		// ゲームモードによって制御を分ける
		private PlayGameMode m_playGameMode;
		/// <summary>
		/// m_timer counts the opening down, and m_endTimer measures the wait after clearing the
		/// stage or losing.
		/// </summary>
		private float		 m_timer, m_endTimer;
		private MenuPause	 m_pause;
		private NoiseShake 	 m_camShake;
		
		protected PlayStateType m_playState;

        public PlayState(GameFrameworkApp game)
			: base(game)
		{
			m_playTimer = 0f;
			m_stageNumber = 0;			// ステージ番号不正に付きとりあえず0

			graphics = Framework.Graphics;
			this.camera = this.Framework.Camera;
		}
		
		/// <summary>
		/// Returns true once the 2.5-second countdown set in OnEnter falls below zero. A tap or
		/// Enter sets the timer to -1, which ends the opening on the next call: for example, -1
		/// minus 0.016 is below zero.
		/// </summary>
		private bool updateOpening(float delta)
		{
			bool end = false;
			
			if(m_howto != null) {
				m_howto.NextFrame(delta);
				m_howtoSpr.SetTextureInfo(m_howto.GetTextureInfo());
			}
			
			m_timer -= delta;
			if(m_timer < 0.0f) {
				m_timer = -1.0f;
				end = true;
			}
			
			GamePadData pad = InputManager.Instance.padData;
			ITouch touch = TouchFactory.get_touch();
			if((pad.ButtonsDown & GamePadButtons.Enter) != 0 || touch.getTouchGesture().getSingleTap() > 0) {
				m_timer = -1.0f;
			}
			
			return end;
		}
		
		private void unlockNextLevel()
		{
			// Unlocks the stage after the one recorded in the game sequence.
			GameDataFile.Data.UnlockStage(Framework.m_gameSequence.Stage + 1);
		}

		protected void updatePlay(float delta)
		{
			ColorHueRotate.Update(delta*1.0f);
		
 			m_stageManager.Update(delta);

			m_background.Update(delta, camera);
			// 障害物の更新
			m_obstacleManager.Update(delta, camera);

			// Characters get speed 0 whenever the stage is not scrolling the camera.
			float charaSpeed = m_stageManager.IsMovingCamera ? m_stageManager.m_stageData.CharaSpeed : 0;

			// キャラの更新
			PlayManager.charaManager.Update(delta, charaSpeed, camera, Framework.m_workers);

			// 当たり判定確認
			PlayManager.collisionManager.Update( delta, m_obstacleManager.ObstaclesList, camera, Framework.m_workers);

			// Demo play never reaches the game-over or stage-clear checks below.
			if (Framework.m_gameSequence.IsDemoMode) {
				return;
			}

			// プレイヤの人数が0になってしまったら、ゲームオーバー
			if( PlayManager.charaManager.CharaCount <= 0 ) {
				// After the phase switch, updatePlay is no longer called. GAME_OVER then waits for
				// this shake to end.
				m_camShake.Start(0.4f);
				
				m_endTimer = 0;
				m_playState = PlayStateType.GAME_OVER;
			}
			// ゴールに到達したら、クリア、どかーん！集計画面に飛ぶ
			else if( m_stageManager.IsStageClear ) {
				// Counts time since the stage was cleared. Once 2 seconds have passed, the result
				// is recorded.
				m_endTimer += delta;
				if(m_endTimer >= 2) {
					CharaCount = PlayManager.charaManager.CharaCount;
					// Score is the survivor ratio to the stage target: for example, 30 of 50 gives
					// 0.6.
					Score = (float)CharaCount/m_charaAimingCount;
					
					// データを記録
					GameDataFile.Data.RegistScoreData(StageNumber, CharaCount, PearlCount);
					
					unlockNextLevel();
					
					// Passing -1 switches to the result screen without a transition.
					Manager.ChangeState(GameStateType.RESULT, -1.0f);
				}
			}
		}
		
		private void updateBackground(float delta)
		{
			m_background.Update(delta, camera);
		}

		public override void Update(float delta)
		{

			// While paused, the stage phase is not updated at all; only the pause menu runs.
			switch(m_playGameMode) {
				case PlayGameMode.GAME:
					UpdateGame(delta);
					break;
				case PlayGameMode.PAUSE:
					UpdatePause(delta);
					break;
			}
		}
		
		public void UpdateGame(float delta)
		{
			m_playTimer += delta;
			
			switch(m_playState) {
				case PlayStateType.OPENING:
					if(updateOpening(delta)) {
						m_playState = PlayStateType.PLAY;
					}
					break;
				case PlayStateType.PLAY:
					updatePlay(delta);
					break;
				case PlayStateType.GAME_OVER:
					updateBackground(delta);
					
					m_endTimer += delta;
					// Waits until the death shake has stopped and at least one second has passed.
					if(m_camShake.Enabled == false && m_endTimer >= 1) {
						unlockNextLevel();
						Manager.ChangeState(GameStateType.GAME_OVER, -1.0f);
					}
					break;
			}
			
			// The shake advances in every phase, including the opening.
			m_camShake.Update(delta);
			
			// ゲーム中はポーズ開始処理
			if(m_playState != PlayStateType.OPENING && m_playState != PlayStateType.GAME_OVER && m_stageManager.IsStageClear == false) {
				GamePadData pad = InputManager.Instance.padData;
				
				if((pad.ButtonsDown & GamePadButtons.L) != 0 || m_pauseButton.CheckSingleTap()) {
					GameFrameworkApp.Sound.PlaySE("pause", 1.0f, 1.0f, false, true);
					m_pause.Start();
					m_playGameMode = PlayGameMode.PAUSE;
				}
			}
		}
		
		private void UpdatePause(float delta)
		{
			// Update returns true once an entry is chosen, and Decided is read only then.
			if(m_pause.Update(delta)) {
				switch(m_pause.Decided) {
				case MenuPause.RetState.RESUME:
					m_playGameMode = PlayGameMode.GAME;
					break;
				case MenuPause.RetState.RESTART:
					// Changing to PLAY runs OnExit and then OnEnterExec on this same instance,
					// which rebuilds the whole stage.
					Manager.ChangeState(GameStateType.PLAY, 0.6f);
					break;
				case MenuPause.RetState.QUIT:
					Framework.ChangeStateViaWaitScreen(GameStateType.STAGE_SELECT);
					break;
				}
			}
			else {
				GamePadData pad = InputManager.Instance.padData;
				
				// L closes the pause menu without a choice, the same button that opened it.
				if((pad.ButtonsDown & GamePadButtons.L) != 0) {
					GameFrameworkApp.Sound.PlaySE("cancel", 1.0f, 1.0f, false, true);
					m_playGameMode = PlayGameMode.GAME;
				}
			}
		}
		
		public override void DrawPre()
		{
			// Both draw passes use the same shaken camera matrix, so the glow layer lines up with
			// the screen pass.
			Matrix4 mat = Camera.GetMatrix(this.Graphics.Screen, m_camShake.Offset);
			
			// The obstacle buffers are filled here and drawn again in Draw, so DrawPre must run
			// before Draw each frame.
			m_obstacleSprite.Clear();
			m_obstacleTrail.Clear();
			
			Graphics.SetFrameBuffer(m_blurFrameBuffer);
			Graphics.SetViewport(0,0,m_blurFrameBuffer.Width,m_blurFrameBuffer.Height);
			// Cleared to transparent black, so only what is drawn here adds to the scene when it
			// is blended additively in Draw.
			Graphics.SetClearColor(0.0f,0.0f,0.0f,0.0f);
			Graphics.Clear();
			
			m_charaSprite.Clear();
			if(m_lineBufferChara != null) {
				m_lineBufferChara.Clear();
			}
			PlayManager.charaManager.Draw(m_charaSprite, m_lineBufferChara, Framework.m_lineBuffer, Framework.m_workers);
			
			if(m_lineBufferChara != null) {
				m_lineBufferChara.RenderFirst();
				m_lineBufferChara.RenderDraw(mat);
			}
			
			m_obstacleManager.Draw(m_obstacleSprite, m_obstacleTrail, Framework.m_lineBuffer);
			m_obstacleSprite.RenderFirst();
			// The trail is drawn into the blur target with the bloom texture here, and with the
			// plain weed texture in Draw.
			Graphics.SetTexture(0, PlayManager.textureWeedBloom);
			m_obstacleTrail.RenderFirst();
			m_obstacleTrail.RenderDraw(mat);
			Graphics.SetTexture(0,PlayManager.textureParticle);
			if(m_pointParticle != null)
				m_pointParticle.Render(mat, m_playTimer);
			
			// Blurs the offscreen result. Draw adds m_gauss.Texture on top of the scene.
			m_gauss.RenderImage(m_blurRenderTexture);
		}
		
		public override void Draw()
		{
			Matrix4 mat = camera.GetMatrix(this.Graphics.Screen, m_camShake.Offset);
			
			m_background.DrawBG(mat, camera.VisibleArea.Position);
			m_stageManager.Draw(Framework.m_lineBuffer);
			
			Graphics.SetTexture(0, PlayManager.textureObstacle);
			m_obstacleSprite.RenderDraw(mat);
			Graphics.SetTexture(0, PlayManager.textureWeed);
			m_obstacleTrail.RenderDraw(mat);
			
			// Draws the unblurred offscreen texture, flipped vertically as set in initRender.
			m_renderSpr.Render();
			// One/One additive blending lets the blurred layer and the caustics only brighten the
			// scene. Alpha blending is restored afterwards for the goal and characters.
			Graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.One, BlendFuncFactor.One);
			m_composite.RenderDraw(m_gauss.Texture);
			
			m_background.DrawCaustics(mat, camera.VisibleArea.Position);
			Graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			
			// ゴールの歯車
			m_stageManager.DrawGoal(Framework.m_lineBuffer, ref mat);

			// Characters are drawn last among the world layers, so they sit above obstacles and
			// effects.
			Graphics.SetTexture(0, PlayManager.textureUnified);
			m_charaSprite.Render(mat);

			Draw2D();
		}
		
		private void Draw2D()
		{
			m_spriteBatch.ClearSprite();
			
			switch(m_playState) {
				case PlayStateType.OPENING:
					{
					// 暗くする
					Sprite scrim = new Sprite((SpriteMaterial)null, 0);
					scrim.SetColor( new Rgba(0,0,0,0xA6) );
					scrim.Size = Prj.Defs.SCREEN_SIZE;
					m_spriteBatch.DrawSprite(scrim);
					// Stage numbers are 0-based here, so stage 0 shows as STAGE 1.
					Framework.m_spriteFont.DrawText( SpriteFont.Align.CENTER, m_spriteBatch, "STAGE " + (StageNumber + 1), 480, 272, 1);
					
					if(m_howtoSpr != null)
						m_spriteBatch.DrawSprite(m_howtoSpr);
					break;
					}
				default:
					if(Framework.m_gameSequence.IsDemoMode) {
						// NOP
					}
					else {
						// キャラ人数
						m_spriteBatch.DrawSprite(m_infoBgSpr);
						m_spriteBatch.DrawSprite(m_chrNumSpr);
						string text = PlayManager.charaManager.CharaCount.ToString();
						Framework.m_spriteFontSmall.DrawText(SpriteFont.Align.RIGHT, m_spriteBatch, text, 886, 5, 1);
						
						// 獲得パール
						for(int i = 0; i < PearlCount; i++) {
							// GetPearl caps PearlCount at STAGE_PEARL_MAX, which keeps i inside
							// m_pearlNumSpr.
							m_spriteBatch.DrawSprite(m_pearlNumSpr[i]);
						}
						
						m_pauseButton.Draw(null, m_spriteBatch);
					}
					break;
			}
			
			// Hook for subclasses; it does nothing in this class.
			DrawEdit2D(camera);

			// The pause overlay is queued after the HUD, so it is drawn over it.
			if(m_playGameMode == PlayGameMode.PAUSE) {
				m_pause.Draw(m_spriteBatch);
			}

			// Flushes everything queued since ClearSprite in one batch.
			m_spriteBatch.Draw();
		}
		
		public virtual void DrawEdit2D(Camera2D in_camera)
		{
			// NONE
		}
		
		public override void OnEnter(GameStateType prevState)
		{
			Score = 0;
			CharaCount = 0;

			StageNumber = Framework.m_gameSequence.Stage;
			PearlCount = 0;

			m_editorMode				= Framework.m_gameSequence.IsEditMode;
			m_editPlay					= DebugInfo.DebEditPlay;
			// Placeholder target, replaced from the stage data once the level has loaded.
			m_charaAimingCount	= 50; // normal

			m_playState = PlayStateType.OPENING;
			m_timer		= 2.5f;
			m_endTimer	= 0;
			
			m_playGameMode = PlayGameMode.GAME;
			m_pause = new MenuPause(Framework);
			m_camShake = new NoiseShake();
			m_playTimer = 0f;
            // Fresh managers are created on every entry, and OnExit disposes of them.
            m_playManager = new PlayManager(this);

			m_obstacleManager = new ObstacleManager();
			m_stageManager	= new StageManager(graphics, camera, m_obstacleManager, PlayManager.collisionManager);

			initRender();

			camera.Reset();

			// Subclasses can load an edited level instead. When LoadEditLevel returns false, the
			// numbered stage loads.
			if (!LoadEditLevel(prevState))
				m_stageManager.LoadLevel( m_stageNumber, m_editorMode || m_editPlay );

            // Spawning comes after loading, because the initial count is read from the loaded
            // stage.
            PlayManager.charaManager.InitialSpawn(m_stageManager.InitialCharNum);
			m_charaAimingCount = m_stageManager.m_stageData.Aiming;
			
			// BGM
			GameFrameworkApp.Sound.PlayBgm("game", 1.0f, true);
		}
		
		public virtual bool LoadEditLevel(GameStateType prevState)
		{
			return false;
		}

		public override void OnExit(GameStateType nextState)
		{
			// BGM
			GameFrameworkApp.Sound.StopBgm();
		
			m_camShake = null;
			m_pause.Dispose();
			m_pause = null;
			
            PlayManager.charaManager.RemoveAllChara();
			m_obstacleManager.Clear();
			
			m_stageManager.Dispose();

			termRender();

			if (m_playManager != null) {
				m_playManager.Dispose();
				m_playManager = null;
			}

			m_obstacleManager = null;
			m_stageManager	= null;
		}
		
		private void initRender()
		{
			int max_obstaclesprite = Prj.Defs.OBSTACLE_SPR_NUM_MAX;
			int max_obstacletrail = Prj.Defs.OBSTACLE_TRAIL_POLY_NUM_MAX;
			
			m_charaSprite = new SpriteBuffer(graphics, graphics.Screen, 513);
			m_obstacleSprite= new SpriteBuffer(graphics, graphics.Screen, max_obstaclesprite);
			m_obstacleTrail = new TrailBuffer(graphics, graphics.Screen, max_obstacletrail);
			
			m_spriteBatch = new SpriteBatch(this.Graphics, 128);
			
			var	mat = new SpriteMaterial(TextureManager.GetTexture("menu"));
			var	textureInfo = TextureInfoManager.GetTextureInfo("menu");
			
			m_chrNumSpr = new Sprite(textureInfo["menu/player00_l.png"], mat, 1);
			m_chrNumSpr.Position.X = 810;
			m_chrNumSpr.Position.Y = 5;
			
			// Pearl icons sit in a row 30 pixels apart starting at x=810, so index 2 is at 870.
			m_pearlNumSpr = new Sprite[Prj.Defs.STAGE_PEARL_MAX];
			for(int i = 0; i < m_pearlNumSpr.Length; i++) {
				m_pearlNumSpr[i] = new Sprite(textureInfo["menu/Item03_00.png"], mat, 1);
				m_pearlNumSpr[i].Position.X = 810 + 30*i;
				m_pearlNumSpr[i].Position.Y = 35;
			}
			
			// The how-to animation is created only while the option flag is unset, and the flag is
			// set straight away. In later sessions m_howto and m_howtoSpr stay null, and every
			// user of them checks for that.
			if(GameDataFile.Data.Option.Initialed == false) {
				m_howto = new AnimPlay(VitaAnim, textureInfo);
				m_howtoSpr = new Sprite(textureInfo["menu/vita_00.png"], mat, 1);
				m_howtoSpr.Position = Prj.Defs.SCREEN_SIZE/2.0f;
				m_howtoSpr.Position.Y +=  120;
				m_howtoSpr.Center = new Vector2(0.5f, 0.5f);
				GameDataFile.Data.Option.Initialed = true;
			}
			
			m_infoBgSpr = new Sprite(textureInfo["menu/info_bg.png"], mat, 0);
			// Center.X of 1 anchors the panel's right edge at the screen's right edge.
			m_infoBgSpr.Position.X = Prj.Defs.SCREEN_WIDTH;
			m_infoBgSpr.Center.X = 1.0f;
			
			m_pauseButton = new MenuButton(new Sprite(textureInfo["menu/pause_icon.png"], mat, 0), -1, new Vector3(896, 0, 1));
			
			m_background = new Background(graphics);
			m_background.Init();
			
			m_blurFrameBuffer = new FrameBuffer();
			// Render target behind m_blurFrameBuffer. Gauss reads it in DrawPre, and m_renderSpr
			// draws it in Draw.
			m_blurRenderTexture = new Texture2D(BlurOffscreenWidth,BlurOffscreenHeight,false,PixelFormat.Rgba,PixelBufferOption.Renderable);
			m_blurFrameBuffer.SetColorTarget(m_blurRenderTexture, 0);
			m_gauss = new Gauss(graphics,BlurOffscreenWidth,BlurOffscreenHeight);
			
			m_pointParticle = new PointParticle(graphics, graphics.Screen);
			
			m_lineBufferChara = new LineBuffer(graphics, graphics.Screen, 7680);
			m_lineBufferChara.LineWidth = 3.0f;
			Chara.SetTrailColor();
			
			m_renderSpr = new SimpleSprite(Graphics, m_blurRenderTexture, null, null);
			m_renderSpr.SetTextureVFlip();
			m_composite = new Composite(graphics, true);
		}
		
		/// <summary>
		/// Releases what initRender created. Each field is set to null, so a second call skips it.
		/// </summary>
		private void termRender()
		{
			if(m_background != null) {
				m_background.Dispose();
				m_background = null;
			}
			
			m_howtoSpr = null;
			m_howto = null;
			
			m_pearlNumSpr = null;
			m_chrNumSpr = null;
			m_infoBgSpr = null;
			
			m_pauseButton = null;
			
			if(m_charaSprite != null) {
				m_charaSprite.Dispose();
				m_charaSprite = null;
			}
			
			if(m_obstacleSprite != null) {
				m_obstacleSprite.Dispose();
				m_obstacleSprite = null;
			}
			
			if(m_spriteBatch != null) {
				m_spriteBatch.Dispose();
				m_spriteBatch = null;
			}
			
			if(m_obstacleTrail != null) {
				m_obstacleTrail.Dispose();
				m_obstacleTrail = null;
			}
			
			if(m_composite != null) {
				m_composite.Dispose();
				m_composite = null;
			}
			
			if(m_renderSpr != null) {
				m_renderSpr.Dispose();
				m_renderSpr = null;
			}
			
			if(m_lineBufferChara != null) {
				m_lineBufferChara.Dispose();
				m_lineBufferChara = null;
			}
			
			if(m_pointParticle != null) {
				m_pointParticle.Dispose();
				m_pointParticle = null;
			}
			
			if(m_gauss != null) {
				m_gauss.Dispose();
				m_gauss = null;
			}
			
			if(m_blurRenderTexture != null) {
				m_blurRenderTexture.Dispose();
				m_blurRenderTexture = null;
			}
			
			if(m_blurFrameBuffer != null) {
				m_blurFrameBuffer.Dispose();
				m_blurFrameBuffer = null;				
			}
		}
		
		public void EmitCharaParticle(Vector2 in_pos)
		{
			m_pointParticle.EmitDeadReaction(in_pos, m_playTimer);
		}
		
		public void EmitCharaParticleLarge(Vector2 in_pos)
		{
			m_pointParticle.EmitLargeDeadReaction(in_pos, m_playTimer);
		}
		
		public void EmitItemParticle(Vector2 in_pos)
		{
			m_pointParticle.EmitItemGet(in_pos, m_playTimer);
		}
		
		public void EmitPearlParticle(Vector2 in_pos)
		{
			m_pointParticle.EmitPearlGet(in_pos, m_playTimer);
		}
		
		public void EmitStarParticle(Vector2 in_pos)
		{
			// Picks a random hue offset below 360, then passes that offset and the offset plus 180
			// to get two colors from the rotating hue.
			var hrand = Prj.Rand.Random_Range(360.0f, Prj.Rand.Type.COMMON);
			m_pointParticle.EmitStarGet(in_pos, m_playTimer, ColorHueRotate.GetColor(hrand), ColorHueRotate.GetColor(hrand+180.0f));
		}
		
		public void EmitCorpseParticle(Vector2 in_pos, Vector2 in_dir)
		{
			m_pointParticle.EmitCorpseReaction(in_pos, in_dir, m_playTimer);
		}
		
		public void EmitBombParticle(Vector2 in_pos, float radius)
		{
			m_pointParticle.EmitBombReaction(in_pos, radius, m_playTimer);
		}
		
		public void DisturbWater(Vector2 in_pos, float scale = 0.3f, byte col = 0x40)
		{
			// The default scale and value byte are forwarded unchanged to the water surface.
			m_background.m_water2d.Disturb(in_pos, scale, col);
		}
		
		public void CameraShake(float t = 0.4f)
		{
			m_camShake.Start(t);
		}

		public void GetPearl()
		{
			// Clamped to STAGE_PEARL_MAX so the HUD loop never indexes past the icon array.
			PearlCount += 1;
			if(PearlCount > Prj.Defs.STAGE_PEARL_MAX)
				PearlCount = Prj.Defs.STAGE_PEARL_MAX;
		}
	}
	
	/// <summary>
	/// A single hue shared by all callers. updatePlay advances it by delta each frame, and GetColor
	/// reads it with an offset.
	/// </summary>
	public static class ColorHueRotate
	{
		static ColorHSV m_hsv = new ColorHSV(0,1,1);
	
		static public void Update(float r)
		{
			m_hsv.H += r;
		}
		
		static public Rgba GetColor(float r)
		{
			return ColorHSV.ToRgb(m_hsv, r);
		}
	}
}
