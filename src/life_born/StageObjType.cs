/*
 * Kinds of stage objects and how an obstacle runs along its path. Each kind's ObjAttribute gives
 * its texture ("obstacle0/<name>.png"), scale, whether the editor offers it and its item number.
 */
namespace life_born
{
	public enum StageObjType
	{
		// 岩
		[ObjAttribute("iwa0", Edit = true)]
		OB_IWA_0 = 0,
		[ObjAttribute("iwa1", Edit = true)]
		OB_IWA_1,
		[ObjAttribute("iwa2", Scale = 2.0f, Edit = true)]
		OB_IWA_2,
		// 水草、回転中心
		[ObjAttribute("weed0")]
		OB_WEED,
		[ObjAttribute("pivot")]
		OB_PIVOT,

		// 珊瑚
		[ObjAttribute("sango_p", Edit = true)]
		OB_SANGO_P = 10,
		[ObjAttribute("sango_g", Edit = true)]
		OB_SANGO_G,

		// アイテム
		[ObjAttribute("item0", Edit = true, Item = 0)]
		ITEM_0 = 20,
		[ObjAttribute("item1", Edit = true, Item = 1)]
		ITEM_1,
		[ObjAttribute("star", Edit = true, Item = 2)]
		ITEM_STAR,
		[ObjAttribute("perl", Edit = true, Item = 3)]
		ITEM_PERL,
	}

	public enum PathMoveType
	{
		PING_PONG,
		REPEAT,
		CLAMP,
	}
}
