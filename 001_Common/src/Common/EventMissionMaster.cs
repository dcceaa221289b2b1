/*
 * Plain struct of eighteen public int fields and two strings with no logic; a default instance
 * holds 0 in each int and null in name and detail.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct EventMissionMaster
		{
			public int id;
			public string name;
			public string detail;
			public int category;
			public int targetId;
			public int targetValue;
			/// <summary>
			/// stamina and halfStamina are stored side by side; nothing here derives one from the
			/// other.
			/// </summary>
			public int stamina;
			public int halfStamina;
			public int mapId;
			public int oyajiTableId;
			public int mobTableId;
			public int objTableId;
			public int maxOyaji;
			public int maxMob;
			public int maxObj;
			public int reward1;
			public int reward2;
			/**
			 * 入手経験値
			 */
			public int exp;
			/**
			 * 入手お金
			 */
			public int gold;
			public int mob_attack;
		}
	}
}
