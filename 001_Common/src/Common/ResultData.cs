/*
 * Plain struct of twelve ints, two float percentages and a list of DropITemData, with no methods;
 * every field is public and mutable.
 */
using System.Collections.Generic;

namespace Common
{
	namespace DataAccess
	{
		public struct ResultData
		{
			public int exp;
			public int gold;
			public int eventPt;
			public int rankingPt;
			public int bonusExp;
			public int bonusGold;
			public int rank;
			public float bonusExpPercent;
			public float bonusGoldPercent;
			/// <summary>
			/// items is a reference: a default ResultData leaves it null, and copying the struct
			/// shares one list between the copies.
			/// </summary>
			public List<DropITemData> items;
			public int objBrokenCnt;
			public int total_exp;
			public int total_gold;
            public int old_rank;
            public int new_rank;
        }
	}
}
