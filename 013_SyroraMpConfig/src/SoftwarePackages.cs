namespace Syrora.MpConfig
{
    using System.Linq;

    /// <summary>
    /// Represents a style.
    /// </summary>
    public class Style
    {
        /// <summary>
        /// Style internal Id (Deprecated).
        /// </summary>
        public string Id;

        /// <summary>
        /// Style UId.
        /// </summary>
        public string Uid;
    }

    /// <summary>
    /// Represents a hearing instrument HIPC Variant.
    /// </summary>
    public class Variant
    {
        /// <summary>
        /// Gets or sets variant name.
        /// </summary>
        /// <value>
        /// The variant name.
        /// </value>
        public string Variation;

        /// <summary>
        /// Gets or sets the variant identifier.
        /// </summary>
        /// <value>
        /// The variant identifier.
        /// </value>
        public string VariantId;

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var s = (Variant)obj;
            // Strings are compared ordinally. Two nulls are equal.
            return this.Variation == s.Variation && this.VariantId == s.VariantId;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hash = this.VariantId?.GetHashCode() ?? 0;
            return (hash * 397) ^ (this.Variation?.GetHashCode() ?? 0);
        }
    }

    /// <summary>
    /// Represents a hearing instrument HIPC variation
    /// </summary>
    public class Variation
    {
        /// <summary>
        /// Gets or sets the variation identifier.
        /// </summary>
        /// <value>
        /// The variation identifier.
        /// </value>
        public string VariationId;

        /// <summary>
        /// Gets or sets the available variants identifiers.
        /// </summary>
        /// <value>
        /// The available variants identifiers.
        /// </value>
        public string[] AvailableVariants;

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var s = (Variation)obj;
            // The variant arrays are compared in order, so ["L","R"] differs from ["R","L"].
            return this.VariationId == s.VariationId && this.AvailableVariants.SequenceEqual(s.AvailableVariants);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hash = this.VariationId.GetHashCode();
            return (hash * 397) ^ (this.AvailableVariants?.Aggregate(0, (h, v) => (h * 31) ^ (v?.GetHashCode() ?? 0)) ?? 0);
        }
    }

    /// <summary>
    /// Version model
    /// </summary>
    public class VersionedModel
    {
        /// <summary>
        /// Representation for the instrument family used in IP1.0
        /// </summary>
        public string InternalInstrumentFamily;

        /// <summary>
        /// Representation of the hearing instrument model for a specific release version.
        /// </summary>
        public string InternalInstrumentModel;

        /// <summary>
        /// Representation of software internal release version.
        /// </summary>
        public System.Version ReleasePackageVersion;

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The family is left out of the hash. Equal models still hash alike, because Equals
            // also requires the model and version to match.
            return ((InternalInstrumentModel?.GetHashCode() ?? 0) * 397) ^ (ReleasePackageVersion?.GetHashCode() ?? 0);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            var val = (VersionedModel)obj;
            // Unlike the HIPC types, an empty string and null are different here.
            return string.Equals(this.InternalInstrumentModel, val.InternalInstrumentModel)
                   && object.Equals(this.ReleasePackageVersion, val.ReleasePackageVersion)
                   && string.Equals(this.InternalInstrumentFamily, val.InternalInstrumentFamily);
        }

        /// <inheritdoc/>
        public static bool operator ==(VersionedModel value1, VersionedModel value2)
        {
            return object.Equals(value1, value2);
        }

        /// <inheritdoc/>
        public static bool operator !=(VersionedModel value1, VersionedModel value2)
        {
            return !object.Equals(value1, value2);
        }
    }
}
