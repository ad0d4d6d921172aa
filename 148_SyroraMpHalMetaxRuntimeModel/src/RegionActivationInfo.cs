/*
 * Struct identifying a region activation by an optional key, an integer value and a path, usable
 * as a key/value element. Equality, both operators and the hash all use all three fields.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System;

public struct RegionActivationInfo : IEquatable<RegionActivationInfo>, IGenericValueElement
{
    public int? Key { get; set; }

    public int Value { get; set; }

    public string Path { get; set; }

    public override bool Equals(object obj)
    {
        // Null and boxed values of any other type are never equal.
        if (!(obj is RegionActivationInfo))
        {
            return false;
        }

        var regionKey = (RegionActivationInfo)obj;

        // String == compares paths ordinally and case-sensitively.
        return this.Key == regionKey.Key && this.Value == regionKey.Value && this.Path == regionKey.Path;
    }

    public override int GetHashCode()
    {
        var hash = this.Key.GetHashCode();
        // Each field is folded in by multiplying by 397 and XOR-ing; a null Key hashes to 0, as
        // Nullable does.
        hash = (hash * 397) ^ this.Value;
        // The hash combines key, value and path; equal values still give equal hashes, and a
        // null Path contributes zero.
        hash = (hash * 397) ^ (this.Path != null ? this.Path.GetHashCode() : 0);
        return hash;
    }

    public static bool operator ==(RegionActivationInfo left, RegionActivationInfo right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(RegionActivationInfo left, RegionActivationInfo right)
    {
        return !left.Equals(right);
    }

    public bool Equals(RegionActivationInfo other)
    {
        // Accepts null paths, like Equals(object).
        return this.Key == other.Key && this.Value == other.Value && this.Path == other.Path;
    }
}
