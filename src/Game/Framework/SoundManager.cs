/*
 * Plays sound effects and one background track, each looked up by a string key. Effects are
 * queued: PlaySE keeps one request per key, and Update, called with a running counter, plays them
 * and skips a key that played within the last two counter values. Each effect key owns a small
 * pool of players used in rotation, so copies can overlap. Music has a single current player that
 * is replaced when another track starts. The requested volume is stored apart from the on/off
 * switch, so unmuting restores it.
 */
using System.Collections.Generic;
using System;
using Sce.PlayStation.Core.Audio;

namespace Game.Framework {
	public class SoundManager : IDisposable {
		// SE
		private Dictionary<string, Sound>		m_sounds;
		private Dictionary<string, SEPlayer>	m_soundPlayers;

		// BGM
		private Dictionary<string, Bgm>			m_bgms;
		/// <summary>
		/// Player for m_currentBgm; the two are set and cleared together, so when one is null the
		/// other is too.
		/// </summary>
		private BgmPlayer						m_currentPlayer;
		private Bgm								m_currentBgm;

		// 再生リクエスト
		private Dictionary<string, SERequest>	m_requestSE;
		/// <summary>
		/// Counter value of the last successful play per key, read by Update to throttle repeats;
		/// only ClearSE empties it.
		/// </summary>
		private Dictionary<string, UInt64>		m_requestTime;

		// 設定
		private bool							bgmEnable;
	
		public bool m_bgmEnable {
			get { return bgmEnable; }
			// Toggling only changes the volume the current player gets (0 when off). The track
			// keeps playing, and turning it back on reapplies the stored m_currentVolume.
			set {
				bgmEnable = value;
				SetVolumeBgm();
			}
		}

		public bool	m_seEnable { get; set; }

		/// <summary>
		/// Last volume passed to SetVolumeBgm(float), kept even while BGM is off so it can be
		/// restored.
		/// </summary>
		private float m_currentVolume = 1.0f;
		private float m_defaultPlaybackRate = 1.0f;

		/// <summary>
		/// Assigning through the m_bgmEnable property also calls SetVolumeBgm(), which returns at
		/// once here because no player exists yet.
		/// </summary>
		public SoundManager(bool in_bgm_flag, bool in_se_flag) {
			// SE
			m_sounds        = new Dictionary<string, Sound>(3);
			m_soundPlayers  = new Dictionary<string, SEPlayer>(3);

			// BGM
			m_bgms          = new Dictionary<string, Bgm>();
			m_currentPlayer = null;
			m_currentBgm    = null;

			// 再生リクエスト
			m_requestSE     = new Dictionary<string, SERequest>();
			m_requestTime   = new Dictionary<string, ulong>();

			// 設定
			m_bgmEnable     = in_bgm_flag;
			m_seEnable      = in_se_flag;
		}

		public void Dispose() {
			ClearAll();
		}
		
		public void ClearAll() {
			ClearSE();
			ClearBgm();
		}

		/// <summary>
		/// Example: a key that played at counter 10 is skipped for requests handled at 11 and 12,
		/// and plays again at 13, since 13 &gt; 10 + 2. A failed play records no time, so it does
		/// not block later frames. The queue is emptied on every call, so no request carries over.
		/// </summary>
		public void Update(ulong totalCounter) {
			ulong time;
			foreach (var request in m_requestSE.Values) {
				// 一定時間内に同一キーのリクエストがあれば再生しない
				if (!m_requestTime.TryGetValue(request.key, out time) || totalCounter > time + 2) {
					// 再生成功していたら時間を記録
					if (PlaySEExec(request)) {
						m_requestTime[request.key] = totalCounter;
					}
				}
			}
			m_requestSE.Clear();
		}

		public BgmPlayer CurrentBgmPlayer {
			get { return m_currentPlayer; }
		}

