/*
 * Plain struct of three ints and three strings, with no methods.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct MobuParam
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
