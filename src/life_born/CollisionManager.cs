/*
 * Runs per-frame collision for characters and obstacles with two quadtrees, one for characters and
 * one for obstacles, both rebuilt at the start of every Update from the character list and the
 * obstacle list the caller passes in. Outside a cooldown, Update turns a single tap on a live
 * character into a sacrifice that kills it and pushes nearby characters and weeds away. It then
 * splits the characters across the worker threads to test each one against obstacles and the goal.
 * Last, it tests this frame's extra obstacles against the obstacle tree and empties that list.
 * Initialize must supply the goal, and extra obstacles have to be added again before every Update.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Game.Framework;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace life_born
{
    public class CollisionManager
    {
        //"life Born"の位置解析には四分木6などの余裕があるか？
        //今のところ5でも余裕な状態
        private const int _partitionLevel = 7;
        /// <summary>
        /// The tree region is 30 * 32 = 960 by 544, grown by 96 on every side, so it spans
        /// -96..1056 in X and -96..640 in Y. Objects are registered with the camera's visible-area
        /// position, and the tap query in setSuicideEffect uses the raw screen touch point, so the
        /// region matches the screen plus margin rather than the whole stage.
        /// </summary>
        private const float _margin_x = 96.0f;
        private const float _margin_y = 96.0f;        
        private const float _left = -_margin_x;
        private const float _top = -_margin_y;
        private const float _right = (30 * 32) + _margin_x;
        private const float _bottom = 544 + _margin_y;

        /// <summary>
        /// Characters to process; Update reads it by index from the worker threads, with the count
        /// taken once before they start.
        /// </summary>
        private List<Chara> m_characters = new List<Chara>(512);
        private List<Collidable> m_cameraMovers = new List<Collidable>(5);

        /// <summary>
        /// Obstacles tested against the obstacle tree for the current frame only; they are never
        /// put into a tree, and the list is emptied at the end of every Update.
        /// </summary>
        private List<Obstacle> m_extraObstacles = new List<Obstacle>(512);

        private GoalObject m_goal = null;
        //タッチ判定用
        private CollisionSphere m_touchColli = null;
        //看体視験用
        private float m_suicideTimer = -1.0f;

        /// <summary>
        /// Obstacle tree, filled from the list passed to Update; LQTreeChara holds only live
        /// characters.
        /// </summary>
        private QuadTree<CollisionBase> LQTree = new QuadTree<CollisionBase>();
        private QuadTree<CollisionBase> LQTreeChara = new QuadTree<CollisionBase>();

        public CollisionManager()
        {
            // One sphere is reused for every tap; checkSuicideChara moves it to the tapped world
            // position before each query.
            m_touchColli = new CollisionSphere(Vector2.Zero, DebugInfo.DebSuicideRadius,true);
            // Both trees get the same level and bounds, which checkSuicideChara relies on when it
            // computes a Morton number with LQTree and uses it to query LQTreeChara.
            LQTree.Init(_partitionLevel, _left, _top, _right, _bottom);
            LQTreeChara.Init(_partitionLevel, _left, _top, _right, _bottom);
        }

        public void AddChara(Chara toAdd)
        {
            m_characters.Add(toAdd);
        }

        public void AddCameraMover(Collidable toAdd)
        {
            m_cameraMovers.Add(toAdd);
        }

        public void RemoveChara(Chara toRemove)
        {
            // List.Remove drops only the first matching entry and does nothing if the character is
            // absent.
            m_characters.Remove(toRemove);
        }

        public void RemoveCameraMover(Collidable toRemove)
        {
            m_cameraMovers.Remove(toRemove);
        }

        public void AddExtraObstacle(Obstacle toAdd)
        {
            m_extraObstacles.Add(toAdd);
        }

        public void Initialize(Collidable goal)
        {
            // A goal of any other type becomes null here, which turns off the goal test in Update.
            m_goal = goal as GoalObject;
        }
        /// <summary>
        /// Leaves m_extraObstacles alone, since Update empties that list every frame.
        /// </summary>
        public void Clear()
        {
            ClearChara();
            m_cameraMovers.Clear();

            m_goal = null;
        }
        public void ClearChara()
        {
            m_characters.Clear();
        }
        /// <summary>
        /// Every character and obstacle first leaves its old cell, and only those still alive are
        /// registered again, so dead ones drop out of all later queries this frame.
        /// </summary>
        private void updateCollisionList(List<ObstacleBase> lstob, Camera2D camera)
        {
            for (int i = 0, k = m_characters.Count; i < k; i++)
            {
                Chara one = m_characters[i];
                one.RemoveSpace();

                //生きてる時は格納
                if (one.IsDead == false)
                {
                    //空間分割情報の格納
                    one.RegistSpace(this.LQTreeChara, camera.VisibleArea.Position);
                }
            }

            for (int i = 0, k = lstob.Count; i < k; i++)
            {
                ObstacleBase one = lstob[i];
                one.RemoveSpace();
        
                //生きてる時は格納
                if (one.IsDead == false)
                {
                    //空間分割情報の格納
                    one.RegistSpace(this.LQTree, camera.VisibleArea.Position);
                }
            }

            // Extra obstacles are not registered; only their screen-space bound is refreshed,
            // because the third phase of Update queries the obstacle tree with it.
            foreach(Obstacle one in m_extraObstacles)
            {
                one.m_sphere.CalcSSBound(camera.VisibleArea.Position);
            }    
        }
        /// <summary>
        /// 自殺キャラの当たり判定
        /// </summary>
        /// <param name="tp"></param>
        /// <param name="gp"></param>
        private void setSuicideEffect(Vector2 tp, Vector2 gp)
        {
            // This blast radius is used for both the tree query and the sphere test. A tap at
            // screen (480, 272) queries the box (380, 172) to (580, 372), while the sphere itself
            // is centred on the world point gp.
            float radius = 100;

            uint tMorton = LQTreeChara.GetMortonNumber(
                    tp.X - radius,
                    tp.Y - radius,
                    tp.X + radius,
                    tp.Y + radius);

            CollisionSphere sp = new CollisionSphere(gp, radius, true);

            List<CollisionBase> hitcolli_chara = new List<CollisionBase>();

            LQTreeChara.GetAllCollisionList2(tMorton, hitcolli_chara);

            for (int k = 0; k < hitcolli_chara.Count; k++)
            {
                CollisionBase tColli = hitcolli_chara[k];

                // Each live character the sphere reaches is pushed straight away from the blast
                // centre: 0.18 of the unit direction is added to velocity and 0.7 to acceleration,
                // whatever its distance.
                if (tColli.OwnerRef.IsDead == false && tColli.TestColliding(sp))
                {
                    Chara c = tColli.OwnerRef as Chara;
                    if (c != null)
                    {
                        Vector2 diffpos = c.Position.Xy - gp;
                        diffpos = diffpos.Normalize();
                        c.velocity += diffpos * 0.18f;
                        c.acceleration += diffpos * 0.7f;
                    }
                }
            }
     

            List<CollisionBase> hitcolli = new List<CollisionBase>();

            LQTree.GetAllCollisionList2(tMorton, hitcolli);

            for (int k = 0; k < hitcolli.Count; k++)
            {
                CollisionBase tColli = hitcolli[k];
                // Only weeds react to the blast. Each overlapping weed collider gets a force of
                // 800 along the unit vector from the blast centre to that collider's centre,
                // passed together with the collider Id.
                ObstacleWeed c = tColli.OwnerRef as ObstacleWeed;
                if (c != null)
                {
                    if (tColli.TestColliding(sp))
                    {
                        Vector2 diffpos = tColli.CenterPos - gp;
                        diffpos = diffpos.Normalize() * 800f;                      
                        c.AddForce(tColli.Id, diffpos);
                    }
                }
            }            

            // 自殺エフェクト呼出し
            PlayManager.playState.EmitCharaParticleLarge(gp);

            // ★水面の波を発生させる処理
            PlayManager.playState.DisturbWater(gp, 3.0f, 255);


            GameFrameworkApp.Sound.PlaySE("suicide");

            // 次の自殺キャラが実行可能かカウント
            m_suicideTimer = DebugInfo.DebSuicideTimer;

        }
        /// <summary>
        /// The screen tap point plus the camera's visible-area position gives the world point gpos,
        /// and the sphere's screen-space bound picks the tree cell. The first live character whose
        /// collider overlaps the sphere is killed and triggers setSuicideEffect; the early return
        /// limits one tap to one character.
        /// </summary>
        private void checkSuicideChara(Camera2D camera)
        {
            ITouch input = TouchFactory.get_touch();
            //タッチ解析
            if (input.getTouchGesture().getSingleTap() > 0)
            {
                Vector2 touch_pos = input.getTouchGesture().getSingleTapPosition();
                Vector2 gpos = touch_pos + camera.VisibleArea.Position;
                m_touchColli.SetPos(gpos);
                m_touchColli.CalcSSBound(camera.VisibleArea.Position);
                AABB2 aab = m_touchColli.SSBound;

                uint tMorton = LQTree.GetMortonNumber(
                            aab.c.X - aab.r.X,
                            aab.c.Y - aab.r.Y,
                            aab.c.X + aab.r.X,
                            aab.c.Y + aab.r.Y);

                List<CollisionBase> hitcolli = new List<CollisionBase>();

                LQTreeChara.GetAllCollisionList2(tMorton, hitcolli);

                //生きている場合はそのままフラグを立たせてる
                for (int k = 0; k < hitcolli.Count; k++)
                {
                    CollisionBase tColli = hitcolli[k];

                    if (tColli.OwnerRef.IsDead == false && tColli.TestColliding(m_touchColli))
                    {
                        //キャラにイベントを発生させる
                        tColli.OwnerRef.IsDead = true;
                        setSuicideEffect(touch_pos,gpos);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Must run after characters and obstacles have moved for the frame, since the trees are
        /// rebuilt here from their current positions. Both worker phases end in WaitAll, so every
        /// OnCollision call has finished when this returns.
        /// </summary>
        public void Update(float delta, List<ObstacleBase> lstob, Camera2D camera, ThreadWorker[] workers)
        {
            updateCollisionList(lstob, camera);

            //順番的にはキャラと障害物を更新した後に判定だが
            //位置座標更新はここですることにした（Update関数へではなく）
            //いっぺんに更新して判定した方がIterationの効率は良いハズ
            //更新して判定は書こうと思えばコードは書けるけどバグの発生が気になったので見送り

            //看体視験中はチェックしない
            if (m_suicideTimer > 0)
            {
                m_suicideTimer -= delta;
            }else
            {
                //キャラ1体以下では処理しない
                if (PlayManager.charaManager.CharaCount > 1)
                {
                    // Requiring more than one character means a tap can never sacrifice the last
                    // survivor.
                    checkSuicideChara(camera);
                }
            }

            //計算前にリストが変わるので数を固定しておく
            int char_count = m_characters.Count;
            for (int i = 0; i < workers.Length; i++)
            {
                // Integer division splits the fixed count evenly: 10 characters on 3 workers give
                // ranges 0-3, 3-6 and 6-10, so each index is covered exactly once. start and end
                // are declared inside the loop, so each delegate captures its own pair.
                int start = (char_count * i) / workers.Length;
                int end = (char_count * (i + 1)) / workers.Length;
                System.Action action = delegate
                {
                    for (int k = start; k < end; k++)
                    {
                        // Each worker reads only its own index range, but OnCollision calls from
                        // different workers can run at the same time.
                        Chara one = m_characters[k];
                        //生きてない場合は排除しておく
                        if (one.IsDead == false)
                        {
                            //-----------------その１----------------
                            // キャラと障害物
                            //-----------------------------------------------

                            AABB2 aab = one.m_sphere.SSBound;

                            uint tMorton = LQTree.GetMortonNumber(
                                aab.c.X - aab.r.X,
                                aab.c.Y - aab.r.Y,
                                aab.c.X + aab.r.X,
                                aab.c.Y + aab.r.Y);

                            // A fresh hit list per character keeps the workers from sharing one.
                            List<CollisionBase> hitcolli = new List<CollisionBase>();

                            LQTree.GetAllCollisionList2(tMorton, hitcolli);

                            //生きている場合はそのままフラグを立たせてる
                            for (int j = 0; j < hitcolli.Count; j++)
                            {
                                CollisionBase tColli = hitcolli[j];

                                // Because of the break, only the first overlapping obstacle is
                                // handled per character per frame; both sides are told of the hit,
                                // the character first.
                                if (tColli.TestColliding(one.m_sphere))
                                {
                                    //キャラにイベントを発生させる
                                    one.OnCollision(tColli.OwnerRef);
                                    tColli.OwnerRef.OnCollision(one);

                                    break;
                                }
                            }

                            //-----------------その２----------------
                            // キャラとゴール判定
                            // キャラの数だけ総当たり
                            //-----------------------------------------------

                            if (m_goal != null && m_goal.Enable && m_goal.CheckGoal(one))
                            {
                                //キャラにイベントを発生させる
                                one.OnCollision(m_goal);
                                // The goal test needs no tree. Once the goal is enabled, any live
                                // character whose X is past the goal's X notifies both sides, and
                                // GoalObject then sets the stage-clear flag.
                                m_goal.OnCollision(one);
                            }
                        }
                    }
                };
                // Every worker gets the same call except the last, which is passed true; WaitAll
                // below blocks until all of them finish, before the obstacle phase starts.
                workers[i].Start(action, i == workers.Length - 1);
            }
            ThreadWorker.WaitAll(workers);

            //-----------------その３----------------
            // 障害物同士の判定(障害物の発生源)
            //-----------------------------------------------
            if (m_extraObstacles.Count > 0)
            {
                // Same even split as the character phase, this time over the extra obstacles.
                int ob_count = m_extraObstacles.Count;
                for (int i = 0; i < workers.Length; i++)
                {
                    int start = (ob_count* i) / workers.Length;
                    int end = (ob_count * (i + 1)) / workers.Length;
                    System.Action action = delegate
                    {
                        for (int k = start; k < end; k++)
                        {
                            Obstacle one = m_extraObstacles[k];

                            AABB2 aab = one.m_sphere.SSBound;

                            uint tMorton = LQTree.GetMortonNumber(
                                aab.c.X - aab.r.X,
                                aab.c.Y - aab.r.Y,
                                aab.c.X + aab.r.X,
                                aab.c.Y + aab.r.Y);

                            List<CollisionBase> hitcolli = new List<CollisionBase>();

                            LQTree.GetAllCollisionList2(tMorton, hitcolli);

                            for (int j = 0; j < hitcolli.Count; j++)
                            {
                                CollisionBase tColli = hitcolli[j];

                                // Unlike the character phase there is no break: every tree
                                // obstacle that is alive, not already asked to die and overlapping
                                // is notified, while the extra obstacle itself is not.
                                if (tColli.OwnerRef.IsDead == false
                                && tColli.OwnerRef.DeadRequest == false
                                && tColli.TestColliding(one.m_sphere))
                                {
                                    //見た目には影響しない障害物
                                    tColli.OwnerRef.OnCollision(one);
                                }

                            }


                        }
                    };
                    workers[i].Start(action, i == workers.Length - 1);
                }

                ThreadWorker.WaitAll(workers);
            }

            // Emptying the list after both phases limits extra obstacles to a single frame, so
            // callers must add them again each frame.
            m_extraObstacles.Clear();
        }
    }
}