		/// <summary>
		/// SEを追加
		/// </summary>
		/// <param name="fileName">ファイルのパス</param>
		/// <param name="key">キー</param>
		/// <param name="num">同時に発音できる数</param>
		public void AddSE(string fileName, string key, int num=1) {
			// m_sounds.Add throws ArgumentException for a key already registered, before the
			// player pool is built.
			var sound = new Sound(fileName);
			m_sounds.Add(key, sound);
			m_soundPlayers.Add(key, new SEPlayer(sound, num));
		}

		/// <summary>
		/// SEを追加
		/// </summary>
		/// <param name="data">ファイルの中身</param>
		/// <param name="key">キー</param>
		/// <param name="num">同時に発音できる数</param>
		public void AddSE(byte[] data, string key, int num=1) {
			var sound = new Sound(data);
			m_sounds.Add(key, sound);
			m_soundPlayers.Add(key, new SEPlayer(sound, num));
		}

		/// <summary>
		/// SEを追加
		/// </summary>
		/// <param name="toAdd">Sound</param>
		/// <param name="key">キー</param>
		/// <param name="num">同時に発音できる数</param>
		public void AddSE(Sound toAdd, string key, int num=1) {
			m_sounds.Add(key, toAdd);
			m_soundPlayers.Add(key, new SEPlayer(toAdd, num));
		}

		/// <summary>
		/// SEを削除
		/// </summary>
		/// <param name="key">キー</param>
		public void RemoveSE(string key) {
			// Unknown keys are ignored. The player pool is disposed before the Sound it came from,
			// and a queued request for the key is dropped; its last play time stays in
			// m_requestTime.
			SEPlayer player = null;
			if (!m_soundPlayers.TryGetValue(key, out player)) {
				return;
			}
			player.Dispose();
			player = null;
		
			m_sounds[key].Dispose();
			m_sounds[key] = null;
		
			m_sounds.Remove(key);
			m_soundPlayers.Remove(key);
			
			// 再生リクエストに入っていれば削除
			if (m_requestSE.ContainsKey(key)) {
				m_requestSE.Remove(key);
			}
		}

		/// <summary>
		/// 全SEを削除
		/// </summary>
		public void ClearSE() {
			// Players are disposed before their Sounds. Pending requests in m_requestSE are left,
			// and Update drops them because PlaySEExec finds no player for their keys.
			foreach (var kv in m_soundPlayers) {
				kv.Value.Dispose();
			}
			foreach (var kv in m_sounds) {
				kv.Value.Dispose();
			}
			
			m_sounds.Clear();
			m_soundPlayers.Clear();
			m_requestTime.Clear();
		}

		/// <summary>
		/// SEを再生
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="volume">音量</param>
		/// <param name="playbackRate">再生スピード</param>
		/// <param name="isLoop">ループするか</param>
		/// <param name="isRestart">再生中なら止めて再生し直すか</param>
		public void PlaySE(string key, float volume=1.0f, float playbackRate=1.0f, bool isLoop=false, bool isRestart=true) {
			if (!m_seEnable) {
				return;
			}
			
			// Only the first request for a key since the last Update is kept; later ones with
			// another volume or rate are ignored.
			if (!m_requestSE.ContainsKey(key)) {
				m_requestSE.Add(key, new SERequest(key, volume, playbackRate, isLoop, isRestart));
			}
		}

		/// <summary>
		/// SEを再生
		/// </summary>
		/// <param name="req">再生リクエスト</param>
		/// <returns>再生できたか</returns>
		private bool PlaySEExec(SERequest req) {
			// Checked again because m_seEnable can be switched off between PlaySE and Update.
			if (!m_seEnable) {
				return false;
			}
			
			SEPlayer player = null;
			if (!m_soundPlayers.TryGetValue(req.key, out player)) {
				return false;
			}
			return player.Play(req);
		}

		/// <summary>
		/// SEを停止
		/// </summary>
		/// <param name="key">キー</param>
		public void StopSE(string key) {
			SEPlayer player = null;
			if (!m_soundPlayers.TryGetValue(key, out player)) {
				return;
			}
			player.Stop();
		}

		/// <summary>
		/// BGMを追加
		/// </summary>
		/// <param name="fileName">ファイルのパス</param>
		/// <param name="key">キー</param>
		public void AddBgm(string fileName, string key) {
			var bgm = new Bgm(fileName);
			m_bgms.Add(key, bgm);
		}

