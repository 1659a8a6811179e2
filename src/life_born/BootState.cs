/*
 * Runs the boot screen as a stage machine advanced by Update: stage 0 hands the request list to
 * the shared loader and workers, stage 1 polls until loading ends and tracks progress, stage 2
 * starts terrain map generation on a worker thread, stage 3 waits for that thread's flag and
 * builds the map texture, and the next update switches to the main menu. An animated loading
 * sprite cycles frames from the "menu" atlas group throughout. OnExit runs the framework's
 * post-boot setup.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Game.Framework;

namespace life_born {
	class BootState : GameState<GameStateType> {
		/// <summary>
		/// Stage 0 starts loading, 1 polls it, 2 launches map generation, 3 waits for the map,
		/// anything higher changes state.
		/// </summary>
		int loadStage;
		ResourceLoader loader;
		List<ResourceRequest> files;
		/// <summary>
		/// Fraction of requests finished, from 0 to 1; 30 of 60 gives 0.5.
		/// </summary>
		float progress;
		long startTime;
		long finishTime;
		/// <summary>
		/// Written by the worker and read by the update thread, both under syncObject.
		/// </summary>
		volatile bool finishFlag;
		private object syncObject = new object();
		SpriteBatch m_spriteBatch;
		AnimationSprite m_loadingSpr;

		public BootState(GameFrameworkApp game) : base(game) {
			loadStage = 0;
			loader = Framework.m_loader;
			progress = 0.0f;
		}

		public override void Initialize() {
			// Resetting the stage and flag makes a fresh entry rerun the whole sequence.
			loadStage = 0;
			finishFlag = false;
			files = new List<ResourceRequest> {
				new ResourceRequest("content/texture/menubg/waitscreen.png", "waitscreen"),
				new ResourceRequest("content/texture/depth.png", "depth"),
				new ResourceRequest("shaders/GaussH.cgx", "GaussH"),
				new ResourceRequest("shaders/GaussV.cgx", "GaussV"),
				new ResourceRequest("shaders/Transition.cgx", "Transition"),
				new ResourceRequest("content/texture/menubg/transition.png", "transition_mask"),
				new ResourceRequest("content/game.cfg", "config"),
				new ResourceRequest("content/font/jiyunotsubasa/jiyunotsubasa_0.png", "base-font"),
				new ResourceRequest("content/font/jiyunotsubasa/jiyunotsubasa.fnt", "base-font"),
				new ResourceRequest("content/font/jiyunotsubasa/jiyunotsubasa_small_0.png", "base-small"),
				new ResourceRequest("content/font/jiyunotsubasa/jiyunotsubasa_small.fnt", "base-small"),
				// 日本語フォント.
				new ResourceRequest("content/font/mplus-1p-regular/mplus-1m-regular_0.png", "mplus-font"),
				new ResourceRequest("content/font/mplus-1p-regular/mplus-1m-regular.fnt", "mplus-font"),
				// SE.
				new ResourceRequest("content/se/dead1_f.wav", "dead0", 3),
				new ResourceRequest("content/se/dead1_m.wav", "dead1", 3),
				new ResourceRequest("content/se/dead2_f.wav", "dead2", 3),
				new ResourceRequest("content/se/dead2_m.wav", "dead3", 3),
				new ResourceRequest("content/se/item1.wav", "star", 0),
				new ResourceRequest("content/se/item2.wav", "suicide", 0),
				new ResourceRequest("content/se/item3.wav", "item", 3),
				new ResourceRequest("content/se/explosion.wav", "explosion", 2),
				new ResourceRequest("content/se/cancel.wav", "cancel", 0),
				new ResourceRequest("content/se/kettei.wav", "enter", 0),
				new ResourceRequest("content/se/menu-024.wav", "select", 0),
				new ResourceRequest("content/se/pause.wav", "pause", 0),
				new ResourceRequest("content/se/result.wav", "clear", 0),
			};
			// Adds 32 background textures, bg00 through bg31, with two-digit zero-padded names.
			for (int i = 0; i < 32; i++) {
				string suffix = string.Format("{0:D2}", i);
				files.Add(new ResourceRequest("content/texture/bg/"+suffix+".png", "bg"+suffix));
			}
			files.AddRange(WaitScreenState.LoadingMenuResourceList());
			

			progress = 0.0f;
			// Progress divides this shared counter by files.Count, so it must start from zero.
			Framework.m_loadCount = 0;
		}
		public override void Shutdown() {
		}
		public override void OnEnter(GameStateType prevState) {
			m_spriteBatch = new SpriteBatch(Framework.Graphics,4);
			Dictionary<string, UnifiedTextureInfo> menu_texture = TextureInfoManager.GetTextureInfo("menu");
			// The "menu" group must already hold menu/loading0.png, since indexing a null group
			// throws; the sprite steps through 4 frames every 0.16 s.
			m_loadingSpr = new AnimationSprite(menu_texture["menu/loading0.png"], Framework.m_menuMat, 1, "menu/loading", 0.16f,4);
			// A 64-pixel-tall sprite lands at Y 470, leaving 10 pixels between its bottom and 544.
			m_loadingSpr.Position.Y = Prj.Defs.SCREEN_HEIGHT - m_loadingSpr.Size.Y - 10.0f;
		}
		public override void OnExit(GameStateType nextState) {
			m_loadingSpr = null;
			m_spriteBatch.Dispose();
			m_spriteBatch = null;

			//フレームワーク設定.
			Framework.PostBootSetup();
		}

		// 更新.
		public override void Update(float delta) {

			if (loadStage == 0) {
				startTime = Framework.stopwatch.ElapsedMilliseconds;
				loader.StartLoading(files.ToArray(), Framework.m_workers);
				loadStage++;
			} else if (loadStage == 1) {
				// A true result is treated as completion; otherwise progress is recomputed from
				// the shared count.
				bool finished = loader.FinishLoading(false);
				if (!finished) {
					progress = (float)Framework.m_loadCount / files.Count;
				} else {
					progress = 1.0f;
					finishTime = Framework.stopwatch.ElapsedMilliseconds;
					loadStage++;
				}
			}
			else if (loadStage == 2) {
				// レベル生成.
				int index = 0;
				// The seed is drawn on this thread before the worker starts, so the lambda
				// captures a fixed value.
				int seed = Prj.Rand.Random_Int(0x7ffffffe, Prj.Rand.Type.COMMON);
				Framework.m_workers[index].Start(() => {
					Singleton<HeightFieldInst>.Instance.CreateMap(seed);
					
					// The flag is set under the lock, and PulseAll wakes any thread waiting on
					// syncObject.
					lock (syncObject) {
						finishFlag = true;
						Monitor.PulseAll(syncObject);
					}
				}, false);
				loadStage++;
				
			}
			else if (loadStage == 3) {
				// Taking the same lock means the texture is built only after the worker has
				// reported CreateMap finished.
				lock (syncObject) {
					if (finishFlag) {
						// マップ生成
						Singleton<HeightFieldInst>.Instance.CreateTexture();
						loadStage++;
					}
				}
			}
			else {
				// The early return skips the sprite update on the frame that changes state.
				Manager.ChangeState(GameStateType.MAIN_MENU, 0.6f);
				return;
			}
			m_loadingSpr.Update(delta);
		}

		// 描画前.
		public override void DrawPre() {
		}

		// 描画.
		public override void Draw() {
			// The batch is rebuilt every frame and holds only the loading sprite.
			m_spriteBatch.ClearSprite();
			m_spriteBatch.DrawSprite(m_loadingSpr);
			m_spriteBatch.Draw();
		}


		/// <summary>
		/// Cycles frames named name plus index plus ".png" from the "menu" group; frame 0 comes
		/// from the constructor.
		/// </summary>
		class AnimationSprite : Sprite{
			public AnimationSprite(UnifiedTextureInfo textureInfo, 
								   SpriteMaterial material,
								   int zIndex,
			                       string name,
			                       float animationWait,
			                       int spriteCount) : base (textureInfo, material, zIndex) {
				m_spriteName = name;
				m_animationWait = animationWait;
				m_timer = 0.0f;
				m_spriteCount = spriteCount;
				m_spriteIndex = 0;
			}
			public void Update( float delta ) {
				// Once the timer reaches the wait, it resets to zero and drops any overshoot; at
				// 1/60 s per frame and a wait of 0.16, the tenth update advances, and the index
				// wraps 0, 1, 2, 3, 0.
				m_timer += delta;
				if( m_timer < m_animationWait ) {
					return;
				}
				m_timer = 0.0f;
				m_spriteIndex++;
				if( m_spriteIndex >= m_spriteCount ) {
					m_spriteIndex = 0;
				}
				Dictionary<string,UnifiedTextureInfo> menu_infos = TextureInfoManager.GetTextureInfo("menu");
				SetTextureInfo(menu_infos[m_spriteName + m_spriteIndex + ".png"]);
			}
			string m_spriteName;
			float m_animationWait;
			float m_timer;
			int m_spriteCount;
			int m_spriteIndex;
		}

	}

}
