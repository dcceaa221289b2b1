/*
 * Plain struct of six public int fields, with no methods.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct growthMaster
		{
			public int id;
			public int level;
			public int cost;
			public int exp;
			public int net_num;
			public int max_stamina;
		}
	}
}
