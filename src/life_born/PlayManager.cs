/*
 * Holds the play session's shared objects behind one static instance. The constructor loads the
 * texture atlases and their info dictionaries, sets the weed textures to repeat horizontally,
 * creates the collision and character managers, and only then publishes itself as the instance.
 * Every static property reads through Instance, so using any of them before construction finishes
 * or after Dispose dereferences null and throws NullReferenceException. Dispose removes all
 * characters, clears the collision manager and drops every reference, including the instance.
 */
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born
{
    /// <summary>
    /// キャラクターと障害物を入れたりする
    /// プレープステート、キャラマネージャ、コリジョンマネージャのシングルトン
    /// </summary>
    class PlayManager
    {
        /// <summary>
        /// The owning play state, reached elsewhere through playState to emit particles and disturb
        /// the water.
        /// </summary>
        private PlayState m_parentState = null;
        private CharaManager m_charaManager = null;
        private CollisionManager m_collisionManager = null;

        private Texture2D m_textureUnified = null;
        private Texture2D m_textureObstacle = null;
        private Texture2D m_textureObstacleBloom = null;
        private Texture2D m_textureWeed = null;
        private Texture2D m_textureWeedBloom = null;
        private Texture2D m_textureParticle = null;
        /// <summary>
        /// Atlas info keyed by entry path; ObstacleManager looks up keys such as weed0/weed0.png
        /// and obstacle0/&lt;name&gt;.png in these dictionaries.
        /// </summary>
        private Dictionary<string, UnifiedTextureInfo> m_dicTextureUnified = null;
        private Dictionary<string, UnifiedTextureInfo> m_dicTextureObstacle = null;
        private Dictionary<string, UnifiedTextureInfo> m_dicTextureWeed = null;
        /// <summary>
        /// Set at the end of the constructor and cleared by Dispose; constructing a second
        /// PlayManager replaces the first as the instance.
        /// </summary>
        private static PlayManager m_instance = null;

        /// Propety
        /// <summary>
        /// ゲームエンジンへのインスタンスアクセスプロパティ
        /// </summary>
        public static PlayManager Instance
        {
            get { return PlayManager.m_instance; }
        }
       
        /// <summary>
        /// プレイステートのアクセスプロパティ
        /// </summary>
        public static PlayState playState
        {
            // Like the other static properties, this reads a field of Instance with no null check.
            get { return Instance.m_parentState; }
        }

        /// <summary>
        /// キャラクターマネージャのアクセスプロパティ
        /// </summary>
        public static CharaManager charaManager
        {
            get { return Instance.m_charaManager; }
        }

        /// <summary>
        /// コリジョンマネージャのアクセスプロパティ
        /// </summary>
        public static CollisionManager collisionManager
        {
            get { return Instance.m_collisionManager; }
        }

        /// <summary>
        /// 共通テクスチャのアクセスプロパティ
        /// </summary>
        public static Texture2D textureUnified
        {
            get { return Instance.m_textureUnified; }
        }

        /// <summary>
        /// 障害物テクスチャのアクセスプロパティ
        /// </summary>
        public static Texture2D textureObstacle
        {
            get { return Instance.m_textureObstacle; }
        }

        /// <summary>
        /// 障害物テクスチャ（発光用）アクセスプロパティ
        /// </summary>
        public static Texture2D textureObstacleBloom
        {
            get { return Instance.m_textureObstacleBloom; }
        }

        /// <summary>
        /// 水草テクスチャのアクセスプロパティ
        /// </summary>
        public static Texture2D textureWeed
        {
            get { return Instance.m_textureWeed; }
        }

        /// <summary>
        /// 水草テクスチャ（発光用）のアクセスプロパティ
        /// </summary>
        public static Texture2D textureWeedBloom
        {
            get { return Instance.m_textureWeedBloom; }
        }

        /// <summary>
        /// パーティクルテクスチャのアクセスプロパティ
        /// </summary>
        public static Texture2D textureParticle
        {
            get { return Instance.m_textureParticle; }
        }

        /// <summary>
        /// 共通テクスチャの情報アクセスプロパティ
        /// </summary>
        public static Dictionary<string, UnifiedTextureInfo> dicTextureUnified
        {
            get { return Instance.m_dicTextureUnified; }
        }

        /// <summary>
        /// 障害物テクスチャの情報アクセスプロパティ
        /// </summary>
        public static Dictionary<string, UnifiedTextureInfo> dicTextureObstacle
        {
            get { return Instance.m_dicTextureObstacle; }
        }

        /// <summary>
        /// 水草テクスチャの情報アクセスプロパティ
        /// </summary>
        public static Dictionary<string, UnifiedTextureInfo> dicTextureWeed
        {
            get { return Instance.m_dicTextureWeed; }
        }

        #region interface
        /// <summary>
        /// m_instance is assigned last, so anything run by these constructors that reads the static
        /// properties would see a null Instance; CharaManager gets the unified dictionary as an
        /// argument.
        /// </summary>
        public PlayManager(PlayState in_parent)
        {
            //テクスチャ情報を取得
            m_dicTextureUnified = TextureInfoManager.GetTextureInfo("unified");
            //テクスチャを取得
            m_textureUnified = TextureManager.GetTexture("unified");

            //障害物情報を取得
            m_dicTextureObstacle = TextureInfoManager.GetTextureInfo("obstacle0");
            //テクスチャを取得
            m_textureObstacle = TextureManager.GetTexture("obstacle0");
            // obstacle1 and weed1 are exposed as the bloom textures; no info dictionary is loaded
            // for them.
            m_textureObstacleBloom = TextureManager.GetTexture("obstacle1");

            //水草情報を取得
            m_dicTextureWeed = TextureInfoManager.GetTextureInfo("weed0");
            //テクスチャを取得
            m_textureWeed = TextureManager.GetTexture("weed0");

            m_textureWeedBloom = TextureManager.GetTexture("weed1");

            //水草テクスチャのWrap設定
            m_textureWeed.SetWrap(TextureWrapMode.Repeat, TextureWrapMode.Clamp);
            // Like the base weed texture, the bloom texture repeats along U and clamps along V, so
            // both tile horizontally only.
            m_textureWeedBloom.SetWrap(TextureWrapMode.Repeat, TextureWrapMode.Clamp);

            //パティクルテクスチャを取得
            m_textureParticle = TextureManager.GetTexture("particle");

            //挿し込みに時間がかかるので先頭でnewしておく
            m_collisionManager = new CollisionManager();

            //キャラマネージャの初期化
            m_charaManager = new CharaManager(m_dicTextureUnified);

            //ゲームスレッドを登録
            m_parentState = in_parent;

            //シングルトン
            PlayManager.m_instance = this; 
        }


        public void Dispose()
        {
            // Characters are removed before the collision manager is cleared; the textures are
            // only dereferenced here.
            m_charaManager.RemoveAllChara();
            m_charaManager = null;

            m_collisionManager.Clear();
            m_collisionManager = null;

            m_dicTextureUnified = null;
            m_dicTextureObstacle = null;
            m_dicTextureWeed = null;

            m_textureUnified = null;
            m_textureObstacle = null;
            m_textureObstacleBloom = null;
            m_textureWeed = null;
            m_textureWeedBloom = null;
            m_textureParticle = null;

            m_parentState = null;
            // After this, every static property throws until a new PlayManager is constructed.
            m_instance = null;
        }
        #endregion

    }
}
