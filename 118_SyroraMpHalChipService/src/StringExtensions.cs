using System;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// string.Invariant($"...") formats an interpolated string with the invariant culture.
/// </summary>
internal static class StringExtensions
{
    extension(string)
    {
        public static string Invariant(FormattableString formattable) => FormattableString.Invariant(formattable);
    }
}
