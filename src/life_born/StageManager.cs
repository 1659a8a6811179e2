/*
 * Owns one stage's run. It loads the level (XML first, then CSV, otherwise an empty default), and
 * SetStageData builds the goal and the obstacles from it. Each Update then scrolls the shared
 * camera right until the goal stops it. The camera-moving flag and IsStageClear are the shared
 * state: the goal's Update clears the first and its OnCollision sets the second. A level must be
 * loaded before Update moves the camera, and Dispose resets speed and flags for reuse.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Game.Framework;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace life_born
{
    /// <summary>
    /// ステージマネージャ.
    /// ステージ全体に関わる情報を管理する
    /// </summary>
    public class StageManager
    {
        public const int _GOAL_ID = 100;
        /// <summary>
        /// Scroll speed used when the stage gives a negative ScrollSpeed; Update multiplies it by
        /// delta.
        /// </summary>
        public const float DEFAULT_CAMERA_SPEED = 24f;
        public const int DEFAULT_CHARA_NUM = 50;

        public GraphicsContext graphics = null;     
     
        private CSVReader m_csvReader = null;
        public StageData m_stageData;
        private ObstacleManager m_obstacleManager = null;
        private CollisionManager m_collisinManager = null;
        
        //カメラ
        public Camera2D m_camera;
        private float m_cameraSpeed;
        private bool m_isMovingCamera;
        public GoalObject m_goal = null;
        public bool IsMovingCamera
        {           
            get
            {
                return m_isMovingCamera;
            }
        }

        /// <summary>
        /// ステージクリア判定
        /// </summary>
        public bool IsStageClear
        {
            get;
            set;
        }

        /// <summary>
        /// 画面左の初期配置キャラ数
        /// </summary>
        public int InitialCharNum
        {
            // A zero or negative CharaNum in the stage data falls back to DEFAULT_CHARA_NUM, which
            // is 50.
            get
            {
                if (m_stageData.CharaNum > 0)
                    return m_stageData.CharaNum;
                else
                    return DEFAULT_CHARA_NUM;
            }
        }

        public StageManager(GraphicsContext in_graphics,Camera2D camera, ObstacleManager obstacleManager, CollisionManager collision)
        {
            this.graphics = in_graphics;
            m_cameraSpeed = DEFAULT_CAMERA_SPEED;
            m_isMovingCamera = false;
                   
              //ステージ情報
            IsStageClear = false;
            m_goal = null;

            m_camera = camera;
            m_obstacleManager = obstacleManager;
            m_collisinManager = collision;
            m_csvReader = new CSVReader();
            m_stageData = new StageData();
        }

        public Camera2D Camera 
        {
            //nullが返されたらエラー
            get { return m_camera; }
        } 
        


        /// <summary>
        /// 終了処理
        /// </summary>
        public void Dispose()
        {
            // Resets speed and flags so another stage can be loaded. The goal's sprites are
            // disposed, while obstacles are only cleared from the manager's lists.
            m_obstacleManager.Clear();
            m_csvReader.Clear();
            m_stageData.Clear();

            //障害物解放
            if (m_goal != null)
            {
                m_goal.Dispose();
                m_goal = null;
            }


            m_cameraSpeed = DEFAULT_CAMERA_SPEED;
            m_isMovingCamera = false;       

            //ステージ情報
            IsStageClear = false;
        }

        /// <summary>
        /// カメラを動かす
        /// </summary>
        public void StartMovingCamera()
        {
            m_isMovingCamera = true;
        }
        public void StopCamera()
        {
            m_isMovingCamera = false;
        }

      
        /// <summary>
        /// XMLを使用したステージファイル
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="is_edit"></param>
        public void LoadLevel(int stage,bool is_edit)
        {

            // For stage 3 this tries /Application/content/level/stage3.xml, then stage3.csv, and
            // otherwise runs SetStageData on an empty StageData.
            string filename = "stage"+ stage + ".xml";
            
            //エディットファイル
            if (LoadLevelXml("/Application/content/level/" + filename))
            {
                return;
            }

            //手打ちファイル
            if (LoadLevelCSV(stage))
            {
                return;
            }

            //それでもなければデフォルト
            m_stageData.Clear();
            m_stageData = new StageData();
            this.SetStageData(m_stageData);
        }

      

        // ステージファイル読み込み：CSV
        public bool LoadLevelCSV(int stage)
        {
            string fname = "/Application/content/level/stage"+ stage + ".csv";
            if(File.Exists(fname) == false){
                return false;
            }

            m_isMovingCamera = true;
            IsStageClear = false;
            m_stageData.Clear();
            m_csvReader.Clear();
            m_csvReader.Load(fname);

            // ステージファイルの読み込み

            int row_count = m_csvReader.GetRowCount();
            // Each row is x, y, type and collision flag. A row with type 100 only sets the goal X.
            // Coordinates are truncated to int, so 12.7 becomes 12, and only a flag of exactly 1
            // turns collision on.
            for (int row = 0; row < row_count; row++)
            {

                float x = m_csvReader.GetFloat(row, 0);
                float y = m_csvReader.GetFloat(row, 1);
                int type = m_csvReader.GetInt(row, 2);
                int coll_flg = m_csvReader.GetInt(row, 3);

                if (type == _GOAL_ID)
                {
                    m_stageData.Goal = (int)(x);
                    continue;
                }

                // 配列ファイルから障害物情報を作成
                ObstacleData d = new ObstacleData();
                d.Type = (StageObjType)type;
                d.PositionX = (int)(x);
                d.PositionY = (int)(y);
                d.CollisionFlag = coll_flg == 1;
                m_stageData.Obstacles.Add(d);
            }

            this.SetStageData(m_stageData);
            return true;
        }
       
        /// <summary>
        /// ステージファイル読み込み
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        public bool LoadLevelXml(string fname)
        {
            if (File.Exists(fname) == false)
            {
                return false;
            }
            m_stageData.Clear();
            m_stageData = StageDataFile.Load(fname);

            // A file that fails to load leaves a fresh empty StageData and returns false, so
            // LoadLevel goes on to the CSV file.
            if (m_stageData == null)
            {
                m_stageData = new StageData();
                return false;
            }

            this.SetStageData(m_stageData);
            return true;
        }

        /// <summary>
        /// Paths get their control points and PathDict is rebuilt before any obstacle is spawned,
        /// since Spawn passes this stage data to each obstacle's SetPath.
        /// </summary>
        public void SetStageData(StageData stg)
        {

            m_isMovingCamera = true;
            IsStageClear = false;
                      
            //ステージ情報
            m_obstacleManager.Clear();


            //XMLから読み込んだファイル情報
            m_cameraSpeed = (stg.ScrollSpeed < 0.0f) ? DEFAULT_CAMERA_SPEED : stg.ScrollSpeed;          
            // A negative ScrollSpeed falls back to 24, but zero is kept and leaves the camera
            // still. The goal sits at the stage's Goal X with Y 0.
            Vector2 goal_pos = new Vector2(stg.Goal, 0);
            m_goal = new GoalObject(this, goal_pos);
            m_collisinManager.Initialize(m_goal);


            //障害物移動経路マトリックス更新
            foreach (Path p in stg.PathList)
            {
                p.GenerateControlPoint();
            }
            stg.PathDict.Clear();
            // ToDictionary throws ArgumentException if two paths share an InstanceID.
            stg.PathDict = stg.PathList.ToDictionary( n=>n.InstanceID,n=>n);
            //障害物生成
            foreach (ObstacleData d in stg.Obstacles)
            {
                m_obstacleManager.Spawn(d, stg, stg.PivotCenter);
            }
            // Sorts the pending obstacles by left bound and activates the ones already in view.
            m_obstacleManager.SortLevelList(this.Camera);

        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="delta"></param>
        public void Update(float delta)
        {
            // At speed 24 and a delta of 0.5, the camera moves 12 to the right. The goal is
            // updated after the move, so it can stop the camera in the same frame.
            if (IsMovingCamera )
            {
                //カメラ移動
                m_camera.Position += new Vector2(m_cameraSpeed * delta, 0);
            }
            if (m_goal != null)
            {
                m_goal.Update(delta);
            }
        }

        public void Draw(LineBuffer lb)
        {
        }

        public void DrawGoal(LineBuffer lb,ref Matrix4 cam_mat)
        {
            // The goal is drawn only after it has scrolled into view and enabled itself.
            if (m_goal != null && m_goal.Enable)
            {
                m_goal.Draw(ref cam_mat);
            }
        }
    }

}