		/// <summary>
		/// BGMを追加
		/// </summary>
		/// <param name="data">ファイルの中身</param>
		/// <param name="key">キー</param>
		public void AddBgm(byte[] data, string key) {
			var bgm = new Bgm(data);
			m_bgms.Add(key, bgm);
		}

		/// <summary>
		/// BGMを追加
		/// </summary>
		/// <param name="toAdd">Bgm</param>
		/// <param name="key">キー</param>
		public void AddBgm(Bgm toAdd, string key) {
			m_bgms.Add(key, toAdd);
		}

		/// <summary>
		/// BGMを削除
		/// </summary>
		/// <param name="key">キー</param>
		public void RemoveBgm(string key) {
			// 再生中なら止める
			Bgm bgm = null;
			// Unknown keys are ignored. If this Bgm is the current one, its player is stopped and
			// disposed first, so no player outlives the Bgm it came from.
			if (!m_bgms.TryGetValue(key, out bgm)) {
				return;
			}
			if (m_currentBgm == bgm) {
				m_currentPlayer.Stop();
				m_currentPlayer.Dispose();
				m_currentPlayer = null;
				m_currentBgm    = null;
			}
		
			m_bgms[key].Dispose();
			m_bgms[key] = null;
			m_bgms.Remove(key);
		}

		/// <summary>
		/// 全BGMを削除
		/// </summary>
		public void ClearBgm() {
			// 再生中なら止める
			if (m_currentPlayer != null) {
				m_currentPlayer.Stop();
				m_currentPlayer.Dispose();
				m_currentPlayer = null;
				m_currentBgm    = null;
			}

			foreach (var kv in m_bgms) {
				kv.Value.Dispose();
			}
		
			m_bgms.Clear();

		}

		/// <summary>
		/// BGMを再生
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="volume">音量</param>
		public void PlayBgm(string key, float volume=1.0f, bool isLoop=true) {
			// シーンで登録されていなければ再生しない
			Bgm bgm = null;
			// Keys never added are silently ignored.
			if (!m_bgms.TryGetValue(key, out bgm)) {
				return;
			}

			// 再生中で同じBGMならボリュームだけ変更して再生はしない
			if (m_currentBgm == bgm && m_currentPlayer.Status == BgmStatus.Playing) {
				m_currentPlayer.Loop = isLoop;
				SetVolumeBgm(volume);
				return;
			}

			// 再生中ならひとまず止める
			if (m_currentPlayer != null) {
				m_currentPlayer.Stop();
				m_currentPlayer.Dispose();
				m_currentPlayer = null;
				m_currentBgm    = null;
			}
	
			// m_currentPlayer must be assigned before SetVolumeBgm, which does nothing without a
			// player. The rate is read after Play as the baseline for SetBgmPlaybackRateToDefault.
			var player = bgm.CreatePlayer();
			m_currentPlayer = player;
			m_currentBgm    = bgm;
			player.Loop     = isLoop;
			SetVolumeBgm(volume);
			player.Play();
			m_defaultPlaybackRate = player.PlaybackRate;
		}

		/// <summary>
		/// BGMの音量を設定
		/// </summary>
		/// <param name="volume">音量(0.0~1.0)</param>
		public void SetVolumeBgm(float volume) {
			// Without a current player nothing is stored. Otherwise the value is stored before the
			// mute check, so with BGM off the player gets 0 but 0.6, say, is kept for later.
			if (m_currentPlayer == null) {
				return;
			}
		
			m_currentVolume       = volume;
			if (!m_bgmEnable) {
				volume = 0.0f;
			}
			m_currentPlayer.Volume = volume;
		}

		private void SetVolumeBgm() {
			if (m_currentPlayer == null) {
				return;
			}
		
			var volume = m_currentVolume;
			if (!m_bgmEnable) {
				volume = 0.0f;
			}
			m_currentPlayer.Volume = volume;
		}

