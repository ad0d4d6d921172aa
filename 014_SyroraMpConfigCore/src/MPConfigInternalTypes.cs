/*
 * Plain data classes describe activation results and a per-model tree: instrument model and
 * release version, then styles, then hardware platforms, then variations and restriction lists.
 * Most classes have value equality instead of reference equality. The HIPC types compare strings
 * with Comparers.StringsEqual, so null and empty count as equal, and compare arrays with
 * Comparers.ArrayEquals, so element order does not matter. Each GetHashCode is built so that
 * objects that compare equal get the same hash and behave correctly as dictionary keys.
 */
using System;
using System.Linq;
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Object that hold information about whether a configuration has been activated and/or modified
/// </summary>
public class ActivationResultInternal
{
    /// <summary>
    /// Whether the configuration is valid (no errors detected)
    /// </summary>
    public bool ValidCode;

    /// <summary>
    /// Whether the portfolio has modified
    /// </summary>
    public bool PortfolioModified;

    /// <summary>
    /// Whether the portfolio has been saved
    /// </summary>
    public bool PortfolioSaved;

    /// <summary>
    /// Whether the model has been activation or deactivated
    /// </summary>
    public KindInternal ActivationKind;

    /// <summary>
    /// What was activated or deactivated as an int of 0,1,2
    /// 0 = Activation, 1 = Deactivation, 2 = None 
    /// </summary>
    public enum KindInternal
    {
        Activation,
        Deactivation,
        None
    }

    /// <summary>
    /// Equal only for the exact same runtime type with all four fields matching; a subclass
    /// instance never equals a base instance.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;
        var other = (ActivationResultInternal)obj;
        return object.Equals(PortfolioModified, other.PortfolioModified) && object.Equals(ActivationKind, other.ActivationKind) && object.Equals(PortfolioSaved, other.PortfolioSaved) && object.Equals(ValidCode, other.ValidCode);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Worked example: ValidCode true (hash 1), the other flags false (0), kind None (2)
            // gives 1, then 397, then 157609, then 62570773 ^ 2 = 62570775; unchecked lets large
            // products wrap instead of throwing.
            var hashCode = ValidCode.GetHashCode();
            hashCode = (hashCode*397) ^ PortfolioModified.GetHashCode();
            hashCode = (hashCode*397) ^ PortfolioSaved.GetHashCode();
            hashCode = (hashCode*397) ^ (int) ActivationKind;
            return hashCode;
        }
    }

}

/// <summary>
/// Root of the tree: one model and release version, holding styles, each holding hardware
/// platforms, each holding variations and restrictions.
/// </summary>
public class InstrumentsTreeInternal
{
    public string InternalInstrumentModel;
    public Version ReleasePackageVersion;
    public StyleRelationsInternal[] AvailableStyles;

}

public class StyleRelationsInternal
{
    public string AudiologicalStyle;
    public string Style;

    public string StyleCategory;

    public HardwarePlatformRelationsInternal[] HardwarePlatforms;

}

public class HardwarePlatformRelationsInternal
{
    public string HardwarePlatform;
    public HipcVariationInternal[] AvailableVariations;
    public HipcRestrictionInternal[] Restrictions;
    public byte CofittabilityGroup;

}

public class HipcVariationInternal
{
    public string Variation;
    public string[] AvailableVariants;

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;
        var value = (HipcVariationInternal)obj;
        // Null and empty Variation match, and AvailableVariants match as multisets, so ["a","b"]
        // equals ["b","a"]; both arrays null also match, but only one null does not.
        return Comparers.StringsEqual(Variation, value.Variation)
            && Comparers.ArrayEquals(AvailableVariants, value.AvailableVariants);

    }
    /// <summary>
    /// The static object.Equals returns true for two nulls and false for one null before it calls
    /// the override, so these operators never dereference null.
    /// </summary>
    public static bool operator ==(HipcVariationInternal value1, HipcVariationInternal value2)
    {
        return Equals(value1, value2);
    }

    public static bool operator !=(HipcVariationInternal value1, HipcVariationInternal value2)
    {
        return !Equals(value1, value2);
    }
    public override string ToString()
    {
        return $"{Variation}: {string.Join(",", AvailableVariants)}";
    }

    /// <summary>
    /// Hash agrees with Equals: null or empty Variation hashes as 1, and variants are summed so
    /// their order has no effect, with null or empty variants adding 0.
    /// </summary>
    public override int GetHashCode() => unchecked(((string.IsNullOrEmpty(Variation) ? 1 : Variation.GetHashCode()) * 397) ^ (AvailableVariants?.Aggregate(0, (h, v) => unchecked(h + (string.IsNullOrEmpty(v) ? 0 : v.GetHashCode()))) ?? 0));

}

