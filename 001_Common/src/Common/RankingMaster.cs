/*
 * Plain struct of six public int fields, with no methods.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct RankingMaster
		{
			public int id;
			public int type;
			public int rank;
			public int category;
			public int itemId;
			public int num;
		}
	}
}
