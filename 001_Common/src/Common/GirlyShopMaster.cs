/*
 * Plain struct of eleven public fields (ints, strings and two DateTime values) with no methods.
 */
using System;
using UnityEngine;

namespace Common
{
	namespace DataAccess
	{
		public struct GirlyShopMaster
		{
			public int id;
			public string name;
			public int terminal;
			public string product_id;
			public int price;
			public int count;
			public int eventFlag;
			public int saleFlag;
			/// <summary>
			/// DateTime is a value type, so an unset startTime or endTime reads as
			/// DateTime.MinValue, never null.
			/// </summary>
			public DateTime startTime;
			public DateTime endTime;
            public string graphics;
        }
	}
}
