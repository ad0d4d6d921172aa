/*
 * Splits dot-separated keys into segments, returning either all segments or the one at a given
 * index.
 */
using System;

namespace Syrora.MpConfig.VariabilityModel
{
    public static class StringExtensions
    {
        public static string[] Parts(this string key)
        {
            return key.Split(".");
        }

        public static string Parts(this string key, int index)
        {
            return key.Split(".")[index];
        }
    }
}
