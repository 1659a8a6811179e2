/*
 * Provides a generic state machine for the game's screens. GameState<T> is the base each screen
 * derives from, and GameStateManager<T> keys instances by T and forwards Update, DrawPre and Draw
 * to the current one. A change requested with ChangeState waits until the end of the manager's
 * Draw. There the finished frame is copied into a texture, the old state exits, the new one enters
 * and an optional transition starts. While a transition is active, state updates are suspended but
 * drawing continues. Each state also owns enumerator coroutines that are stepped once per manager
 * update.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;

using Game.Framework;

namespace life_born
{
	public enum GameStateType
	{
	    TITLE,
		MENU,
		STAGE_SELECT,
		PLAY,
		RESULT,
		GAME_OVER,
		FIELD_EDIT,
		FIELD_EDIT_PLAY,
		NONE,
		BOOT,
		MAIN_MENU,
		WAIT_SCREEN,
		DEMO_PLAY,
		OPTIONS,
		CREDITS
	}

	// ゲームの状態クラス
	public abstract class GameState<T>
	{
		private	GameStateManager<T> 	m_manager;
		private	GraphicsContext 		m_graphics;
		private GameFrameworkApp		m_game;
		private Camera2D				m_camera;
		private List<IEnumerator>		m_microtheads;
		private bool					m_initFlag;
		
		public GameState(GameFrameworkApp game) 
		{
			// Null when the app's StateManager is not a GameStateManager of the same T.
			m_manager	= game.StateManager as GameStateManager<T>;
			m_graphics	= game.Graphics;
			m_game		= game;
			m_camera	= game.Camera;
			m_microtheads = new List<IEnumerator>();
			m_initFlag	= false;
		}
		
		// アップデート
		public abstract void Update(float delta);
		// 描画準備
		public abstract void DrawPre();
		// 描画
		public abstract void Draw();
		// 初期化モジュール
		public abstract void OnEnter(T prevState);
		// 終了モジュール
		public abstract void OnExit( T nextState);
		
		
		/// <summary>
		/// Runs Initialize only on the first entry of this instance. Later entries, including
		/// re-entering the same state, call only OnEnter.
		/// </summary>
		public void OnEnterExec(T prevState)
		{
			if(m_initFlag == false) {
				m_initFlag = true;
				Initialize();
			}
			OnEnter(prevState);
		}
		
		
		public GameStateManager<T> Manager {
			get {
				return m_manager;
			}
		}
		public GraphicsContext Graphics {
			get {
				return m_graphics;
			}
		}
		
		public GameFrameworkApp Framework {
			get {
				return m_game;
			}
		}
		
		public Camera2D Camera {
			get {
				return m_camera;
			}
		}
		
		/// <summary>
		/// The enumerator is first advanced on the next UpdateCoroutine, not here.
		/// </summary>
		public void StartCoroutine(IEnumerator add_co)
		{
			m_microtheads.Add(add_co);
		}
		
		public void UpdateCoroutine()
		{
			// Walks backwards so that removing a finished coroutine does not shift the entries
			// still to be visited.
			for(int i = m_microtheads.Count-1; i >= 0; i--) {
				IEnumerator th = m_microtheads[i];
				if(!th.MoveNext())
					m_microtheads.Remove(th);
			}
		}
		
		/// <summary>
		/// The manager calls this before OnExit on a change, so unfinished coroutines never resume
		/// after the state is entered again.
		/// </summary>
		public void ClearCoroutine()
		{
			m_microtheads.Clear();
		}

		public virtual void Initialize()
		{
		}

		public virtual void Shutdown()
		{
		}
	}
	
	// ゲームの状態管理クラス
	public class GameStateManager<T>
	{
		private bool m_isChangeStateThisFrame	=	false;
		
		// 状態が変わった時は画面をテクスチャに貼る
		private GraphicsContext	m_graphics;
		/// <summary>
		/// Screen-sized render target that receives the last frame of the outgoing state.
		/// InitTransition hands it to the transition.
		/// </summary>
		public Texture2D		m_fbTexture;
		
		// 画面遷移
		private Transition m_transition;

		// ゲームの状態リスト
		private Dictionary<T, GameState<T>> m_gameStates = new Dictionary<T, GameState<T>>();
		// ゲームの状態
		private T	m_currentState	= default(T);
		private T	m_nextState		= default(T);
	
		/// <summary>
		/// A negative value means no transition is pending for the next change.
		/// </summary>
		private	float	m_transitionTime = -1.0f;
		
		// コンストラクタ
		public GameStateManager(GameFrameworkApp game)
		{
			m_graphics = game.Graphics;
			m_fbTexture = new Texture2D(m_graphics.Screen.Width, m_graphics.Screen.Height, false,
												PixelFormat.Rgb565, PixelBufferOption.Renderable);
			m_transition = new Transition(m_graphics);
		}
		
		public void InitTransition(Texture2D mask_img)
		{
			m_transition.Initialize(m_fbTexture, mask_img);
		}
		
		// ゲームの状態を全て解放
		public void Shutdown()
		{
			Clear();
			
			m_transition.Dispose();
			m_fbTexture.Dispose();
		}
		
		// ゲームのステートリスト
		public Dictionary<T, GameState<T>> GameStates {
			get {
				return m_gameStates;
			}
			set {
				m_gameStates = value;
			}
		}

		// 今のゲームの状態のタイプ
		public T CurrentState {
			get {
				return m_currentState;
			}
			set {
				m_currentState = value;
			}
		}

		// 今の状態を取得
		public GameState<T> CurrentGameState
		{
			get {
				// The Dictionary indexer throws KeyNotFoundException if no state is registered for
				// the current key.
				return m_gameStates[m_currentState];
			}
			set {
				m_gameStates[m_currentState] = value;
			}
		}

		// 特定の状態を取得
		public GameState<T> GetState(T type)
		{
			return m_gameStates[type];
		}
		// 今の状態を取得
		public GameState<T> GetCurrentState()
		{
			return m_gameStates[m_currentState];
		}
		
		// ゲームの状態を追加
		public void AddState(T key, GameState<T> toAdd)
		{
			// Dictionary.Add throws on a duplicate key, so each key holds one state.
			m_gameStates.Add(key, toAdd);
		}

		// ゲームの状態を削除
		public bool RemoveState(T key)
		{
			bool ret = false;
			GameState<T> toShutdown;
			// Shuts the state down before removing it. Returns false when the key is absent.
			if(m_gameStates.TryGetValue(key, out toShutdown)) {
				toShutdown.Shutdown();
				ret = m_gameStates.Remove(key);
			}
			return ret;
		}
		
		public bool UpdateTransition(float delta)
		{
			return m_transition.Update(delta);
		}

		// ゲームの状態の更新
		public void Update(float delta)
		{
			bool transitionActive = m_transition.IsActive;
		
			GameState<T> tempState;
			// Nothing is updated while the transition runs, or when no state is registered for the
			// current key.
			if (!transitionActive && m_gameStates.TryGetValue(m_currentState, out tempState)) {
				tempState.Update(delta);
				
				if(m_isChangeStateThisFrame == false) {	// 遷移と同時にコルーチン更新は勘弁
					tempState.UpdateCoroutine();
				}
			}
		}

		// ゲームの状態の描画準備
		public void DrawPre()
		{
			GameState<T> tempState;
			if (m_gameStates.TryGetValue(m_currentState, out tempState)) {
				tempState.DrawPre();
			}
		}

		// ゲームの状態の描画
		public void Draw()
		{
			GameState<T> tempState;
			if (m_gameStates.TryGetValue(m_currentState, out tempState)) {
				tempState.Draw();
			}
			
			m_transition.Draw();
			
			if(m_isChangeStateThisFrame) {
				// このフレームの画面のテクスチャを取る
				m_graphics.ReadPixels(m_fbTexture, 0, 0, 0, 0, 0, m_fbTexture.Width, m_fbTexture.Height);
				
				// ステートを切り替えた瞬間は状態が変わっていないので、この中で切り替えを行う
				// 次フレームのGameState<TYPE>.Draw()は切り替え後の内容で描画される
				// 切り替えのフラグをまず落とすこと
				m_isChangeStateThisFrame = false;
				
				// Order matters. Coroutines are dropped and OnExit runs while CurrentGameState
				// still points at the old state. Then the key switches, so OnEnterExec reaches the
				// new state with the old key as its argument.
				T prevState = m_currentState;
				CurrentGameState.ClearCoroutine();
				CurrentGameState.OnExit(m_nextState);
				m_currentState = m_nextState;
		
				CurrentGameState.OnEnterExec(prevState);
				
				// Forces a full collection once per switch, after the old state has released its
				// resources.
				System.GC.Collect(2);
				
				// Only a positive time starts the transition, so ChangeState called with -1 or 0
				// switches without one.
				if(m_transitionTime > 0) {
					m_transition.Set(m_transitionTime);
				}
				
				m_transitionTime = -1.0f;
			}
		}
		
		/// <summary>
		/// Enters at once, without calling OnExit on the previous state and without a frame capture
		/// or transition.
		/// </summary>
		public void StartState(T newState)
		{
			T prevState = m_currentState;
			m_currentState = newState;
	
			CurrentGameState.OnEnterExec(prevState);
		}
		
		// 指定したIDのゲームの状態に切り替える ただし切り替えはそのフレームの最後に行われる
		public void ChangeState(T newState, float transitionTime = 0.6f) 
		{
			// 処理自体はフレームの終わり間際で行いたいので、切り替えフラグを立てとく
			m_isChangeStateThisFrame 	= true;
			// If this is called several times in one frame, the last call's target and time win.
			m_transitionTime			= transitionTime;
			m_nextState					= newState;
		}

		// 状態をクリア
		public void Clear()
		{
			GameState<T> tempState;
			if (m_gameStates.TryGetValue(m_currentState, out tempState)) {
				// The exiting state receives default(T) as its next state.
				tempState.OnExit(default(T));
			}

			m_currentState = default(T);
			m_nextState = default(T);
			
			// 全シーンのシャットダウン
			foreach(KeyValuePair<T, GameState<T> > kv in m_gameStates) {
				kv.Value.Shutdown();
			}
			
			m_gameStates.Clear();
		}
	}
}
