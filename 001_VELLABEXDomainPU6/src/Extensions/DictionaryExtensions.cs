/*
 * Updates a dictionary entry through a function, putting initValue under a missing key first. For
 * example, with the key absent, initValue 0 and x => x + 1, the stored value is 1.
 */
using System;
using System.Collections.Generic;

namespace VELLABEX.Domain.PU6.Extensions {
	public static class DictionaryExtensions {
		public static void AddWithEmpty<K,V>(this Dictionary<K,V> dict, K key, Func<V,V> addItemFunc, V initValue) {
			if (!dict.ContainsKey(key))
				dict.Add(key,initValue);
			dict[key] = addItemFunc(dict[key]);
		}

	}
}
