/*
 * Plain struct of one int id and three strings, with no methods.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct InteriorMaster
		{
			public int id;
			public string name;
			public string description;
			public string graphics;

		}
	}
}
