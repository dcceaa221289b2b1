/*
 * Plain struct of three int fields: an id plus a startRank and endRank pair.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct RankingGroup
		{
			public int id;
			public int startRank;
			public int endRank;
		}
	}
}
