/*
 * Plain struct of an int id and a string named category.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct categoryMaster
		{
			public int id;
			public string category;
		}
	}
}
