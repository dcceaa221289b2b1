/*
 * Plain struct of one int id and four strings, with no methods.
 */
namespace Common
{
	namespace DataAccess
	{
		/// <summary>
		/// 網構造体
		/// </summary>
		public struct netMaster
		{
			public int id;
            public string name;
            public string description;
            public string graphics;
			public string voice;
		}
	}
}
