namespace Syrora.MpHal.HearingInstrumentCore.Caching
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Key to look up prodreg in <see cref="ConcurrentCache{TKey,TValue}"/> Prodreg store in HearingInstrumentModelCore,
    /// where only generic model hiids are relevant
    /// </summary>
    public sealed class ProdRegsMapKey : IEquatable<ProdRegsMapKey>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProdRegsMapKey"/> class.
        /// </summary>
        public ProdRegsMapKey(
            IReadOnlyDictionary<string, object> hiidProperties,
            Version prodRegsVersion)
        {
            // The dictionary is kept by reference. Changing it after the key is cached changes
            // this key's equality and hash.
            this.HiidProperties = hiidProperties;
            this.ProdRegsVersion = prodRegsVersion;
        }

        /// <summary>
        /// Gets hiid properties containing keys such as EsplatformTargetUid and ReleasePackageVersion
        /// </summary>
        public IReadOnlyDictionary<string, object> HiidProperties { get; }

        /// <summary>
        /// Gets the version of the prod reg in the prodreg blob
        /// </summary>
        public Version ProdRegsVersion { get; }

        /// <inheritdoc />
        public bool Equals(ProdRegsMapKey other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Version operators compare by value and are null-safe.
            if (this.ProdRegsVersion != other.ProdRegsVersion)
            {
                return false;
            }

            // Once the versions match, the same dictionary instance, or both null, settles
            // equality.
            if (ReferenceEquals(this.HiidProperties, other.HiidProperties))
            {
                return true;
            }

            if (this.HiidProperties == null || other.HiidProperties == null)
            {
                return false;
            }

            // Only these two hiid properties are compared; the rest of the dictionary is ignored.
            if (!EqualsProperty("HIID.PlatformVersionInfo.ReleasePackageVersion", this.HiidProperties, other.HiidProperties))
            {
                return false;
            }

            if (!EqualsProperty(
                    "HIID.EIMProductModelKey.InternalInstrumentModel",
                    this.HiidProperties,
                    other.HiidProperties))
            {
                return false;
            }

            // All keys in EIM generic model Hiid required for ProdReg look up are verified for equality
            return true;
        }

        private static bool EqualsProperty(
            string propertyName,
            IReadOnlyDictionary<string, object> propertiesX,
            IReadOnlyDictionary<string, object> propertiesY)
        {
            // A missing key and a stored null both read as null and count as equal.
            propertiesX.TryGetValue(propertyName, out var valueX);
            propertiesY.TryGetValue(propertyName, out var valueY);
            if (valueX == null)
            {
                if (valueY == null)
                {
                    return true;
                }

                return false;
            }

            // Uses the boxed value's Equals, so the types must match: a boxed int never equals a
            // boxed uint of the same number.
            return valueX.Equals(valueY);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((ProdRegsMapKey)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // ProdRegsVersion is not hashed. Keys that differ only in it share a bucket and are
            // told apart by Equals.
            this.HiidProperties.TryGetValue("HIID.PlatformVersionInfo.ReleasePackageVersion", out var version);
            this.HiidProperties.TryGetValue("HIID.EIMProductModelKey.InternalInstrumentModel", out var internalInstrumentModel);
            return version?.GetHashCode() ?? 0 ^ internalInstrumentModel?.GetHashCode() ?? 0;
        }
    }
}
