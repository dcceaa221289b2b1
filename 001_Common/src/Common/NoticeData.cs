/*
 * Plain struct of nine public fields, one of them a bool flag, with no methods.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct NoticeData
		{
			public int id;
			public int type;
			public string title;
			public int category;
			public string body;
			public bool newFlg;
			public string graphics;
			/// <summary>
			/// insertDate and updateDate are kept as strings; nothing here parses them as dates.
			/// </summary>
			public string insertDate;
			public string updateDate;
		}
	}
}
