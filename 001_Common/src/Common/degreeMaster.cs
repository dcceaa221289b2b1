/*
 * Plain struct of one int id and four strings.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct degreeMaster
		{
			public int id;
			public string name;
			public string description;
			public string color;
			public string graphics;
		}
	}
}