		/// <summary>
		/// BGMの再生速度を掛ける(エフェクトの効果で遅くするなど。)
		/// </summary>
		/// <param name="multiplyer">倍率</param>
		public void MultiplyBgmPlaybackRate(float multiplyer) {
			if (m_currentPlayer == null) {
				return;
			}
		
			// Compounds with the current rate: two calls with 0.5 leave a track that started at
			// 1.0 at 0.25.
			m_currentPlayer.PlaybackRate *= multiplyer;
		}

		/// <summary>
		/// BGMの再生速度を変更
		/// </summary>
		/// <param name="rate">速度(1.0が標準の速度)</param>
		public void SetBgmPlaybackRate(float rate) {
			if (m_currentPlayer == null) {
				return;
			}
		
			m_currentPlayer.PlaybackRate = rate;
		}

		/// <summary>
		/// BGMの再生速度を再生開始時に基準にしている値へ戻す
		/// </summary>
		public void SetBgmPlaybackRateToDefault() {
			if (m_currentPlayer == null) {
				return;
			}
		
			m_currentPlayer.PlaybackRate = m_defaultPlaybackRate;
		}

		/// <summary>
		/// BGMを一時停止
		/// </summary>
		public void PauseBgm() {
			if (m_currentPlayer == null) {
				return;
			}
		
			if (m_currentPlayer.Status == BgmStatus.Playing) {
				m_currentPlayer.Pause();
			}
		}

		/// <summary>
		/// 一時停止していたBGMを再開
		/// </summary>
		public void ResumeBgm() {
			if (m_currentPlayer == null) {
				return;
			}
		
			if (m_currentPlayer.Status == BgmStatus.Paused) {
				m_currentPlayer.Resume();
			}
		}

		/// <summary>
		/// BGMを停止
		/// </summary>
		public void StopBgm() {
			if (m_currentPlayer == null) {
				return;
			}
		
			// The player is kept, so m_currentBgm still names this track; a later PlayBgm for it
			// sees a non-playing status and builds a new player.
			m_currentPlayer.Stop();
		}

		/// <summary>
		/// Fixed pool of players for one Sound, handed out in rotation by m_index.
		/// </summary>
		private class SEPlayer {
			public SoundPlayer[] m_players;
			public int m_index;

			public SEPlayer(Sound toAdd, int num) {
				// A count of zero or less still yields one player.
				if (num <= 0) {
					num = 1;
				}
				m_players = new SoundPlayer[num];
				for (int i = 0; i < num; ++i) {
					m_players[i] = toAdd.CreatePlayer();
				}
				m_index = 0;
			}

			public void Dispose() {
				Stop();
				for (int i = 0; i < m_players.Length; ++i) {
					m_players[i].Dispose();
					m_players[i] = null;
				}
				m_players = null;
			}

			public void Stop() {
				foreach (var p in m_players) {
					if (p.Status == SoundStatus.Playing) {
						p.Stop();
					}
				}
			}

			/// <summary>
			/// Uses the slot at m_index. With three players, plays go to slots 0, 1, 2, then 0
			/// again. A fourth quick play therefore restarts the first slot, or is refused when
			/// isRestart is false; a refused play leaves m_index unchanged.
			/// </summary>
			public bool Play(SERequest req) {
				var toPlay = m_players[m_index];
				if (toPlay.Status == SoundStatus.Playing) {
					if (!req.isRestart) {
						return false;
					}
					toPlay.Stop();
				}
				toPlay.Volume       = req.volume;
				toPlay.Loop         = req.isLoop;
				toPlay.PlaybackRate = req.playbackRate;
				toPlay.Play();
				++m_index;
				if (m_index >= m_players.Length) {
					m_index = 0;
				}
				return true;
			}
		}

		private class SERequest {
			public string	key;
			public float	volume;
			public float	playbackRate;
			public bool		isLoop;
			public bool		isRestart;

			public SERequest(string	in_key, float in_volume, float in_playbackRate, bool in_loop, bool in_restart) {
				key				= in_key;
				volume			= in_volume;
				playbackRate	= in_playbackRate;
				isLoop			= in_loop;
				isRestart		= in_restart;
			}
		}
	}
}
