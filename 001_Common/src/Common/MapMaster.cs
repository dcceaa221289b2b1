/*
 * Plain struct of four ints, three of them table ids, and five strings, with no methods.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct MapMaster
		{
			public int id;
			public string name;
			public int oyajiTableId;
			public int mobTableId;
			public int objTableId;
			public string bgm;
			public string graphics;
			public string graphicsObj;
			public string selectGraphics;
		}
	}
}
