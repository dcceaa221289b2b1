/*
 * Plain struct of two ints, a name string and two floats, power and cool_time.
 */
namespace Common
{
	namespace DataAccess
	{
		/// <summary>
		/// タイプ構造体
		/// </summary>
		public struct typeMaster
		{
			public int id;
			public string name;
			public int type;
			public float power;
			public float cool_time;
		}
	}
}
