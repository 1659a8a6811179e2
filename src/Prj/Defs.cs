/*
 * Game-wide constants: screen and frame size, worker thread count, pool and buffer capacities,
 * save data sizes, content paths, sound effect keys and shared colors.
 */
using System;
using Sce.PlayStation.Core;

namespace Prj
{
	public class Defs
	{
		public const string PRJ_NAME = "life_born";

		/// <summary>
		/// Holds the same size as the integer constants below, but as a static field it can be
		/// changed at run time.
		/// </summary>
		public static Vector2 SCREEN_SIZE = new Vector2(960.0f, 544.0f);
		public const int SCREEN_WIDTH = 960;
		public const int SCREEN_HEIGHT = 544;

		public const int FRAME_WIDTH = 960;
		public const int FRAME_HEIGHT = 544;


		/// <summary>
		/// THREAD_COUNT sets the number of workers created in Initialize. LINE_NUM_MAX sets the
		/// debug line buffer's capacity.
		/// </summary>
		public const int THREAD_COUNT = 3;
		public const int LINE_NUM_MAX = 8192;

		//NPCとかいろいろ入れる
		public const int CHARA_NUM_MAX = 512;
		public const int CHARA_LIST_INIT_NUM = CHARA_NUM_MAX;
		//敵・障害物
		public const int OBSTACLE_LIST_INIT_NUM = 512;

		//障害物ライン
		public const int OBSTACLE_SPR_NUM_MAX = 512;
		/// <summary>
		/// 512*4 gives 2048, four polygons per obstacle sprite.
		/// </summary>
		public const int OBSTACLE_TRAIL_POLY_NUM_MAX = 512*4;
		public const int EDIT_OBSTACLE_SPR_NUM_MAX = 2048;
		public const int EDIT_OBSTACLE_TRAIL_POLY_NUM_MAX = 2048;

		public const int PUT_WATER_DISTURB_NUM = 1024;

		public const int SAVE_DATA_STAGE_NUM = 21;
		public static int STAGE_PEARL_MAX = 3;
		
		public const string PATH_CONTENT = "/Application/content/";
		/// <summary>
		/// Built at compile time, e.g. PATH_DATA is "/Application/content/data/".
		/// </summary>
		public const string PATH_DATA = PATH_CONTENT + "data/";
		public const string PATH_TEXTURE = PATH_CONTENT + "texture/";
		public const string PATH_LEVEL = PATH_CONTENT + "level/";
		
		public const String SE_ENTER = "enter";
		public const String SE_CANCEL = "cancel";
		public const String SE_SELECT = "select";

		public static Rgba COLOR_BLACK = new Rgba(0, 0, 0, 255);
		public static Rgba COLOR_WHITE = new Rgba(255, 255, 255, 255);
		/// <summary>
		/// An alpha of 190 out of 255 makes this about 75% opaque.
		/// </summary>
		public static Rgba BG_COLOR = new Rgba(0, 0, 0, 190);

		public const string EMPTY_STRING = "NONE";

	}
}
