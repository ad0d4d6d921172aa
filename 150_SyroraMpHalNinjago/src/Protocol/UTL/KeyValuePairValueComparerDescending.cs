using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Orders pairs by value, highest first; equal values are ordered by key so that distinct pairs
/// never compare equal in a sorted set.
/// </summary>
internal class KeyValuePairValueComparerDescending : IComparer<KeyValuePair<int, int>>
{
    public int Compare(KeyValuePair<int, int> x, KeyValuePair<int, int> y)
    {
        int byValue = y.Value.CompareTo(x.Value);
        return byValue != 0 ? byValue : x.Key.CompareTo(y.Key);
    }
}
