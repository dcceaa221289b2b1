/*
 * Plain struct of fifteen ints, ten strings and one float, with no methods; every field is public
 * and mutable.
 */
using UnityEngine;

namespace Common
{
	namespace DataAccess
	{
		public struct OyajiParam
		{
			public int id; 
			public string name;
			[Multiline()] public string description;
			public int rare;
			/// <summary>
			/// The five favoriteId fields and five word fields are fixed numbered slots rather than
			/// arrays, so each must be read by its own name; an unset slot is 0 or null.
			/// </summary>
			public int favoriteId1;
			public int favoriteId2;
			public int favoriteId3;
			public int favoriteId4;
			public int favoriteId5;
			public string word1;
			public string word2;
			public string word3;
			public string word4;
			public string word5;
			public int speed;
			public string voice;
			public string graphics;
			public string graphicsEvolve;
			public int exp;
			public int money;
			public int typeId;
			public int beforeOyajiId;
			public int afterOyajiId;
			/// <summary>
			/// size is the only float field in this struct.
			/// </summary>
			public float size;
			public int evolution;
			public int obstacle_coll;
		}
	}
}
