/*
 * Plays frame-timed sprite animations. AnimPlay builds one AnimPlayList per animation type from
 * the spec data and a texture lookup, and each list holds AnimPlayTex entries with display
 * durations. The caller advances the current type with NextFrame and reads the UV data to draw
 * with GetTextureInfo. Setting CurrentType selects another list, and Reset rewinds every list and
 * returns to BASE.
 */
using Game.Framework;
using System;
using System.Collections.Generic;

namespace life_born
{
	//---------------------------------------------------------------
	//
	//	AnimPlayTex
	//	_SpecListData.animListのそれぞれのデータを入れる
	//	1枚分のテクスチャデータ
	//
	//---------------------------------------------------------------
	public class AnimPlayTex
	{
		public UnifiedTextureInfo uvinfo;	// UVデータ
		public float frame;					// 経過時間
		public float m_currentFrame;		// 現在の経過時間

		public AnimPlayTex(UnifiedTextureInfo in_uvinfo, int in_frame)
		{
			uvinfo = in_uvinfo;
			// Converts a frame count into seconds at a fixed frame length, so 30 frames gives
			// about 1.0 second; a negative count stays negative.
			frame = in_frame * 0.033366702f;	// フレームから経過時間を求める
			m_currentFrame = 0;
		}

		// 現在フレーム数のリセット（表示対象のチェンジ直前に呼ぶ）
		public void Reset()
		{
			m_currentFrame = 0;
		}

		// 表示を次のフレームへ、経過時間を加えて判定する
		public bool NextFrame(float delta)
		{
			bool ret = false;
			// An entry with a negative duration never finishes, so that image is held forever.
			if (frame < 0) {
				return ret;
			}
			// Time beyond the duration is not carried over; when the list advances, it resets the
			// next entry to zero.
			m_currentFrame += delta;
			if (m_currentFrame >= frame) {
				// 次のフレームに行ってよし
				ret = true;
			}
			return ret;
		}
	}

	
	//---------------------------------------------------------------
	//
	//	AnimPlayList
	//	_SpecListData.animListのそれぞれのデータを入れる
	//	リスト分のテクスチャデータ
	//	objectTypeで引いて使う
	//
	//---------------------------------------------------------------
	public class AnimPlayList 
	{
		// 正直ListでAnimationを実装するの気持ち悪い
		public List<AnimPlayTex> list = new List<AnimPlayTex>();
		private Int32 m_currentPt;
		private Boolean m_resetFlag;

		/// <summary>
		/// True after Reset and after the list wraps back to its first entry, until the next
		/// NextFrame call clears it; callers can use it to detect one completed loop.
		/// </summary>
		public Boolean ResetFlag { get { return m_resetFlag; } }

		// 現在フレーム数のリセット
		public void Reset()
		{
			foreach(var animTex in list) {
				animTex.Reset();
			}

			m_currentPt = 0;

			m_resetFlag = true;
		}

		// 表示すべき時がやってきた？
		public bool Available()
		{
			if (list.Count > 0) {
				return true;
			}
			else {
				return false;
			}
		}

		// 次のフレームの表示処理を行う
		// 各フレーム内のフレーム数が終了時は、次のフレームに
		// 1ループ終了時にも、ここで処理
		public bool NextFrame(float delta)
		{
			// アニメーション中、後ろに行くに従ってframe数が小さくすれば、良い。
			bool ret = list[m_currentPt].NextFrame(delta);
			// Clearing the flag here means it reports only the call that wrapped; an empty list
			// has already thrown when the current entry was indexed, so callers check Available
			// first.
			m_resetFlag = false;
			if (ret) {
				// 次のフレームに行ってよし
				m_currentPt ++;
				// フレーム数を超えたら初手に戻る
				if (m_currentPt >= list.Count) {
					m_currentPt = 0;
					// With a single entry, the wrap resets that same entry, so it repeats for its
					// full duration.
					m_resetFlag = true;
				}
				// フレーム数を初期化する
				list[m_currentPt].Reset();
			}

			return ret;
		}

