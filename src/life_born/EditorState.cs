/*
 * Runs the stage editor as a PlayState: swipes scroll the camera, the right-hand buttons pick an
 * edit mode, and taps on the map add, delete or toggle obstacles in that mode. Every edit goes
 * both into the shared StageData (reached through m_stageManager) and into m_obstacleManager, so
 * what is saved and what is drawn stay in step. OnEnter must run first, because it builds the font
 * and the button lists that Update and DrawEdit2D use; OnExit releases them. SAVE writes a
 * numbered stage file, while PLAY and EXIT write TMP_STAGE_FNAME.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Game.Framework;

namespace life_born
{
	class EditorState : PlayState
	{
        /// <summary>
        /// Edit mode chosen by the side buttons; Update reads it to decide what a map tap does.
        /// NONE, the starting mode, makes taps do nothing.
        /// </summary>
        public enum StateType
        {
            NONE,
            SET_OBSTACLE,
            SET_OBSTACLE_WEED,
            DELETE,
            COLLISION,
            GOAL
        }

        /// <summary>
        /// Temporary save name, written by both PlayAction and ExitAction.
        /// </summary>
        public const string TMP_STAGE_FNAME = "tmpstg.xml";

        private Texture2D m_fontTexture;
        private SpriteFont m_spriteFont;

        List<MenuButton> m_menuButtons;

        SpriteMaterial m_obsMat;
        List<MenuButton> m_obsButtons;

        StateType m_state;
        /// <summary>
        /// Obstacle type placed in SET_OBSTACLE mode. It is set from the tapped button's ID, which
        /// holds the type's integer value.
        /// </summary>
        StageObjType m_selObj;

        /// <summary>
        /// Reads through to the stage manager on every access, so edits always land in the
        /// manager's current StageData.
        /// </summary>
        StageData stagedata { get { return m_stageManager.m_stageData; } }

		public EditorState(GameFrameworkApp game)
			: base(game)
		{
		}

        void uiInit(SpriteFont font)
        {
            m_menuButtons = new List<MenuButton>();
            {
                MenuButton but = new MenuButton(font, "PLAY", 0, new Vector3(850, 10, 0), new Vector2(100, 20));
                but.m_inputEventSingleTap += PlayAction;
                m_menuButtons.Add(but);
            }
            {
                MenuButton but = new MenuButton(font, "SAVE", 0, new Vector3(850, 40, 0), new Vector2(100, 20));
                but.m_inputEventSingleTap += SaveAction;
                m_menuButtons.Add(but);
            }
            {
                MenuButton but = new MenuButton(font, "EXIT", 0, new Vector3(850, 510, 0), new Vector2(100, 20));
                but.m_inputEventSingleTap += ExitAction;
                m_menuButtons.Add(but);
            }

            {
                MenuButton but = new MenuButton(font, "COLLI", 0, new Vector3(850, 400, 0), new Vector2(100, 20));
                but.m_inputEventSingleTap += CollisionAction;
                m_menuButtons.Add(but);
            }
            {
                MenuButton but = new MenuButton(font, "GOAL", 0, new Vector3(850, 430, 0), new Vector2(100, 20));
                but.m_inputEventSingleTap += GoalAction;
                m_menuButtons.Add(but);
            }


            // Thirteen 50x50 slots in a three-column grid with a 52-pixel pitch. Editable obstacle
            // types fill them in enum order, so no more than 13 types may pass CheckEdit.
            Vector3 []poss = new Vector3[]
            {
                new Vector3(802, 100, 0),
                new Vector3(802+52, 100, 0),
                new Vector3(802+52*2, 100, 0),

                new Vector3(802, 100+52, 0),
                new Vector3(802+52, 100+52, 0),
                new Vector3(802+52*2, 100+52, 0),

                new Vector3(802, 100+52*2, 0),
                new Vector3(802+52, 100+52*2, 0),
                new Vector3(802+52*2, 100+52*2, 0),

                new Vector3(802, 100+52*3, 0),
                new Vector3(802+52, 100+52*3, 0),
                new Vector3(802+52*2, 100+52*3, 0),

                new Vector3(802+52*2, 100+52*4, 0),

            };

            //障害物
            m_obsMat = new SpriteMaterial(PlayManager.textureObstacle);
            m_obsButtons = new List<MenuButton>();

            //障害物
            int ob_idx = 0;
            foreach (StageObjType type in Enum.GetValues(typeof(StageObjType)))
            {
                if (type.CheckEdit())
                {
                    // The texture key must match an entry already in
                    // PlayManager.dicTextureObstacle, or the lookup throws.
                    string texname = "obstacle" + "0" + "/" + type.TextureName() + ".png";
                    Sprite spr = new Sprite(PlayManager.dicTextureObstacle[texname], m_obsMat);
                    // The button ID stores the enum value so SelObstacleAction can recover the
                    // type.
                    MenuButton but = new MenuButton(spr, (int)type, poss[ob_idx++], new Vector2(50,50));
                    but.m_inputEventSingleTap += SelObstacleAction;
                    m_obsButtons.Add(but);
                }
            }

            //草
            {
                MenuButton but = new MenuButton(font, "", 0, new Vector3(802, 100+52*3, 0), new Vector2(50, 50));
                but.m_inputEventSingleTap += SelObstacleWeedAction;
                m_menuButtons.Add(but);
            }

            //削除
            {
                MenuButton but = new MenuButton(font, "DEL", 0, new Vector3(802, 100+52*4, 0), new Vector2(50, 50));
                but.m_inputEventSingleTap += DeleteAction;
                m_menuButtons.Add(but);
            }
            m_state = StateType.NONE;
            // The placement type starts at OB_IWA_0, but placing stays off until an obstacle
            // button sets SET_OBSTACLE.
            m_selObj = StageObjType.OB_IWA_0;

        }

        void uiTerm()
        {
            // Clears and nulls both lists. After OnExit, uiDraw and Update cannot run until uiInit
            // rebuilds them.
            m_obsButtons.Clear();
            m_obsButtons = null;
            m_menuButtons.Clear();
            m_menuButtons = null;
        }


        void uiDraw()
        {
            foreach (MenuButton but in m_menuButtons)
            {
                but.Draw(null, m_spriteBatch);
            }
            foreach (MenuButton but in m_obsButtons)
            {
                but.Draw(null, m_spriteBatch);
            }
        }

        public override void OnEnter(GameStateType prevState)
        {
            // The base state is entered first, so the obstacle and stage managers used below
            // already exist.
            base.OnEnter(prevState);

            //全有効化
            m_obstacleManager.SetValidAll();
            m_stageManager.m_goal.Enable = true;

            BmFont.FontFile fontFile = BmFont.FontLoader.Load("/Application/content/font/mplus-1p-regular/mplus-1m-regular.fnt");
            // The texture is registered under the key "mplus-1m-regular", and OnExit removes it by
            // that same key.
            m_fontTexture = TextureManager.Load("/Application/content/font/mplus-1p-regular/mplus-1m-regular_0.png", "mplus-1m-regular");
            m_spriteFont = new SpriteFont(fontFile, m_fontTexture);
            uiInit(m_spriteFont);

            m_playState = PlayStateType.EDIT;
        }

        public override void OnExit(GameStateType nextState)
        {
            // UI is torn down before the font texture is removed, and base.OnExit runs last.
            uiTerm();

            TextureManager.Remove("mplus-1m-regular");
            m_fontTexture = null;
            m_spriteFont = null;

            base.OnExit(nextState);
        }

        void addObstacle(Vector2 pos, StageObjType type)
        {
            ObstacleData data = new ObstacleData();

            // New obstacles always start with collision on. Pixel positions are truncated to int
            // for storage.
            data.Type = type;
            data.PositionX = (int)pos.X;
            data.PositionY = (int)pos.Y;
            data.CollisionFlag = true;

            //リストに追加
            stagedata.Obstacles.Add(data);

            m_obstacleManager.Spawn(data);
            m_obstacleManager.SetValidAll();

            playEnterSE();
        }

        bool deleteObstacle(Vector2 pos)
        {
            foreach (var obs in m_obstacleManager.ObstaclesList)
            {
                // Only solid Obstacle entries are hit-tested here, by their collision sphere;
                // weeds are handled by deleteObstacleWeed.
                Obstacle isOb = obs as Obstacle;
                if (isOb!=null && isOb.m_sphere.TestColliding(pos))
                {
                    // Removes the saved data through m_refData and the live object from the
                    // manager. Both must go, or the save and the screen would disagree.
                    stagedata.Obstacles.Remove(isOb.m_refData);
                    m_obstacleManager.ObstaclesList.Remove(isOb);
                    playCancelSE();
                    // Returns as soon as one object is removed, so at most one is deleted per tap,
                    // and the enumeration never goes on over the changed list.
                    return true;
                }
            }
            return false;
        }


        void addObstacleWeed(Vector2 pos)
        {
            ObstacleWeedData data = new ObstacleWeedData();
            data.Type = StageObjType.OB_WEED;

            // Builds a column of 6 particles, each 40 units lower in Y than the last. Radius is
            // 30/6*(6-i), so the radii run 30, 25, 20, 15, 10, 5.
            int pnum = 6;
            float rad = 30;
            for (int i = 0; i < pnum; i++)
            {
                WeedParticle pt = new WeedParticle();
                pt.PositionX = (int)pos.X;
                pt.PositionY = (int)pos.Y + 40*i;
                pt.Radius = (rad * (1.0f/pnum)) * (pnum-i);
                data.Particles.Add(pt);
            }

            //リストに追加
            stagedata.Obstacles.Add(data);

            m_obstacleManager.SpawnWeed(data);
            m_obstacleManager.SetValidAll();

            playEnterSE();
        }

        bool deleteObstacleWeed(Vector2 pos)
        {
            foreach (var obs in m_obstacleManager.ObstaclesList)
            {
                ObstacleWeed isOb = obs as ObstacleWeed;
                // Weeds are hit-tested with their own TestColliding, not with a single sphere.
                if (isOb!=null && isOb.TestColliding(pos))
                {
                    stagedata.Obstacles.Remove(isOb.m_refData);
                    m_obstacleManager.ObstaclesList.Remove(isOb);
                    playCancelSE();
                    return true;
                }
            }
            return false;
        }


        void changeCollisionFlag(Vector2 pos)
        {
            foreach (var obs in m_obstacleManager.ObstaclesList)
            {
                Obstacle isOb = obs as Obstacle;
                if (isOb!=null && isOb.m_sphere.TestColliding(pos))
                {
                    // The saved flag and the sphere's Enable are flipped together, so the
                    // collision shown in COLLISION mode matches what gets saved.
                    isOb.m_refData.CollisionFlag = !isOb.m_refData.CollisionFlag;
                    isOb.m_sphere.Enable = isOb.m_refData.CollisionFlag;

                    // The enter sound plays when collision turns on, the cancel sound when it
                    // turns off. Only the first obstacle under the tap is toggled.
                    if(isOb.m_refData.CollisionFlag)
                    {
                        playEnterSE();
                    }else{
                        playCancelSE();
                    }

                    return;
                }
            }
        }

        void playEnterSE()
        {
			GameFrameworkApp.Sound.PlaySE("enter", 1.0f,1.0f,false,true);
        }

        void playCancelSE()
        {
			GameFrameworkApp.Sound.PlaySE("cancel", 1.0f,1.0f,false,true);
        }

        public override void Update(float delta)
        {
			// The camera scrolls on a swipe in every mode, before the UI check, so dragging still
			// scrolls even when a button is tapped.
			ITouch touch = TouchFactory.get_touch();
			if (touch.getTouchGesture().getSwipeSpeed() > 0) {
				// スワイプの動きに合わせてカメラも動かす。
				Vector2 velo = touch.getTouchGesture().getDeltaPosition();

                //操作逆
                Framework.Camera.Position -= velo;
			}
            //ステート
            m_obstacleManager.m_edit_collisiion_disp = (m_state == StateType.COLLISION);

            //Uiタッチチェック
            foreach (var but in m_menuButtons)
            {
                // A tap taken by any button ends the frame here, so the same tap never also edits
                // the map.
                if (but.CheckSingleTap()) return;
            }
            foreach (var but in m_obsButtons)
            {
                if (but.CheckSingleTap()) return;
            }


            //マップ関連処理
            if (touch.getTouchGesture().getSingleTap() > 0)
            {
                Vector2 tap_pos = touch.getTouchGesture().getSingleTapPosition();
                // Converts the screen tap to world coordinates. With the visible area at (400, 0),
                // a tap at (100, 50) becomes (500, 50).
                tap_pos += Framework.Camera.VisibleArea.Position;

                switch (m_state)
                {
                    case StateType.SET_OBSTACLE:
                        {
                            addObstacle(tap_pos, m_selObj);
                        }
                        break;
                    case StateType.SET_OBSTACLE_WEED:
                        {
                            addObstacleWeed(tap_pos);
                        }
                        break;
                    case StateType.DELETE:
                        {
                            // Solid obstacles are tried first; a weed is only deleted when no
                            // obstacle was under the tap.
                            if (!deleteObstacle(tap_pos))
                            {
                                deleteObstacleWeed(tap_pos);
                            }
                        }
                        break;
                    case StateType.COLLISION:
                        {
                            changeCollisionFlag(tap_pos);
                        }
                        break;
                }
            }

            //ゴール位置
            GamePadData pad = InputManager.Instance.padData;
            // The goal only moves in GOAL mode. It is checked on every frame, so holding Left or
            // Right shifts Goal by one step each frame.
            if (m_state == StateType.GOAL)
            {
                if (pad.Buttons.HasFlag(GamePadButtons.Left))
                {
                    stagedata.Goal--;
                    m_stageManager.m_goal.MovePosition(stagedata.Goal);
                }
                if (pad.Buttons.HasFlag(GamePadButtons.Right))
                {
                    stagedata.Goal++;
                    m_stageManager.m_goal.MovePosition(stagedata.Goal);
                }
            }
        }

        void drawGrid(Camera2D cam, LineBuffer lb)
        {
            const float rectW = 40.0f;
            const float rectH = 40.0f;
            // 960/40 + 2 = 26 vertical lines and (int)(544/40) + 2 = 15 horizontal lines. The two
            // extra lines cover the partial cells left over after snapping.
            const int numW = (int)(Prj.Defs.SCREEN_WIDTH / rectW) + 2;
            const int numH = (int)(Prj.Defs.SCREEN_HEIGHT / rectH) + 2;

            Sce.PlayStation.Core.Rectangle area = cam.VisibleArea;

            //位置調整
            float left   = (int)(area.X / rectW) * rectW;
            float bottom = (int)(area.Y / rectH) * rectH;

            Rgba line_col_1 = new Rgba(255, 255, 255, 100);
            Rgba line_col_0 = new Rgba(31, 31, 31, 200);

            Rgba line_col_ct = new Rgba(255, 0, 0, 255);


            for (int i = 0; i < numW; i++)
            {
                float posx = left + i * rectW;

                Vector2 p0 = new Vector2(posx, area.Y);
                Vector2 p1 = new Vector2(posx, area.Y + Prj.Defs.SCREEN_HEIGHT);

                Rgba c = line_col_1;
                // Lines left of x = 0 are drawn in the dark colour.
                if (posx < 0)
                {
                    c = line_col_0;
                }
                lb.Add(new LineB(p0, p1, c));
            }

            for (int i = 0; i < numH; i++)
            {
                float posy = bottom + i * rectH;

                Vector2 p0 = new Vector2(area.X, posy);
                Vector2 p1 = new Vector2(area.X + Prj.Defs.SCREEN_WIDTH, posy);

                Rgba c = line_col_1;
                // Horizontal lines inside 0 < y < 544 stay light; the rest, including y = 0 and y
                // = 544 themselves, are drawn dark.
                if (0 < posy && posy < 544)
                {
                    // 何も処理しない
                }
                else
                {
                    c = line_col_0;
                }

                lb.Add(new LineB(p0, p1, c));
            }

            // 座標表示用の残すを描画する。
            lb.Add(new LineB( new Vector2(area.X, 0.0f), new Vector2(area.X + area.Width, 0.0f), line_col_ct ));
            lb.Add(new LineB( new Vector2(area.X, 544.0f), new Vector2(area.X + area.Width, 544.0f), line_col_ct));
          
        }

        public override void DrawEdit2D(Camera2D in_camera) // 2D 描画
        {
            // Buttons are drawn through the sprite batch, and grid lines are queued into the
            // framework's line buffer.
            uiDraw();

            //でばっく用グリッド
            drawGrid(in_camera, Framework.m_lineBuffer);
        }


        public override bool LoadEditLevel( GameStateType prevState )
        {
            return prevState == GameStateType.FIELD_EDIT_PLAY && m_stageManager.LoadLevelXml("/Documents/" + TMP_STAGE_FNAME);
        }


        void SaveStageData(string fname)
        {
            // The list is sorted before each save, so the file holds the obstacles in sorted
            // order, not in the order they were added.
            stagedata.SortList();
            // Files go under /Documents/; stage 3, for example, saves to "/Documents/stage3.xml".
            string full = "/Documents/" + fname;
            StageDataFile.Save(full, stagedata);
        }


        public void SaveAction(MenuButton b, bool right_side)
        {
            SaveStageData("stage"+StageNumber+".xml");
            playEnterSE();
        }
        public void PlayAction(MenuButton b, bool right_side)
        {
            //一時保存
            SaveStageData(TMP_STAGE_FNAME);
            Manager.ChangeState(GameStateType.FIELD_EDIT_PLAY, 0.6f);
            playEnterSE();
        }
        public void ExitAction(MenuButton b, bool right_side)
        {
            //一時保存
            SaveStageData(TMP_STAGE_FNAME);

            Framework.ChangeStateViaWaitScreen(GameStateType.STAGE_SELECT);
            playEnterSE();
        }
        public void SelObstacleAction(MenuButton b, bool right_side)
        {
            m_state = StateType.SET_OBSTACLE;
            // Turns the button ID back into the obstacle type that uiInit stored in it.
            m_selObj = (StageObjType)b.ID;
            playEnterSE();
        }
        public void SelObstacleWeedAction(MenuButton b, bool right_side)
        {
            m_state = StateType.SET_OBSTACLE_WEED;
            playEnterSE();
        }
        public void DeleteAction(MenuButton b, bool right_side)
        {
            m_state = StateType.DELETE;
            playEnterSE();
        }
        public void CollisionAction(MenuButton b, bool right_side)
        {
            m_state = StateType.COLLISION;
            playEnterSE();
        }
        public void GoalAction(MenuButton b, bool right_side)
        {
            m_state = StateType.GOAL;
            playEnterSE();
        }
	}

}
