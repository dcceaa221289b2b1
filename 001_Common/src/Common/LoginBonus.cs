/*
 * Plain struct of five ints and one name string, with no methods.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct LoginBonus
		{
			public int id;
			public string name;
			public int category;
			public int itemId;
			public int itemNum;
			public int count;
		}
	}
}