		// 現在進行中のUV情報を返す
		public UnifiedTextureInfo GetTextureInfo()
		{
			return list[m_currentPt].uvinfo;
		}

	}

	
	//---------------------------------------------------------------
	//
	//	AnimPlay
	//	変化する値はここだけ
	//	ステージにかかわるものはここで処理
	//
	//---------------------------------------------------------------
	public class AnimPlay 
	{
		// 必要なものは各リストと現在のリスト何か
		public Dictionary<AnimType, AnimPlayList> m_playList;
		
		// _currentType
		private AnimType m_currentType;
		public AnimType CurrentType
		{
			set { m_currentType = value; }
			get { return m_currentType; }
		}

		// 設定ファイルの数だけ作られる
		// コンストラクタではファイル名とスペックをもらい、ファイル内容のリストを作成する
		public AnimPlay(ObjectSpecData spec, Dictionary<String, Game.Framework.UnifiedTextureInfo> textureInfo) 
		{
			m_playList = new Dictionary<AnimType, AnimPlayList>();

			foreach (var keyValue in spec.AnimList) {
				// Dictionaryの数だけ
				AnimPlayList list = new AnimPlayList();
				foreach (var animSpec in keyValue.Value) {
					// Entries with no texture name are skipped; any other name must exist in
					// textureInfo, or the lookup throws.
					if(animSpec.name == null || animSpec.name == "")
					{
					}
					else
					{
						// List内のファイルの数だけ
						AnimPlayTex tex = new AnimPlayTex(textureInfo[animSpec.name], animSpec.frame);
						list.list.Add(tex);
					}
				}
				// Every type in the spec gets a list, even when all its entries were skipped, so
				// Available is the way to detect an empty one.
				m_playList.Add(keyValue.Key, list);
			}

			m_currentType = AnimType.BASE;
		}

		// 設定ファイルの数だけ作われる
		// コンストラクタではファイル名とスペックをもらい、ファイル内容のリストを作成する
		public AnimPlay(List<AnimData> animd, Dictionary<String, Game.Framework.UnifiedTextureInfo> textureInfo) 
		{
			m_playList = new Dictionary<AnimType, AnimPlayList>();

			// Dictionaryの数だけ
			AnimPlayList list = new AnimPlayList();
			foreach (var animData in animd) {
				if(animData.name == null || animData.name == "")
				{
				}
				else
				{
					// List内のファイルの数だけ
					AnimPlayTex tex = new AnimPlayTex(textureInfo[animData.name], animData.frame);
					list.list.Add(tex);
				}
			}
			// This form builds only a BASE list, so switching CurrentType to another type makes
			// NextFrame and GetTextureInfo throw, while Available returns false.
			m_playList.Add(AnimType.BASE, list);

			m_currentType = AnimType.BASE;
		}

		public Boolean ResetFlag
		{
			get
			{
				return m_playList[m_currentType].ResetFlag;
			}
		}


		public void Reset()
		{
			foreach(KeyValuePair<AnimType, AnimPlayList> entry in m_playList) {
				entry.Value.Reset();
			}
			m_currentType = AnimType.BASE;
		}

		// 現在のアニメーションが表示されているか
		public Boolean Available()
		{
			bool ret = false;
	
			// Checks for a current type with no list, which the other members do not do.
			if (m_playList.ContainsKey(m_currentType)) {
				ret = m_playList[m_currentType].Available();
			}

			return ret;
		}

		// 表示は次のフレームへ行っていい
		public Boolean NextFrame(float delta)
		{
			return m_playList[m_currentType].NextFrame(delta);
		}

		// 次に移っていいフレームならば、次のUV情報を渡してもらう
		public UnifiedTextureInfo GetTextureInfo()
		{
			return m_playList[m_currentType].GetTextureInfo();
		}
	}
}
