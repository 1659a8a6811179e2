/*
 * Maps the system language to a resource-name suffix, giving "_jp" for Japanese and "_eg" for US
 * or UK English.
 */
using System;
using Sce.PlayStation.Core.Environment;

namespace life_born
{
	/// <summary>
	/// 言語設定
	/// </summary>
	public static class LanguageHelper
	{
		public const string _NAME_JP = "_jp";
		public const string _NAME_EG = "_eg";		// US/UK/CAE

		public const string _NAME_DEFAULT = _NAME_EG;

		public const string _PARAM_JP =  "ja-JP";
		public const string _PARAM_EG_US = "en-US";
		public const string _PARAM_EG_GB = "en-GB";

		public static string GetLanguageString()
		{
			string lang = Sce.PlayStation.Core.Environment.SystemParameters.Language;

			if( lang == _PARAM_JP ) return _NAME_JP;
			if( lang == _PARAM_EG_US ) return _NAME_EG;
			if( lang == _PARAM_EG_GB ) return _NAME_EG;

			// Any other language falls back to the English suffix.
			return _NAME_DEFAULT;
		}
	};

} // namespace life_born
