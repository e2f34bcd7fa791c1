using System;

namespace telvenia.data
{
	class IXmlVal
	{
		/// <summary>
		/// 数值的类型
		/// </summary>
		internal string ValueType { get; set; }

		/// <summary>
		/// 数值
		/// </summary>
		internal string Value { get; set; }

		/// <summary>
		/// Both values start as empty strings rather than null.
		/// </summary>
		internal IXmlVal()
		{
			ValueType = "";
			Value = "";
		}
	}
}
