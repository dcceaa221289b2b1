/*
 * Plain struct of three ints and four strings, with no methods.
 */
namespace Common
{
	namespace DataAccess
	{
		public struct PuzzleOrbMaster
		{
			public int id;
			public string name;
			public int baseScore;
			/// <summary>
			/// rare is a string here, while OyajiParam.rare is an int.
			/// </summary>
			public string rare;
			public int element;
			public string graphics;
			public string orb_owner;
		}
	}
}
