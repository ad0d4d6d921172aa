/*
 * Adds a lookup that returns the stored value, or the type's default such as null or 0, when the
 * key is absent.
 */
using System.Collections.Generic;

namespace Syrora.SoundStudio.Data.Utils
{
	public static class DictionaryExtensions
	{
		public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> that, TKey key)
		{
			TValue result;
			return that.TryGetValue(key, out result) ? result : default(TValue);
		}
	}
}
