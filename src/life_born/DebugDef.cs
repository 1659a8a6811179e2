/*
 * Declares the attribute that marks a field or property for the debug window, with its label, page
 * tab, step and optional bounds, and a static class of tunable debug values, most of them tagged
 * with it. Fields without the attribute, such as BlurChangeFlag and DebCharaSpawnFlag, are plain
 * statics outside the tagged set.
 */
using life_born;
using Prj.Utility;
using System;
using System.Diagnostics;
using Sce.PlayStation.Core;

namespace life_born
{
	//----------------------------------------------------------------
	// デバッグウィンドウに表示する変数に付ける
	// Name : 名前
	//----------------------------------------------------------------

	[AttributeUsage(
		AttributeTargets.Field		// フィールド
		| AttributeTargets.Property,// プロパティ
		AllowMultiple = false)]		// 1つの変数に1回のみ付けられる
	public class DebWinAttribute : Attribute
	{
		public string       Name;		//デバッグ表示のときの名称
		public DebWinPage   Page;		//デバッグページのデフォルトのタブ
		public bool         Required;	//かならず表示するか
		/// <summary>
		/// Typed object so the value's type follows what the tag writes: a float when given as Step
		/// = 0.1f, an int when given as Step = 5.
		/// </summary>
		public object       Step;		//増分とか
		/// <summary>
		/// Min and Max stay null unless the tag sets them, and they are boxed like Step, so an int
		/// field can carry an int pair such as Min = 0, Max = 255.
		/// </summary>
		public object       Min;		//最小値
		public object       Max;		//最大値

		/// <summary>
		/// default constructor
		/// </summary>
		/// <param name="in_name">表示名</param>
		public DebWinAttribute(string in_name)
		{
			Name     = in_name;
			Page     = DebWinPage.BASE;
			// The default is a boxed int 1, so every tag that gives no Step, including the bool
			// and int fields, carries an int step.
			Step     = 1;
			Min      = null;
			Max      = null;

		}	// DebWinAttribute
	}

	//----------------------------------------------------------------
	// デバッグ変数
	//----------------------------------------------------------------
	static	class	DebugInfo
	{
		// フレームの最初に呼び出す更新
		// このメソッドを除いた残りの更新が終了したあとに呼ばれる
		[Conditional("DEBUG")]
		public static void Update()
		{
		}

		//==============================================
		// ページ
		//==============================================
		[DebWinAttribute("PAGE", Required = true)]
		public static DebWinPage	Page = DebWinPage.BASE;

		//==============================================
		// base
		//==============================================
		[DebWinAttribute("TEST ID")]
		public static TestState.TestId DebSelectTest = TestState.TestId.MAX;

		/// <summary>
		/// These BASE page fields take Page from the constructor default, and only the PAGE
		/// selector above is marked Required.
		/// </summary>
		[DebWinAttribute("Edit Play")]
		public static bool DebEditPlay = false;

		[DebWinAttribute("DebInvincible")]
		public static bool DebInvincible = false;

		[DebWinAttribute("CharaTargetDispFlag")]
		public static bool DebTargetDispFlag = false;

		[DebWinAttribute("CompositeDisable")]
		public static bool DebCompositeDisable = false;

		/// <summary>
		/// These defaults equal the starting weightDispersion (15) and weightPower (1.2) inside
		/// Gauss.
		/// </summary>
		[DebWinAttribute("BlurDispersion", Step = 1.0f)]
		public static float DebBlurDispersion = 15.0f;

		[DebWinAttribute("BlurPower", Step = 0.1f)]
		public static float DebBlurPower = 1.20f;
		/// <summary>
		/// Untagged, so it is not among the values described for the debug window.
		/// </summary>
		public static bool BlurChangeFlag = false;

		[DebWinAttribute("CausticDisable")]
		public static bool DebCausticDisable = false;

		[DebWinAttribute("BgDisable")]
		public static bool DebBgDisable = false;

		[DebWinAttribute("CollisionDispFlag")]
		public static bool DebCollisionDispFlag = false;
		
		[DebWinAttribute("BoundDispFlag")]
		public static bool DebBoundDispFlag = false;

		[DebWinAttribute("PathDispFlag")]
		public static bool DebPathDispFlag = false;
		
		[DebWinAttribute("PivotDispFlag")]
		public static bool DebPivotDispFlag = false;
		
