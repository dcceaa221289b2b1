/*
 * Declares MessageMaster, a plain struct of one int id and two strings.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct MessageMaster
		{
			public int id;
			public string name;
			public string detail;
		}
	}
}
