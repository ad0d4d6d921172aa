using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syrora.MpConfig.Core;

/// <summary>
/// The Add overloads and AddRange rely on IDictionary.Add, so a duplicate key throws
/// ArgumentException. Pairs added before it remain.
/// </summary>
public static class DictionaryExtensions
{
    /// <summary>
    /// Defines a bunch of KeyValue pairs and adds them to the dictionary.
    /// </summary>
    /// <param name="dictionary">Dictionary of key values</param>
    /// <param name="tuples">Tuples of KeyValue pairs usually given as variable ("new pair", 1.0d), ("second key", 2.0d)</param>
    public static void Add(this IDictionary<string, object> dictionary, params (string, object)[] tuples)
    {
        foreach (var (key, value) in tuples)
        {
            dictionary.Add(key, value);
        }
    }

    /// <summary>
    /// Appends a bunch of KeyValue pairs to the dictionary.
    /// </summary>
    /// <param name="dictionary">Dictionary of key values</param>
    /// <param name="kvPairs">KeyValuePairs to add to the dictionary</param>
    public static void Add(this IDictionary<string, object> dictionary, params KeyValuePair<string,object>[] kvPairs)
    {
        foreach (var pair in kvPairs)
        {
            dictionary.Add(pair.Key, pair.Value);
        }
    }
    
    /// <summary>
    /// Appends a bunch of key-values to the dictionary.
    /// </summary>
    /// <param name="dictionary">Dictionary of key values</param>
    /// <param name="kvPairRange">KeyValuePairs to add to the dictionary</param>
    public static void AddRange(this IDictionary<string, object> dictionary, IEnumerable<KeyValuePair<string,object>> kvPairRange)
    {
        foreach (var pair in kvPairRange)
        {
            dictionary.Add(pair.Key, pair.Value);
        }
    }

    public static ReadOnlyDictionary<string, object> ToReadOnlyDictionary(this Dictionary<string, object> dict)
    {
        // The wrapper is a view over dict, not a copy, so later changes to dict show through it.
        return new ReadOnlyDictionary<string, object>(dict);
    }

}
