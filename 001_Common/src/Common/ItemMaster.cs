/*
 * Plain struct of two ints and four strings, with no methods.
 */
using UnityEngine;

namespace Common
{
	namespace DataAccess
	{
		public struct ItemMaster
		{
			public int id;
			public int type;
			public string name;
			/// <summary>
			/// Multiline only turns the Unity Inspector field into a multi-line text box; the value
			/// stays a plain string.
			/// </summary>
			[Multiline()] public string description;
			public string graphics;
			public string voice;
		}
	}
}
