/*
 * Tracks the current stage index and the play mode: normal, edit or demo. The stage count is the
 * number of files in the packaged level folder, read once at construction. SetStage resets an
 * out-of-range index to 0. NextStage stops at the last stage.
 */
using System.IO;

namespace life_born {
    public class GameSequence {

        public enum PlayMode {
            NORMAL,
            EDIT,
            DEMO
        }

        private PlayMode m_mode;
        public int Stage { get; set; }

        public int TotalLevels
        {
            get;
            private set;
        }

        // エディットモードか
        public bool IsEditMode {
            get {
                return ( m_mode == PlayMode.EDIT );
            }
        }

        // デモプレイ中か
        public bool IsDemoMode {
            get {
                return ( m_mode == PlayMode.DEMO );
            }
        }

        public GameSequence() {
            reset();

            //ステージ数取得
            string[] files = Directory.GetFiles( "/Application/content/level/" );
            // Every file in the folder counts as one stage, whatever its type.
            TotalLevels = files.Length;
        }

        public void SetStage(int in_stage, PlayMode in_mode) {
            this.Stage = in_stage;
            if ( this.Stage < 0 || this.Stage >= TotalLevels ) {
                this.Stage = 0;
            }

            m_mode = in_mode;
        }

        public void reset() {
            Stage = 0;
            m_mode = PlayMode.NORMAL;
        }

        public bool TerminalStage() {
            // For example, with 5 level files, stage 4 is terminal and NextStage leaves it
            // unchanged.
            return Stage == ( TotalLevels - 1 );
        }

        public void NextStage() {
            if ( false == TerminalStage() ) {
                Stage++;
            }
        }
    }
}
