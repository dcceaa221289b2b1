/*
 * Plain struct of one int id and three strings, one of them named url.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct LinqMaster
		{
			public int id;
			public string name;
			public string detail;
			public string url;
		}
	}
}
