/*
 * Plain struct of one int id and two strings.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct ReceptionMaster
		{
			public int id;
			public string name;
			public string detail;
		}
	}
}
