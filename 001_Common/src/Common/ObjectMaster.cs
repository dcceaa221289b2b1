/*
 * Plain struct of three ints and three strings, the same field layout as MobuParam.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct ObjectMaster
		{
			public int id;
			public string name;
			public string voice;
			public string graphics;
			public int exp;
			public int money;
		}
	}
}
