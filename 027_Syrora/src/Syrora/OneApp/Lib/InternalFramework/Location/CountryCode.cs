/*
 * Country code value kept in upper case and compared by its alpha-2 text, so "de" equals "DE" and
 * blank input equals Empty.
 */
using System.Diagnostics.CodeAnalysis;

namespace Syrora.OneApp.Lib.InternalFramework.Location;

[SuppressMessage("Minor Code Smell", "S1206:\"Equals(Object)\" and \"GetHashCode()\" should be overridden in pairs", Justification = "Inherited by IEquatable<T>")]
public sealed record CountryCode
{
    public static CountryCode Empty { get; } = new CountryCode(string.Empty);

    private readonly string _codeIsoAlpha2;

    public CountryCode(string codeIsoAlpha2)
    {
        // Upper-casing here makes equality and hashing case-insensitive; a null argument throws at
        // this call.
        _codeIsoAlpha2 = codeIsoAlpha2.ToUpperInvariant();
    }

    public string CodeIsoAlpha2 => string.IsNullOrWhiteSpace(_codeIsoAlpha2) ? string.Empty : _codeIsoAlpha2;

    public override string ToString()
    {
        return CodeIsoAlpha2;
    }

    public bool Equals(CountryCode? other)
    {
        if (other is null)
        {
            return false;
        }

        return CodeIsoAlpha2 == other.CodeIsoAlpha2;
    }

    public override int GetHashCode()
    {
        // Hashes the same normalized text that Equals compares, so equal codes hash alike.
        return CodeIsoAlpha2.GetHashCode();
    }
}
