using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syrora.MpConfig.Core;

public static class StringExtensions
{
    /// <summary>
    /// Split all parts of a pure string (e.g. namespace)
    /// via an extension method
    /// </summary>
    /// <param name="key"></param>
    public static string[] Parts(this string key)
    {
        return key.Split('.');
    }

    public static string[] SplitAtFirstDot(this string artifactId)
    {
        // Splits into at most two pieces: "a.b.c" gives ["a", "b.c"], and no dot gives the whole
        // string.
        return artifactId.Split(separator, 2);
    }

    /// <summary>
    /// Split key at the last dot and returned as a string array.
    /// In e.g. Namespace from e.g. namespace separator which is .
    /// splits at the last dot (.)
    /// </summary>
    /// <param name="key">Key of Namespace Artifact</param>
    public static string[] SplitAtLastDot(this string key)
    {
        var pos = key.LastIndexOf('.');
        if (pos == -1)
        {
            return new string[] { key };
        }
        var part1 = key.Substring(0, pos);
        // "a.b.c" gives ["a.b", "c"]; a trailing dot gives an empty second part.
        var part2 = key.Substring(pos + 1, key.Length - (pos + 1));
        return new string[] { part1, part2 };
    }

    /// <summary>
    /// Split all parts of a pure string and returns the element at index.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="index"></param>
    public static string Parts(this string key, int index)
    {
        // Throws IndexOutOfRangeException when the key has fewer than index + 1 segments.
        return key.Split('.')[index];
    }

    /// <summary>
    /// Split all parts of a string literal and return it as a key and value pair where
    /// key is the path without the value and value is the whole string.
    /// </summary>
    public static KeyValuePair<string, object> CreateStringKeyValue(this string propertyValue)
    {
        // "A.B.C" gives key "A.B" and value "A.B.C"; without a dot the key is the whole string.
        return new KeyValuePair<string, object>(propertyValue.SplitAtLastDot()[0], propertyValue);
    }

    /// <summary>
    /// Creates a version from a single number by appending ".0".
    /// </summary>
    /// <param name="input">The major version number as string</param>
    public static Version ToSingleDigitVersion(this string input)
    {
        // "5" becomes 5.0 and "5.1" becomes 5.1.0. Invariant culture fixes the format; non-numeric
        // input throws.
        return new Version(string.Format(CultureInfo.InvariantCulture, "{0}.0", input));
    }

    private static readonly char[] separator = { '.' };
}
