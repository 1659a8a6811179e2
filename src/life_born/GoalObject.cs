/*
 * Marks the end of a stage at one X position. It draws a goal sprite and a shore sprite there,
 * becomes enabled once its left edge scrolls into view, and stops the stage camera as the camera
 * nears it. A character counts as past the goal when its X exceeds the goal's. CollisionManager
 * calls CheckGoal and OnCollision, and OnCollision sets the stage-clear flag on the owning
 * StageManager.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

namespace life_born
{
    using Game.Framework;

    public class GoalObject : Collidable
    {
        StageManager m_stageManager;
        SimpleSprite m_goalSpr;
        SimpleSprite m_shoreSpr;
        //以下、コリジョンとステージクリア判定用の変数
        public AABB1 Bound;
        public bool Enable;

        public GoalObject(StageManager owner, Vector2 pos, float radius =1 ) : base(pos.Xy0, CollisionType.GOAL)
        {
            m_stageManager = owner;

            m_goalSpr = new SimpleSprite(owner.graphics,TextureManager.GetTexture("goal"));
            m_goalSpr.Position.Xy = new Vector2(pos.X, 272);
            m_goalSpr.Center	=	new Vector2( 0.5f );//回転中心
            m_goalSpr.Scale.Y 	= 	1.1f;
            
            m_shoreSpr = new SimpleSprite(owner.graphics,TextureManager.GetTexture("shore"));
            m_shoreSpr.Position.Xy = new Vector2(pos.X, 272);
            // The shore sprite is anchored at its left edge, so it extends to the right of the
            // goal X, while the goal sprite is centred on that X.
            m_shoreSpr.Center	=	new Vector2( 0,0.5f );//回転中心
            m_shoreSpr.Scale.Y 	= 	1.1f;
            // With a 64-pixel-wide goal sprite at X 3000, Bound runs from 2968 to 3032.
            float rad = m_goalSpr.Width / 2;
            //ここのコリジョンはx軸のみの判定(ゲームオーバーの判定)
            //ゲームオーバー判定は他の障害物でも採用することになると思う
            this.Bound = new AABB1(pos.X - rad,pos.X + rad);
        }
        public void Dispose()
        {
            if (m_shoreSpr!= null)
            {
                m_shoreSpr.Dispose();
                m_shoreSpr = null;
            }

            if (m_goalSpr != null)
            {
                m_goalSpr.Dispose();
                m_goalSpr = null;
            }
        }
        /// <summary>
        /// 時間を見てゴール表示
        /// </summary>
        /// <param name="delta"></param>

        public override void Update(float delta)
        {
            Camera2D c = m_stageManager.Camera;
            //表示
            if (!Enable)
            {
                //左から入ってきた場合はこっち
                float right = c.VisibleArea.X + c.VisibleArea.Width;

                // Enable turns on once the bound's left edge reaches the view's right edge, and
                // nothing here turns it off again. Until then, StageManager skips drawing the goal
                // and CollisionManager skips the goal test.
                if (this.Bound.min <= right)
                {
                    Enable = true;    
                }
            }

            //移動停止
            if (c.Position.X >= Position.X- DebugInfo.DebStopCameraOffset)
            {
                // This is called every frame while the condition holds, so the camera stays
                // stopped once it is within DebStopCameraOffset of the goal.
                m_stageManager.StopCamera();
            }
        }
        /// <summary>
        /// ゴール処理。
        /// 判定上この処理は呼ばれない可能性がある。
        /// </summary>
        /// <param name="other"></param>
        public override void OnCollision(Collidable other)
        {
            if (other.CollisionType == CollisionType.CHARA)
            {
                m_stageManager.IsStageClear = true;
            }
        }


        /// <summary>
        /// ゴールを超えたかの判定
        /// </summary>
        /// <param name="one"></param>
        /// <returns></returns>
        public bool CheckGoal(Collidable one)
        {
            //座標を見てゴールを起動したかを判定
            //やっつけ処理
            if (Position.X < one.Position.X)
            {
                // The test is strictly greater, so a character exactly at the goal X does not
                // count.
                return true;
            }

            return false;
        }

        public void Draw(ref Matrix4 cam_mat)
        {   
            
            m_shoreSpr.Render(cam_mat);
            m_goalSpr.Render(cam_mat);

            

        }

        /// <summary>
        /// The Conditional attribute removes calls to this method from builds without DEBUG.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void DebugDrawBound(LineBuffer lb)
        {
            lb.Add(
            new LineB(
                new Vector2(Position.X, 0),
                new Vector2(Position.X, Prj.Defs.SCREEN_HEIGHT),
                new Rgba(0, 0, 0, 255)));
        }

        /// <summary>
        /// ゴールの位置を更新する
        /// </summary>
        public void MovePosition(int x)
        {
            this.Position.X = x;
            m_goalSpr.Position.X = x;
            m_shoreSpr.Position.X = x;
            float rad = m_goalSpr.Width / 2;
            Bound = new AABB1(Position.X - rad, Position.X + rad);
            

        }


    }

}
