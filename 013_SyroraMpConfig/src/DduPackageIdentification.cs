namespace Syrora.MpConfig;

/// <summary>
/// Abstract base class for the types uniquely identifying a DDU driver package. Is used when identifying available driver packages and specific driver package exists.
/// </summary>
public abstract class DduPackageIdentification
{
    /// <summary>
    /// Category specified for the driver package
    /// </summary>
    public PackageCategory PackageCategory { get; set; }

    /// <summary>
    /// Version specified for the driver package
    /// </summary>
    public System.Version PackageVersion { get; set; }

    /// <summary>
    /// Signing key identifier specified for the driver package
    /// </summary>
    public byte SigningKeyId { get; set; }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
        // Requiring the exact runtime type means a base instance and a derived instance are never
        // equal, even if the shared fields match.
        if (obj is null || GetType() != obj.GetType())
        {
            return false;
        }

        var p = (DduPackageIdentification)obj;
        // Version equality compares the components. Two null versions count as equal.
        return PackageVersion == p.PackageVersion && PackageCategory == p.PackageCategory && SigningKeyId == p.SigningKeyId;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        var hash = 17;
        // A null version adds 0, so the hash stays defined for partially filled identifications.
        hash = hash * 23 + (PackageVersion?.GetHashCode() ?? 0);
        hash = hash * 23 + PackageCategory.GetHashCode();
        hash = hash * 23 + SigningKeyId.GetHashCode();
        return hash;
    }
}

/// <summary>
/// Derived class for the Speaker no
/// </summary>
public class SpoNoPackageIdentification : DduPackageIdentification
{
    /// <summary>
    /// The speaker type
    /// </summary>
    public string SpeakerType { get; set; }

    /// <summary>
    /// The language
    /// </summary>
    public string Language { get; set; }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
        if (obj is null || GetType() != obj.GetType())
        {
            return false;
        }

        var p = (SpoNoPackageIdentification)obj;
        // base.Equals repeats the type check and adds the category, version and signing key, so
        // every identifying field takes part.
        return SpeakerType == p.SpeakerType && Language == p.Language && base.Equals(obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        var hash = 17;
        // The base hash goes in first, so the derived hash covers the same fields that Equals
        // compares.
        hash = (hash * 23) + base.GetHashCode();
        hash = (hash * 23) + (SpeakerType?.GetHashCode() ?? 0);
        hash = (hash * 23) + (Language?.GetHashCode() ?? 0);
        return hash;
    }
}
