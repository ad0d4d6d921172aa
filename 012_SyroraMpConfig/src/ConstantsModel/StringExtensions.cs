/*
 * Splits dotted keys into segments, so "a.b.c" gives a, b and c. An out-of-range index throws.
 */
namespace Syrora.MpConfig.ConstantsModel;

public static class StringExtensions
{
    public static string[] Parts(this string key)
    {
        return key.Split('.');
    }

    public static string Parts(this string key, int index)
    {
        return key.Split('.')[index];
    }
}
