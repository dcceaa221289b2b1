/*
 * Plain struct of twenty-five public int fields and two strings, with no methods; unset ints read
 * as 0.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct MissionMaster
		{
			public int id;
			public string title;
			public string detail;
			public int stamina;
			public int targetId;
			public int targetValue;
			public int mapId;
			public int openMissionid1;
			public int openMissionid2;
			public int advFlag;
			public int maxOyaji;
			public int maxMob;
			public int maxObj;
			public int captureNum;
			public int category;
			/// <summary>
			/// Two reward slots repeat the same trio, rewardType, itemId and itemNum, once with
			/// suffix 1 and once with suffix 2.
			/// </summary>
			public int rewardType1;
			public int itemId1;
			public int itemNum1;
			public int rewardType2;
			public int itemId2;
			public int itemNum2;
			public int exp;
			public int mobAttack;
			/// <summary>
			/// oyaji_table_id, mob_table_id and obj_table_id use snake_case, unlike the fields
			/// around them, and must be referenced by that exact spelling.
			/// </summary>
			public int oyaji_table_id;
			public int mob_table_id;
			public int obj_table_id;
			public int staminaHalf;
		}
	}
}
