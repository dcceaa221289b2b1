/*
 * Plain struct of two ints and a graphic string; ResultData.items holds a list of these.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct DropITemData
		{
			public int category;
			public int itemId;
			public string graphic;
		}
	}
}
