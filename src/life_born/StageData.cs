/*
 * Defines the XML-serialized layout of a stage: obstacles, including item and weed subclasses with
 * nested children, plus movement paths. StageDataFile reads and writes it with XmlSerializer.
 * ObjAttribute, placed on StageObjType enum fields, supplies a texture name, scale, edit flag and
 * item index. The extension methods read it by reflection and fall back to defaults when it is
 * absent. Path.GenerateControlPoint derives the spline control points, the length of each segment,
 * the cumulative length ratio at each node, and the X range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using Sce.PlayStation.Core;

namespace life_born {
    [AttributeUsage(AttributeTargets.Field)]
    public class ObjAttribute : Attribute {
        public string BaseTex;
        public float Scale;
        public bool Edit;
        public int Item;
        /// <summary>
        /// The constructor sets only the texture. Scale, Edit and Item keep these defaults unless
        /// set as named arguments on the attribute.
        /// </summary>
        public ObjAttribute(string in_tex) {
            BaseTex = in_tex;
            Scale = 1.0f;
            Edit = false;
            Item = -1;
        }
    }

    public static class StageObjTypeExt {
        private static ObjAttribute GetAttribute(StageObjType e) {

            // この列挙型の型情報を取得
            Type t = typeof(StageObjType);

            // eに対応するメンバ情報を取得し０番目を取得
            var mem = t.GetMember(e.ToString());

            // カスタム属性の情報をオブジェクトの配列に取得
            var attributes = mem[0].GetCustomAttributes(typeof(ObjAttribute), false);

            // カスタム属性が未定義ならばnull
            if (attributes == null || attributes.Count() < 1)
                return null;

            // カスタム属性の値を取得
            return (ObjAttribute)attributes[0];
        }

        public static bool CheckAttribute(this StageObjType e) {
            var attr = GetAttribute(e);
            return (attr != null);
        }

        public static bool CheckEdit(this StageObjType e) {
            var attr = GetAttribute(e);
            if (attr == null)
                return false;
            return attr.Edit;
        }

        public static string TextureName(this StageObjType e) {
            var attr = GetAttribute(e);
            // The fallbacks when no attribute is present match ObjAttribute's own defaults: an
            // empty texture name, scale 1 and item -1.
            if (attr == null)
                return "";
            return attr.BaseTex;
        }

        public static float GetScale(this StageObjType e) {
            var attr = GetAttribute(e);
            if (attr == null)
                return 1.0f;
            return attr.Scale;
        }

        /// <summary>
        /// This returns the Item index rather than a bool. It gives -1 both when the attribute is
        /// missing and when Item was left unset.
        /// </summary>
        public static int IsItem(this StageObjType e) {
            var attr = GetAttribute(e);
            if (attr == null)
                return -1;
            return attr.Item;
        }

    }

    [Serializable]
    public class StageData {

        public bool PivotCenter;

        // ゴール
        public int Goal;

        // 発生するキャラクタ数
        public int CharaNum;

        public int Aiming;

        // 背景スクロールスピード
        public float ScrollSpeed;

        // キャラクタの移動速度
        public float CharaSpeed;

        // 障害物数
        public int ObstacleNum;

        // 障害物
        [XmlArrayItem(typeof(ItemData))]
        [XmlArrayItem(typeof(ObstacleData))]
        [XmlArrayItem(typeof(ObstacleWeedData))]
        public List<ObstacleData> Obstacles;

        // パス
        public List<Path> PathList;

        /// <summary>
        /// PathDict is not serialized and starts empty after a load. Nothing in StageData fills it.
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, Path> PathDict;

        public StageData() {
            PivotCenter = false;
            Obstacles = new List<ObstacleData>();
            PathList = new List<Path>();
            PathDict = new Dictionary<int, Path>();
            CharaNum = 0;
            Aiming = 50;
            ScrollSpeed = -1.0f;
            CharaSpeed = 0;
            ObstacleNum = 0;
        }

        // リストクリア
        public void Clear() {
            Obstacles.Clear();
            PathList.Clear();
        }

        /// <summary>
        /// Sorting rewrites both lists in place and refreshes ObstacleNum. It is called explicitly;
        /// the constructor and Load do not call it.
        /// </summary>
        public void SortList()
        {
            // Obstacles sort by ascending X, then ascending Y. For example, (10,5), (10,2) and
            // (3,9) become (3,9), (10,2), (10,5). List.Sort is not stable, so entries with equal
            // positions may swap.
            Obstacles.Sort((ob01, ob02) => {
                float rx = ob02.PositionX - ob01.PositionX;
                if ( rx > 0 ) {
                    return -1;
                }
                else if ( rx < 0 ) {
                    return 1;
                }

                float ry = ob02.PositionY - ob01.PositionY;
                if ( ry > 0 ) {
                    return -1;
                }
                else if ( ry < 0 ) {
                    return 1;
                }

                return 0;
            } );

            PathList.Sort((p01, p02) => {
                // Paths sort by ascending InstanceID.
                int tid = p02.InstanceID - p01.InstanceID;
                if ( tid > 0 ) {
                    return -1;
                }
                else if ( tid < 0 ) {
                    return 1;
                }

                return 0;
            });

            // Only top-level obstacles are counted; Children are not included.
            ObstacleNum = Obstacles.Count;
        }
    }

    [Serializable]
    public class ObstacleData {
        public StageObjType Type;
        public int PositionX;
        public int PositionY;
        public bool CollisionFlag;
        public int PathID;
        public PathMoveType MoveType;
        public float Speed;
        public float Ratio;
        public bool RotationFlag;
        public float RotationSpeed;
        /// <summary>
        /// The same three element types are registered for nested children, so children round-trip
        /// with their subclass as well.
        /// </summary>
        [XmlArrayItem(typeof(ObstacleWeedData))]
        [XmlArrayItem(typeof(ItemData))]
        [XmlArrayItem(typeof(ObstacleData))]
        public List<ObstacleData> Children;

        public float localPositionX;
        public float localPositionY;

        public Vector2 Position {
            get {
                return new Vector2(
                    PositionX,
                    PositionY
                    );
            }
        }
    }

    [Serializable]
    public class ItemData : ObstacleData {
        // スポーンしたときの行動パターン
        public int SpawnType;
        public float Power;

        public ItemData() {
            SpawnType = 0;
            Power = 0.0f;
        }
    }
    
    [Serializable]
    public class WeedParticle {
        public float PositionX;
        public float PositionY;
        public float Radius;
        public bool ConstFlag;
    }

    [Serializable]
    public class ObstacleWeedData : ObstacleData {
        public float TexcoordsSpeed;
        public float GravityX;
        public float GravityY;
        public List<WeedParticle> Particles;
        /// <summary>
        /// 0.4 applies when the XML omits the field; a value present in the file overwrites it.
        /// </summary>
        public float TexcoordsRate = 0.4f;

        public ObstacleWeedData() {
            Particles = new List<WeedParticle>();
        }
    }

    [Serializable]
    public class PathNode {
        public float PositionX;
        public float PositionY;
        /// <summary>
        /// Length and Ratio are not saved. GenerateControlPoint recomputes them after every load.
        /// </summary>
        [XmlIgnore]
        public float Length;
        [XmlIgnore]
        public float Ratio;
    }

    [Serializable]
    public class Path {
        public List<PathNode> Nodes;
        public int InstanceID;

        [XmlIgnore]
        public Vector2[] controlPoints;
        [XmlIgnore]
        public float TotalLength;
        [XmlIgnore]
        public float min;
        [XmlIgnore]
        public float max;

        public Path() {
            Nodes = new List<PathNode>();
            InstanceID = 0;
        }

        public int NodeCount { get { return Nodes.Count; } }

        public void GenerateControlPoint() {
            // The node positions are copied into an array for StagePath. The Length and Ratio
            // fields are not used there.
            Vector2[] positions = Nodes.Select( n => new Vector2( n.PositionX, n.PositionY ) ).ToArray();

            controlPoints = StagePath.PathControlPointGenerator( positions );

            // Each node's Length is the straight distance from the previous node, and node 0 keeps
            // its existing value. For example, nodes (0,0), (3,4), (3,10) give lengths 5 and 6,
            // for a total of 11.
            TotalLength = 0;
            int i;
            for ( i = 1; i < Nodes.Count; ++i ) {
                Vector2 v1, v2;
                v1 = new Vector2( Nodes[i - 1].PositionX, Nodes[i - 1].PositionY );
                v2 = new Vector2( Nodes[i].PositionX, Nodes[i].PositionY );
                float length = v2.Distance( v1 );
                Nodes[i].Length = length;
                TotalLength += length;
            }

            float ratio = 0;
            // At least one node is needed, because Nodes[0] is read directly. The min and max
            // track X coordinates only.
            min = Nodes[0].PositionX;
            max = Nodes[0].PositionX;
            for ( i = 1; i < Nodes.Count; ++i ) {
                // Ratio is the running fraction of the total length. In the example above, node 1
                // gets 5/11, about 0.4545, and node 2 gets 1.0.
                ratio += ( Nodes[i].Length / TotalLength );
                Nodes[i].Ratio = ratio;

                if ( Nodes[i].PositionX < min ) {
                    min = Nodes[i].PositionX;
                }
                if ( Nodes[i].PositionX > max ) {
                    max = Nodes[i].PositionX;
                }
            }
            // The last ratio is forced to exactly 1 so float rounding cannot leave it short. With
            // a single node, that node gets 1.
            Nodes[Nodes.Count - 1].Ratio = 1.0f;
        }
    }

    public static class StageDataFile {
        public static void Save( string filename, StageData dat ) {
            // FileMode.Create replaces any existing file, and the stage is written as UTF-8 XML.
            var serializer = new XmlSerializer( dat.GetType() );
            using ( var stream = new FileStream( filename, System.IO.FileMode.Create ) ) {
                using ( var writer = new StreamWriter( stream, Encoding.UTF8 ) ) {
                    serializer.Serialize( writer, dat );
                }
            }
        }

        public static StageData Load( string filename ) {
            StageData dat;
            var serializer = new XmlSerializer( typeof( StageData ) );
            // A missing file or malformed XML throws to the caller. Unlike GameDataFile.Load, this
            // method has no catch.
            using ( var reader = new StreamReader( filename ) ) {
                dat = (StageData)serializer.Deserialize( reader );
            }

            return dat;
        }
    }
}
