/*
 * Keeps key/value pairs in a list marked for Unity serialization and builds a Dictionary from it
 * the first time GetTable is called.
 */
using System.Collections.Generic;
using System;

namespace Serialize{

	[Serializable]
	public class TableBase<TKey,TValue,Type> where Type : KeyAndValue<TKey,TValue>
	{
		[UnityEngine.SerializeField]
		List<Type> list;

		Dictionary<TKey,TValue>	table;

		/// <summary>
		/// The dictionary is built once and cached, so changes made to the list after that are not
		/// reflected in it.
		/// </summary>
		public Dictionary<TKey,TValue> GetTable()
		{
			if (table == null)
				table = ConvertListToDictionary(this.list);

			return table;
		}

		public List<Type>	GetList()
		{
			return this.list;
		}

		private static Dictionary<TKey,TValue>	ConvertListToDictionary(List<Type> list)
		{
			var ret = new Dictionary<TKey,TValue>();
			
			// Dictionary.Add throws ArgumentException on a repeated or null key, so each key in
			// the list must be unique.
			foreach (KeyAndValue<TKey,TValue> pair in list)
				ret.Add(pair.Key,pair.Value);
			
			return ret;
		}
	}

	[Serializable]
	public class KeyAndValue<TKey,TValue>{

		public TKey		Key;
		public TValue 	Value;

		public KeyAndValue( TKey key, TValue value )
		{
			this.Key   = key;
			this.Value = value;
		}

		public KeyAndValue( KeyValuePair<TKey, TValue> pair )
		{
			this.Key   = pair.Key;
			this.Value = pair.Value;
		}
	}

}
