/*
 * Turns level obstacle data into obstacle objects and streams them in as the camera scrolls.
 * Spawned obstacles wait in a pending list that SortLevelList orders by left bound. Each
 * updateValidList moves pending obstacles whose left bound is within the view's right edge into
 * the active list, and disposes active ones whose right bound has passed the view's left edge.
 * Update also advances every active obstacle and disposes those that died; the active list is what
 * collision and drawing use. SortLevelList must run after spawning, because activation stops at
 * the first pending obstacle still out of view.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born
{
    public class ObstacleManager
    {
        const int _ITEM_TYPE_START = 20;
        const int _SANGO_TYPE_START = 10;

        /// <summary>
        /// Pending obstacles, kept sorted by Bound.min once SortLevelList has run.
        /// </summary>
        private List<ObstacleBase> m_obstacles = new List<ObstacleBase>(512);
        private List<ObstacleBase> m_valid_obstacles = new List<ObstacleBase>(512);

        public List<ObstacleBase> ObstaclesList { get { return m_valid_obstacles; } }
        public bool m_edit_collisiion_disp = false;
        public ObstacleManager()
        {

        }

        /// <summary>
        /// Weeds take a fixed atlas entry, and every other type is looked up as
        /// obstacle0/&lt;texture name&gt;.png. Items are checked before the OB_SANGO and OB_PIVOT
        /// types: star and pearl items get their own classes, and any other type for which IsItem
        /// returns zero or more becomes a plain Item.
        /// </summary>
        public ObstacleBase SpawnBase(ObstacleData d,StageData stg_data =null,bool center_flag = false)
        {
            ObstacleBase w;
            CollisionType id = CollisionType.OBSTACLE;
            if (d.Type == StageObjType.OB_WEED)
            {
                UnifiedTextureInfo info = PlayManager.dicTextureWeed["weed0/weed0.png"];
                w = new ObstacleWeed(info, d as ObstacleWeedData);

            }else
            {


                Vector2 pos = d.Position;

                string tname = "obstacle0/" + StageObjTypeExt.TextureName(d.Type) + ".png";

                SpriteB spr = new SpriteB(PlayManager.dicTextureObstacle[tname]);
                // Without center_flag, the data position is shifted by half the sprite size, so a
                // 64 by 32 sprite at (100, 200) is placed at (132, 216). The collider radius is
                // half the sprite width, multiplied by the type's scale for generic obstacles.
                Vector3 centerOffset = center_flag ?  new Vector3(0,0,0) : new Vector3(spr.Width / 2, spr.Height / 2, 0);
                 

                if (d.Type == StageObjType.ITEM_STAR)
                {
                    w = new ItemStar(spr, pos.Xy0 + centerOffset, spr.Width / 2, StageObjTypeExt.IsItem(d.Type), d);
                }else if (d.Type == StageObjType.ITEM_PERL)
                {
                    w = new ItemPerl(spr, pos.Xy0 + centerOffset, spr.Width / 2, StageObjTypeExt.IsItem(d.Type), d);
                }else if (StageObjTypeExt.IsItem(d.Type) >= 0)
                {                  
                    w = new Item(spr, pos.Xy0 + centerOffset, spr.Width / 2, StageObjTypeExt.IsItem(d.Type), d);
                }                
                else if (d.Type == StageObjType.OB_SANGO_P)
                {
                    w = new Corpse(spr, pos.Xy0 + centerOffset, spr.Width / 2,id,d.CollisionFlag, d);
                }
                else if (d.Type == StageObjType.OB_SANGO_G)
                {
                    w = new Bomb(spr, pos.Xy0 + centerOffset, spr.Width / 2, id,d.CollisionFlag, d);
                }
                else if (d.Type == StageObjType.OB_PIVOT)
                {
                    w = new Pivot(spr, pos.Xy0 + centerOffset, d);
                }else
                {
                    float scale = StageObjTypeExt.GetScale(d.Type);
                    w = new Obstacle(spr, pos.Xy0 + centerOffset, spr.Width / 2 * scale, id,d.CollisionFlag, d,scale);
                }
            }

            w.SetPath(stg_data);

            //子供の登録
            if (d.Children != null)
            {
                // Children are built recursively with no stage data and the same center_flag. They
                // live only in the parent's m_child list, not in either manager list.
                foreach (ObstacleData o in d.Children)
                {
                    if (w.m_child == null)
                    {
                        w.m_child = new List<ObstacleBase>();
                    }
                    w.m_child.Add(this.SpawnBase(o,null,center_flag));
                }

            }

            return w;
        }
        public void Spawn(ObstacleData d, StageData stg_data = null, bool center_flag = false)
        {
           
            // Bound.min is replaced by CombineBoundMin's result before the obstacle enters the
            // pending list, because sorting and activation both key on it.
            ObstacleBase w = SpawnBase(d, stg_data, center_flag);

            //2015/10/7
            //boundはTransformの影響を受ける
            //initializeのタイミングに入れるので時間がとまったように見えて
            //しばらく立たないとこない全然

            w.Bound.min = w.CombineBoundMin(w.Bound.min);

            //ここで入れるのは障害物格納リスト
            m_obstacles.Add(w);
        }

        /// <summary>
        /// Adds a weed straight to the pending list, without SetPath or the Bound.min step used in
        /// Spawn; SortLevelList has to run afterwards to keep activation order.
        /// </summary>
        public void SpawnWeed(ObstacleWeedData d)
        {
            UnifiedTextureInfo info = PlayManager.dicTextureWeed["weed0/weed0.png"];

            //ここで入れるのは障害物格納リスト
            m_obstacles.Add(new ObstacleWeed(info, d));
        }

        public void Clear()
        {
            m_obstacles.Clear();
            m_valid_obstacles.Clear();
        }

        public void SortLevelList(Camera2D camera)
        {
            // Sorts ascending by Bound.min. For mins 300 and 100, the difference is -200, the
            // comparer returns 1, and the 300 obstacle goes after the 100 one.
            m_obstacles.Sort((ObstacleBase ob01, ObstacleBase ob02) =>
            {
                float ret = ob02.Bound.min - ob01.Bound.min;
                if(ret > 0){
                    return -1;
                }else if(ret < 0){
                    return 1;
                }
                return 0;
            });

            //マネスジャに登録
            updateValidList(camera);

        }

        /// <summary>
        /// Invisible(画面外)の画面を反映させる
        /// </summary>
        /// <param name="camera"></param>
        private void updateValidList(Camera2D camera)
        {

            float l = camera.VisibleArea.X;
            //有効リストの狩り取り作業
            for (int i = m_valid_obstacles.Count - 1; i >= 0; i--)
            {
                // Walking backward lets entries be removed without skipping the next one.
                ObstacleBase ob = m_valid_obstacles[i];
                if (ob.Bound.max < l)
                {
                    m_valid_obstacles.Remove(ob);
                    ob.Dispose();
                }
            }            

            //障害物リストのコピー作業
            float r = camera.VisibleArea.X + camera.VisibleArea.Width;
            // The i--, i++ step leaves i at 0, so each pass reads the head of the sorted pending
            // list, which the previous pass removed. The loop ends at the first obstacle starting
            // beyond the view's right edge, or when the list is empty.
            for (int i = 0; i < m_obstacles.Count; i--, i++)
            {
                ObstacleBase ob = m_obstacles[i];
                if (ob.Bound.min > r)
                {
                    //見えない部分はスキップ 
                    break;
                }
                m_valid_obstacles.Add(ob);
                m_obstacles.Remove(ob);
            }

        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="delta"></param>
        /// <param name="camera"></param>
        public void Update(float delta, Camera2D camera)
        {
            updateValidList(camera);

            //終了処理
            for (int i = 0; i < m_valid_obstacles.Count; i++)
            {
                ObstacleBase ob = m_valid_obstacles[i];

                ob.Update(delta);

                if (ob.IsDead)
                {
                    m_valid_obstacles.Remove(ob);
                    ob.Dispose();
                    // Steps back so the element that slid into this slot also gets updated.
                    i--;
                }

            }
        }

        public void Draw(SpriteBuffer sb,TrailBuffer tb,LineBuffer lb)
        {
            for(int i =0,k =m_valid_obstacles.Count;i < k;i++)
            {
                m_valid_obstacles[i].Draw(sb,tb);      
            }


        }

        /// <summary>
        /// Activates every pending obstacle at once, regardless of the camera.
        /// </summary>
        public void SetValidAll()
        {
            m_valid_obstacles.AddRange(m_obstacles);
            m_obstacles.Clear();
        }
    }

}
