/*
 * Game-wide enumerations; STAGE_MAX is the number of stages the save data holds.
 */
using Prj;

namespace life_born
{
	public static class Define
	{
		public enum StageID
		{
			STAGE_MAX = Defs.SAVE_DATA_STAGE_NUM,
		}
	}
}
