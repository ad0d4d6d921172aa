using System;

namespace Syrora.MpConfig.ConstantsModel;

public static class StringExtensions
{
    // split the key by '.' into parts
    public static string[] Parts(this string key)
    {
        // Uses no limit, so an empty key yields one empty part and consecutive dots yield empty
        // parts.
        return key.Split('.');
    }

    // get the nth part of the key
    public static string Parts(this string key, int index)
    {
        // Splits the whole key on every call; an index past the last part throws
        // IndexOutOfRangeException.
        return key.Split('.')[index];
    }
}
