/*
 * Plain struct of five public int fields, one of them named groupId.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct RankingReward
		{
			public int id;
			public int groupId;
			public int category;
			public int itemId;
			public int num;
		}
	}
}
