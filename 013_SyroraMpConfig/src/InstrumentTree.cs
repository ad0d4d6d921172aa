namespace Syrora.MpConfig
{
    using System.Linq;

    /// <summary>
    /// Representation of instrument tree variations.
    /// </summary>
    public class InstrumentsTree
    {
        /// <summary>
        /// Interal instrument model name.
        /// </summary>
        public string InternalInstrumentModel;

        /// <summary>
        /// The release package version.
        /// </summary>
        public System.Version ReleasePackageVersion;

        /// <summary>
        /// Available styles for the combination of <see cref="InternalInstrumentModel"/> and <see cref="ReleasePackageVersion"/>
        /// </summary>
        public StyleRelations[] AvailableStyles;
    }

    /// <summary>
    /// Representation of style relations
    /// </summary>
    public class StyleRelations
    {
        /// <summary>
        /// Audiological style name.
        /// </summary>
        public string AudiologicalStyle;

        /// <summary>
        /// Style name
        /// </summary>
        public string Style;

        /// <summary>
        /// Style category
        /// </summary>
        public string StyleCategory;

        /// <summary>
        /// Hardware platform relations for the combination of <see cref="AudiologicalStyle"/> and <see cref="ReleasePackageVersion"/>
        /// </summary>
        public HardwarePlatformRelations[] HardwarePlatforms;
    }

    /// <summary>
    /// Representation of hardware platform relations.
    /// </summary>
    public class HardwarePlatformRelations
    {
        /// <summary>
        /// Harware platform name
        /// </summary>
        public string HardwarePlatform;

        /// <summary>
        /// HIPC available variations for the combination of <see cref="HardwarePlatform"/> and <see cref="ReleasePackageVersion"/>
        /// </summary>
        public HipcVariation[] AvailableVariations;

        /// <summary>
        /// Possible variation choices for hardware platform for the combination of <see cref="HardwarePlatform"/> and <see cref="ReleasePackageVersion"/>
        /// </summary>
        public HipcRestriction[] Restrictions;

        /// <summary>
        /// Co-fittability group for harware platform for the combination of <see cref="HardwarePlatform"/> and <see cref="ReleasePackageVersion"/>
        /// </summary>
        public byte CofittabilityGroup;
    }

    /// <summary>
    /// HIPC variation representation
    /// </summary>
    public class HipcVariation
    {
        /// <summary>
        ///  HIPC variation name
        /// </summary>
        public string Variation;

        /// <summary>
        ///  All available variant names for <see cref="Variation"/>
        /// </summary>
        public string[] AvailableVariants;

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

            var val = (HipcVariation)obj;
            // Empty and null variation names count as equal. The available variants are compared
            // without regard to order.
            return Comparers.StringsEqual(this.Variation, val.Variation) && Comparers.ArrayEquals(this.AvailableVariants, val.AvailableVariants);
        }

        /// <inheritdoc/>
        public static bool operator ==(HipcVariation value1, HipcVariation value2)
        {
            // object.Equals handles nulls first, so two nulls are equal and a single null is not.
            return object.Equals(value1, value2);
        }

        /// <inheritdoc/>
        public static bool operator !=(HipcVariation value1, HipcVariation value2)
        {
            return !object.Equals(value1, value2);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return this.Variation + ": " + string.Join(",", this.AvailableVariants);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // A missing or empty name contributes 1 instead of throwing. The variants are combined
            // without regard to order.
            var variantsHash = (this.AvailableVariants ?? new string[0]).Select(x => x ?? string.Empty).Distinct().Aggregate(0, (h, v) => h ^ v.GetHashCode());
            return ((string.IsNullOrEmpty(this.Variation) ? 1 : this.Variation.GetHashCode()) * 397) ^ variantsHash;
        }
    }

    /// <summary>
    /// HIPC restriction representation
    /// </summary>
    public class HipcRestriction
    {
        /// <summary>
        /// HIPC illegal combinations
        /// </summary>
        public HipcVariant[] IllegalCombination;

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

            var val = (HipcRestriction)obj;
            // The illegal variants are sorted by variation name before comparing, so listing order
            // does not matter.
            return Comparers.ArrayEquals(this.IllegalCombination, val.IllegalCombination, x => x.Variation);
        }

        /// <inheritdoc/>
        public static bool operator ==(HipcRestriction value1, HipcRestriction value2)
        {
            return object.Equals(value1, value2);
        }

        /// <inheritdoc/>
        public static bool operator !=(HipcRestriction value1, HipcRestriction value2)
        {
            return !object.Equals(value1, value2);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Join(",", this.IllegalCombination.Select(x => x.Variant));
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The variant names are combined without regard to order; null and empty names hash alike.
            return (this.IllegalCombination ?? new HipcVariant[0]).Select(x => x is null || string.IsNullOrEmpty(x.Variant) ? string.Empty : x.Variant).Distinct().Aggregate(0, (h, v) => h ^ v.GetHashCode());
        }
    }

    /// <summary>
    /// HIPC variant representation
    /// </summary>
    public class HipcVariant
    {
        /// <summary>
        ///  HIPC variation name
        /// </summary>
        public string Variation;

        /// <summary>
        /// HIPC variant name
        /// </summary>
        public string Variant;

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

            var val = (HipcVariant)obj;
            // Null and empty names count as equal, for both the variation and the variant.
            return Comparers.StringsEqual(this.Variation, val.Variation) && Comparers.StringsEqual(this.Variant, val.Variant);
        }

        /// <inheritdoc/>
        public static bool operator ==(HipcVariant value1, HipcVariant value2)
        {
            return object.Equals(value1, value2);
        }

        /// <inheritdoc/>
        public static bool operator !=(HipcVariant value1, HipcVariant value2)
        {
            return !object.Equals(value1, value2);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return this.Variation + ": " + this.Variant;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return this.Variant?.GetHashCode() ?? 0;
        }
    }
}
