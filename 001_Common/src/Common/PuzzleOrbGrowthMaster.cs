/*
 * Plain struct holding an id, a level, an int pair for each prefix N, R, SR and UR, and a
 * rare_name string.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct PuzzleOrbGrowthMaster
		{
			public int id;
			public int level;
			/// <summary>
			/// Each prefix owns both a required_exp and a table field, so adding a prefix means
			/// adding both.
			/// </summary>
			public int N_required_exp;
			public int N_table;
			public int R_required_exp;
			public int R_table;
			public int SR_required_exp;
			public int SR_table;
			public int UR_required_exp;
			public int UR_table;
			public string rare_name;
		}
	}
}