// Definition of illegal HIPC combinations
public class HipcRestrictionInternal
{
    public HipcVariantInternal[] IllegalCombination;

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;
        var value = (HipcRestrictionInternal)obj;
        // Entries are sorted by Variation and then compared pairwise with
        // HipcVariantInternal.Equals, so the order of the illegal combination does not matter.
        return Comparers.ArrayEquals(IllegalCombination, value.IllegalCombination, x => x.Variation);
    }
    public static bool operator ==(HipcRestrictionInternal value1, HipcRestrictionInternal value2)
    {
        return Equals(value1, value2);
    }

    public static bool operator !=(HipcRestrictionInternal value1, HipcRestrictionInternal value2)
    {
        return !Equals(value1, value2);
    }
    public override string ToString()
    {
        return $"{string.Join(",", IllegalCombination.Select(x => x.Variant))}";
    }
    /// <summary>
    /// Summing entry hashes keeps the result independent of order, matching Equals; null entries
    /// add 1.
    /// </summary>
    public override int GetHashCode() => IllegalCombination.Aggregate(0, (h, v) => unchecked(h + (v?.GetHashCode() ?? 1)));
}

public class HipcVariantInternal
{
    public string Variation;
    public string Variant;

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;
        var value = (HipcVariantInternal)obj;
        return Comparers.StringsEqual(Variation, value.Variation)
            && Comparers.StringsEqual(Variant, value.Variant);
    }
    public static bool operator ==(HipcVariantInternal value1, HipcVariantInternal value2)
    {
        return Equals(value1, value2);
    }

    public static bool operator !=(HipcVariantInternal value1, HipcVariantInternal value2)
    {
        return !Equals(value1, value2);
    }
    public override string ToString()
    {
        return $"{Variation}: {Variant}";
    }

    /// <summary>
    /// Only Variant is hashed, with null or empty giving 0; objects that are equal always share
    /// Variant, so the hash stays consistent.
    /// </summary>
    public override int GetHashCode() => string.IsNullOrEmpty(Variant) ? 0 : Variant.GetHashCode();

}

public class VersionedModelInternal
{
    public string InternalInstrumentFamily;
    public string InternalInstrumentModel;
    public Version ReleasePackageVersion;

    public override int GetHashCode()
    {
        unchecked
        {
            // InternalInstrumentFamily is left out of the hash; objects that differ only in family
            // collide, and Equals then tells them apart.
            int hashCode = InternalInstrumentModel?.GetHashCode() ?? 0;
            hashCode = (hashCode*397) ^ (ReleasePackageVersion?.GetHashCode() ?? 0);
            return hashCode;
        }
    }

    public override bool Equals(object obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;
        var other = (VersionedModelInternal)obj;
        // Strings are compared ordinally here, so null and empty are not treated as equal, unlike
        // the HIPC types.
        return string.Equals(InternalInstrumentModel, other.InternalInstrumentModel) && object.Equals(ReleasePackageVersion, other.ReleasePackageVersion) && string.Equals(InternalInstrumentFamily, other.InternalInstrumentFamily);
    }
    public static bool operator ==(VersionedModelInternal value1, VersionedModelInternal value2)
    {
        return Equals(value1, value2);
    }

    public static bool operator !=(VersionedModelInternal value1, VersionedModelInternal value2)
    {
        return !Equals(value1, value2);
    }

}
