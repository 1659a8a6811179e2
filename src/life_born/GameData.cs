/*
 * Holds player progress (sound option flags, and per stage the best score, pearl count and lock
 * flag) and persists it. GameDataFile keeps one static GameData and one GameDataSave. Save has
 * Store serialize GameData to XML and keep the UTF-8 bytes with their MD5 hash. It then writes
 * that wrapper to a temporary file and moves it over game.dat. Load tries game.dat, then the
 * temporary file, and Restore checks the hash before deserializing. If neither file loads, Load
 * falls back to a freshly cleared GameData. While ErrorFlag is set, saving is skipped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using Sce.PlayStation.Core;
using Game.Framework;
using System.Security.Cryptography;

namespace life_born {

    public class OptionData {
        public bool BgmOffFlag;
        public bool SeOffFlag;
        
        // 後からなにか足した時用に。現在は無意味
        public bool Initialed;

        public OptionData() {
            Clear();
        }

        public void Clear() {
            BgmOffFlag  = false;
            SeOffFlag   = false;
            Initialed = false;
        }
    }

    [Serializable]
    public struct StageScore {
        public uint score;
        public DateTime dateTime;
        public bool IsLocked;
        public uint pearl;
        
        // レコードが存在するか
        public bool isExistRecord() {
            // A default DateTime has Unspecified kind, so an entry counts as a record only once
            // RegistScoreData stamps it with DateTime.UtcNow.
            if ( dateTime.Kind == DateTimeKind.Utc ) {
                return true;
            }
            return false;
        }
    }

    public class GameData {

        public OptionData Option;

        public List<StageScore> StageScores;   // 各ステージの最大得点
        public const bool _IS_LOCK_LEVELS = true;
        private const int _DEFAULT_UNLOCKED_LEVELS = 1;

        public GameData() {
            Option      = new OptionData();
            StageScores = new List<StageScore>();
        }

        public void Clear() {
            Option.Clear();

            StageScores = new List<StageScore>();
            for ( int i = 0; i < (int)Define.StageID.STAGE_MAX; ++i ) {
                // With _DEFAULT_UNLOCKED_LEVELS = 1, only index 0 starts unlocked. For example,
                // three stages give locked flags false, true, true.
                bool locked = (i >= _DEFAULT_UNLOCKED_LEVELS);
                StageScores.Add( new StageScore { IsLocked = locked } );
            }
        }

        // StageScoresの数がステージ数と合わない時に校正する.
        // 増えていたら足りない分をAddする
        // 減っていたら？このばあい、どうにもならない。あられもない。
        // 新規追加された場合に哀れなエラー回避
        public void AdjustStageScoreNum() {
            // Only missing entries are added, and they start locked. A list longer than STAGE_MAX
            // is left as it is.
            while ( StageScores.Count < (int)Define.StageID.STAGE_MAX ) {
                StageScores.Add( new StageScore { IsLocked = true } );
            }
        }

        // スコアを登録する
        public void RegistScoreData(int stage_id, int score, int pearl){
            // StageScore is a struct, so ss is a copy, and a change takes effect only when it is
            // written back into the list. Score and pearl are raised independently. For example,
            // with 100 and 2 stored, a call with 80 and 3 keeps 100, sets pearl to 3 and stamps
            // the time.
            StageScore ss = StageScores[stage_id];
            if ( ss.score < score ) {
                ss.score = (uint)score;
                ss.dateTime = DateTime.UtcNow;
                StageScores[stage_id] = ss;
            }
           
            if ( ss.pearl < pearl ) {
                ss.pearl = (uint)pearl;
                ss.dateTime = DateTime.UtcNow;
                StageScores[stage_id] = ss;
            }
        }

        // そのステージのロックを解除する。
        public void UnlockStage(int stageID) {
            SetStageLock( stageID, false );
        }

        /// <summary>
        /// ステージの解放状態を変更する
        /// </summary>
        /// <param name="stageID"></param>
        /// <param name="isLocked">trueを渡すとロック</param>
        public void SetStageLock( int stageID, bool isLocked ) {
            // An out-of-range id is ignored here, while RegistScoreData indexes the list directly.
            if ( stageID < 0 || stageID >= StageScores.Count ) { return; }
            StageScore ss = StageScores[stageID];
            ss.IsLocked = isLocked;
            StageScores[stageID] = ss;
        }
    }

    /// <summary>
    /// d holds the UTF-8 XML of the stored object and h its MD5 hash. Both are written to the file.
    /// dstr caches the last XML for change detection and is kept out of the file.
    /// </summary>
    public class GameDataSave {
        public byte[] d;
        public byte[] h;
        [XmlIgnore]
        public string dstr;

        public GameDataSave() {
        }

        public bool Store<T>( T serializableObject, bool ifChange = false ) {
            var serializer = new XmlSerializer( serializableObject.GetType() );
            using ( var tw = new StringWriter() )
            using ( MD5 mHash = new MD5CryptoServiceProvider() ) {
                // データを変換する
                serializer.Serialize( tw, serializableObject );
                var xml = tw.ToString();

                // もしも変換データに変化が無ければ終了
                if ( ifChange ) {
                    // With ifChange set, XML identical to the last stored or restored text returns
                    // false and leaves d and h untouched, so the caller skips writing.
                    if ( xml == dstr ) {
                        return false;
                    }
                }

                // データをハッシュ化する
                d = System.Text.Encoding.UTF8.GetBytes( xml );
                // The hash covers exactly the bytes kept in d, and Restore recomputes it over
                // those same bytes.
                h = mHash.ComputeHash( d );
                dstr = xml;
            }

            return true;
        }
        public T Restore<T>( out bool err ) {
            err = false;
            T serializableObject = default( T );
            // With either array missing, Restore returns default(T). err is set to false above and
            // is not changed anywhere in this method.
            if ( d == null || h == null ) {
                return serializableObject;
            }

            var isMatch = false;
            using ( var mHash = new MD5CryptoServiceProvider() ) {
                byte[] computedHash = mHash.ComputeHash( d );
                // A length difference or any differing byte leaves isMatch false, and default(T)
                // is returned without deserializing.
                if ( computedHash.Length == h.Length ) {
                    var j = 0;
                    for ( ; j < computedHash.Length; j++ ) {
                        if ( computedHash[j] != h[j] ) break;
                    }

                    if ( j == computedHash.Length ) {
                        isMatch = true;
                    }
                }
            }

            if ( isMatch ) {
                var serializer = new XmlSerializer( typeof( T ) );
                var ds = System.Text.Encoding.UTF8.GetString( d );
                using ( var tr = new StringReader( ds ) ) {
                    serializableObject = (T)serializer.Deserialize( tr );
                    // Setting dstr makes the next Store with ifChange compare against the loaded
                    // content, so an unchanged game is not rewritten.
                    dstr = ds;
                }
            }

            return serializableObject;
        }
    }
    public static class GameDataFile {
        private static GameDataSave data_save = new GameDataSave();
        private static GameData data = new GameData();
        public static bool ErrorFlag = false;
        private const String filename = "/Documents/game.dat";
        private const String tmpfname = "/Documents/game.tmp";

        public static GameData Data {
            get {
                return data;
            }
        }

        public static bool Exists() {
            // The non-short-circuit | checks both paths, and the result is true if either file
            // exists.
            return System.IO.File.Exists( filename ) | File.Exists( tmpfname );
        }

        /// <summary>
        /// A true return means failure. False means success, nothing changed, or ErrorFlag was set.
        /// </summary>
        public static bool Save( bool ifChange = false ) {
            var err = false;
            if ( ErrorFlag ) {
                return err;
            }

            try {
                // データ更新したかどうか
                bool mod = data_save.Store( data, ifChange );
                if( mod == false ) {
                    return err;
                }

                var serializer = new XmlSerializer( data_save.GetType() );
                // The temporary file is written in full before game.dat is touched. If the write
                // throws, the old game.dat remains, and Load can fall back to the temporary file
                // if the move never happens.
                using ( var stream = new FileStream( tmpfname, FileMode.Create ) ) {
                    serializer.Serialize( stream, data_save );
                }

                if ( File.Exists( filename ) ) {
                    File.Delete( filename );
                }
                File.Move( tmpfname, filename );
            }
            catch ( Exception ) {
                // Clearing the cached XML makes the next ifChange save see a difference and try
                // again.
                data_save.dstr = null;
                err = true;
            }
            return err;
        }

        public static bool Load() {
            // The overload below returns true only after the file was restored and adjusted.
            if (Load( filename ) && data != null ) {
                return true;
            }
            if (Load( tmpfname ) && data != null ) {
                return true;
            }
            // The fallback data has only the first stage unlocked and no records.
            data = new GameData();
            data.Clear();
            return false;
        }

        public static bool Load( string f ) {
            var err = false;
            try {
                if ( !File.Exists( f ) ) {
                    return err;
                }
                var serializer = new XmlSerializer( typeof( GameDataSave ) );
                using ( var reader = new StreamReader( f ) ) {
                    data_save = serializer.Deserialize( reader ) as GameDataSave;
                    data = data_save.Restore<GameData>( out err );
                    data.AdjustStageScoreNum();
                    // This flag means success: it is set only after Restore and
                    // AdjustStageScoreNum both returned. When the hash check fails, Restore
                    // returns null, the AdjustStageScoreNum call then throws, and the catch turns
                    // that into false.
                    err = true;
                }
            }
            catch ( Exception ) {
                return false;
            }

            return err;
        }

        public static void Delete() {
            // Any exception from either delete is swallowed, so the caller gets no result.
            try {
                if ( File.Exists( filename ) ) {
                    File.Delete( filename );
                }
                if ( File.Exists( tmpfname ) ) {
                    File.Delete( tmpfname );
                }
            }
            catch ( Exception ) {
            }
        }
    }
}