		[DebWinAttribute("CameraPauseFlag")]
		public static bool DebCameraPauseFlag = false;
		
		/// <summary>
		/// Untagged like BlurChangeFlag.
		/// </summary>
		public static bool DebCharaSpawnFlag = false;

		
		/// <summary>
		/// Step 5 with bounds 0 and 100, so both bounds are whole multiples of the step away from
		/// the default 0.
		/// </summary>
		[DebWinAttribute("ResultMessage", Page = DebWinPage.MENU, Step = 5, Min = 0, Max = 100)]
		public static int DebResultMessage = 0;

		[DebWinAttribute("LockLevel", Page = DebWinPage.MENU)]
		public static bool DebLockLevel = true;
		
		/// <summary>
		/// The field is spelled DebPersit while its label reads "Persist"; code must refer to it by
		/// the field name.
		/// </summary>
		[DebWinAttribute("Persist", Page = DebWinPage.WATER, Step = 0.1f)]
		public static float DebPersit = 0.7f;

		[DebWinAttribute("CreateMap", Page = DebWinPage.WATER)]
		public static bool DebCreateHeightMap = false;
		
		/// <summary>
		/// Bounds 0 to 255 give each water color channel the range of a single byte.
		/// </summary>
		[DebWinAttribute("Water R", Page = DebWinPage.WATER, Min = 0, Max = 255)]
		public static int DebWaterColorR = 86;
		
		[DebWinAttribute("Water G", Page = DebWinPage.WATER, Min = 0, Max = 255)]
		public static int DebWaterColorG = 210;
		
		[DebWinAttribute("Water B", Page = DebWinPage.WATER, Min = 0, Max = 255)]
		public static int DebWaterColorB = 198;
		
		[DebWinAttribute("Obstacle Disturb", Page = DebWinPage.WATER, Step = 0.1f)]
		public static float DebObstacleDisturb = 0.5f;
		
		[DebWinAttribute("StopCamera Offset", Page = DebWinPage.WATER, Step = 2.0f)]
		public static float DebStopCameraOffset = 120.0f;

		//==============================================
		// chara
		//==============================================

		[DebWinAttribute("CenterCharaAreaDisp", Page = DebWinPage.CHARA)]
		public static bool DebCenterCharaAreaDisp = false;

		/// <summary>
		/// The CHARA page values from here on are floats with explicit float steps, so each Step
		/// matches its field type.
		/// </summary>
		[DebWinAttribute("CenterOfs X", Page = DebWinPage.CHARA, Step = 2.0f)]
		public static float DebCenterCharaOfsX = 120.0f;

		[DebWinAttribute("CenterMin X", Page = DebWinPage.CHARA, Step = 2.0f)]
		public static float DebCenterCharaMinX = 30.0f;
		
		[DebWinAttribute("CenterOfs Y", Page = DebWinPage.CHARA, Step = 2.0f)]
		public static float DebCenterCharaOfsY = 20.0f;

		[DebWinAttribute("TiltRate", Page = DebWinPage.CHARA, Step = 0.1f)]
		public static float DebTiltRate = 2.2f;
		
		[DebWinAttribute("TiltMax", Page = DebWinPage.CHARA, Step = 0.1f)]
		public static float DebTiltMax = 1.2f;
		
		/// <summary>
		/// The field name AmoutScale is spelled as written here, not as in its label.
		/// </summary>
		[DebWinAttribute("Amount Scale", Page = DebWinPage.CHARA, Step = 0.01f)]
		public static float AmoutScale = 0.59999996f;
		
		[DebWinAttribute("Center Scale", Page = DebWinPage.CHARA, Step = 0.1f)]
		public static float CenterScale = 0.5f;

		[DebWinAttribute("Influence Radius", Page = DebWinPage.CHARA, Step = 1.0f)]
		public static float InfluenceRadius = 80.0f;
		
		[DebWinAttribute("SuicideRadius", Page = DebWinPage.CHARA, Step = 1.0f)]
		public static float DebSuicideRadius = 12.0f;

		[DebWinAttribute("SuicideTimer", Page = DebWinPage.CHARA, Step = 0.1f)]
		public static float DebSuicideTimer = 0.8f;
				
	    [DebWinAttribute("DemoCharaSpeed", Page = DebWinPage.CHARA, Step = 1.0f)]
		public static float DebDemoCharaSpeed = 40.0f;
	}
}
