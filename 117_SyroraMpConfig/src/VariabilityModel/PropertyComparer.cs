using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpConfig.VariabilityModel;
/// <summary>
/// Compares property paths part by part. The hash code is taken from the first part only.
/// </summary>
internal class PropertyComparer : IEqualityComparer<string[]>
{
    public bool Equals(string[]? x, string[]? y) => x!.SequenceEqual(y!);

    /// <summary>
    /// Only the first part feeds the hash, so paths sharing a root land in the same bucket and are
    /// told apart by Equals.
    /// </summary>
    public int GetHashCode([DisallowNull] string[] obj)
    {
        if (obj == null || obj.Length == 0)
            return 0;
        return obj[0].GetHashCode();
    }
}
