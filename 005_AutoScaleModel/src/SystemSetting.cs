using System;
using System.Collections.Generic;

namespace AutoScale.Model
{
	/// <summary>
	/// SystemSetting 袈랬훙뫘데돨瞳뺏係숭
	/// </summary>
	public class SystemSettingGroup
	{
		/// <summary>
		/// 渴흙쿵힘
		/// </summary>
        public string Name { get; set; }

		/// <summary>
		/// 渴흙연련뵀
		/// </summary>
        public int LineNo { get; set; }

		/// <summary>
		/// 渴흙俚뭐얩죕덜
		/// </summary>
        public List<SystemSettingItem> ListItems { get; set; }

	}

	/// <summary>
	/// SystemSetting 俚뭐섐
	/// </summary>
	public class SystemSettingItem
	{
		/// <summary>
		/// 훙혐롸꾑긍뵀
		/// </summary>
        public int ClientHandle { get; set; }

		/// <summary>
		/// 俚뭐잚謹
		/// </summary>
        public string Type { get; set; }

		/// <summary>
		/// 俚뭐츰냔
		/// </summary>
        public string Name { get; set; }

		/// <summary>
		/// 鑒俚뵨榴檄돨鑒俚렴鑒俚鳩綾친（兢쏵똥PLC）
		/// </summary>
        public int DecimalDigit { get; set; }

		/// <summary>
		/// 俚뭐돨귑窟
		/// </summary>
        public string WordCode { get; set; }

		/// <summary>
		/// 俚뭐뚤蹶긍뵀(렀寧珂클숨댄轎괏닸鑒앴)
		/// </summary>
        public object Value { get; set; }
	}
}
