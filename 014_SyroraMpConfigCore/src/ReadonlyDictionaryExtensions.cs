using System.Collections.Generic;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Extensions for the <see cref="IReadOnlyDictionary{TKey,TValue}"/> that adds casting of the dictionaries 
/// This is to enable the dictionaries to be better suited for string properties.
/// </summary>
public static class ReadonlyDictionaryExtensions
{
    public static T GetValue<T>(this IReadOnlyDictionary<string, object> dict, string key)
    {
        // Throws KeyNotFoundException for a missing key and InvalidCastException when the value is
        // not a T.
        return (T)dict[key];
    }

    public static bool TryGetValue<T>(this IReadOnlyDictionary<string, object> dict, string key, out T value)
    {
        if (dict.TryGetValue(key, out var retVal))
        {
            // A present key whose value is not a T throws here rather than returning false.
            value = (T)retVal;
            return true;
        }

        value = default(T);
        return false;
    }

    public static KeyValuePair<string, object> GetProperty(this IReadOnlyDictionary<string, object> dict, string key)
    {
        return new KeyValuePair<string, object>(key, dict[key]);
    }
}
