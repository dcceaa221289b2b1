/*
 * Plain struct of two ints and three strings; its image field is named graphic, singular, unlike
 * graphics elsewhere.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct PuzzleItemMaster
		{
			public int id;
			public string name;
			public string detail;
			public int type;
			public string graphic;
		}
	}
}
