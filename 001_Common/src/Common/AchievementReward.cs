/*
 * Plain mutable struct of six public int fields with no methods; assigning it copies every value.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct AchievementReward
		{
			public int id;
			public int category;
			public int itemId;
			public int num;
			public int pt;
			public int special;
		}
	}
}
