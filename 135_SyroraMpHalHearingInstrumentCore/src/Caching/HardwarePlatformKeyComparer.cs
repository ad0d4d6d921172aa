namespace Syrora.MpHal.HearingInstrumentCore.Caching
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// <see cref="IEqualityComparer{T}"/> comparer for comparing a <see cref="IReadOnlyDictionary{TKey,TValue}"/> of hiid properties.
    /// <remarks>As hiid properties are case sensitive, a case sensitive dictionary is required.</remarks>
    /// </summary>
    public class HardwarePlatformKeyComparer : IEqualityComparer<IReadOnlyDictionary<string, object>>
    {
        /// <summary>
        /// Each present property adds its own hash times 23; a missing property adds 0.
        /// </summary>
        private const int HASH_PRIME = 23;

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="propertiesX">The first object of type <see cref="IReadOnlyDictionary{TKey,TValue}"/> to compare.</param>
        /// <param name="propertiesY">The second object of type <see cref="IReadOnlyDictionary{TKey,TValue}"/> to compare.</param>
        /// <returns>
        /// true if the specified objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(
            IReadOnlyDictionary<string, object> propertiesX,
            IReadOnlyDictionary<string, object> propertiesY)
        {
            // The same reference, including both null, counts as equal.
            if (ReferenceEquals(propertiesX, propertiesY))
            {
                return true;
            }

            if (propertiesX is null || propertiesY is null)
            {
                return false;
            }

            // Three properties decide equality: release package version, generic model and
            // hardware platform configuration. GetHashCode must keep hashing exactly these, or
            // equal keys could land in different buckets.
            var releasePackageVersionEqual = EqualsVersionProperty(
                "HIID.PlatformVersionInfo.ReleasePackageVersion",
                propertiesX,
                propertiesY);

            if (!releasePackageVersionEqual)
            {
                return false;
            }

            // A property absent from both sides reads as null on both and compares equal.
            var instrumentModelEqual = EqualsUIntProperty(
                "HIID.EIMGenericModelKey.GenericModel",
                propertiesX,
                propertiesY);
            if (!instrumentModelEqual)
            {
                return false;
            }

            // This third property is what separates this comparer from GenericModelKeyComparer;
            // the first two checks match it.
            var platformConfigurationEqual = EqualsUIntProperty(
                 "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration",
                 propertiesX,
                 propertiesY);
            if (!platformConfigurationEqual)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="properties">The <see cref="IReadOnlyDictionary{TKey,TValue}"/> for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(
            IReadOnlyDictionary<string, object> properties)
        {
            int hashCode = 0;
            // Example: with only the generic model present as 5, the hash is 5*23 = 115; the other
            // two properties add 0.
            hashCode = hashCode + (GetVersionValue(
                                   "HIID.PlatformVersionInfo.ReleasePackageVersion",
                                   properties)
                              ?.GetHashCode()
                       * HASH_PRIME
                       ?? 0);

            hashCode = hashCode + (GetUIntValue(
                                   "HIID.EIMGenericModelKey.GenericModel",
                                   properties)
                               ?.GetHashCode()
                       * HASH_PRIME
                       ?? 0);

            hashCode = hashCode + (GetUIntValue(
                                   "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration",
                                   properties)
                               ?.GetHashCode()
                       * HASH_PRIME
                       ?? 0);

            return hashCode;
        }

        /// <summary>
        /// Checks if values are equal by property of type <see cref="Version"/>
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertiesX"></param>
        /// <param name="propertiesY"></param>
        /// <returns>true if the specified objects are equal; otherwise, false.</returns>
        private static bool EqualsVersionProperty(
            string propertyName,
            IReadOnlyDictionary<string, object> propertiesX,
            IReadOnlyDictionary<string, object> propertiesY)
        {
            var versionX = GetVersionValue(propertyName, propertiesX);
            var versionY = GetVersionValue(propertyName, propertiesY);

            return versionX == versionY;
        }

        /// <summary>
        /// Gets the value from property with specified name, else null.
        /// </summary>
        /// <param name="propertyName">The name of the property to fetch.</param>
        /// <param name="propertiesX">The collection of properties</param>
        /// <returns>The value of the property or null.</returns>
        private static Version GetVersionValue(
            string propertyName,
            IReadOnlyDictionary<string, object> propertiesX)
        {
            if (propertiesX.TryGetValue(propertyName, out var x))
            {
                // Throws InvalidCastException when the stored value is not a Version; a stored
                // null returns null.
                return (Version)x;
            }

            return default;
        }

        /// <summary>
        /// Checks if values are equal by property of type <see cref="uint"/>
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertiesX"></param>
        /// <param name="propertiesY"></param>
        /// <returns>true if the specified objects are equal; otherwise, false.</returns>
        private static bool EqualsUIntProperty(
            string propertyName,
            IReadOnlyDictionary<string, object> propertiesX,
            IReadOnlyDictionary<string, object> propertiesY)
        {
            var uintX = GetUIntValue(propertyName, propertiesX);
            var uintY = GetUIntValue(propertyName, propertiesY);

            return uintX == uintY;
        }

        /// <summary>
        /// Gets the value from property with specified name, else null.
        /// </summary>
        /// <param name="propertyName">The name of the property to fetch.</param>
        /// <param name="propertiesX">The collection of properties</param>
        /// <returns>The value of the property or null.</returns>
        private static uint? GetUIntValue(
            string propertyName,
            IReadOnlyDictionary<string, object> propertiesX)
        {
            if (propertiesX.TryGetValue(propertyName, out var x))
            {
                // Unboxing needs exactly a boxed uint. A boxed int or long throws
                // InvalidCastException, unlike GenericModelKeyComparer, which converts with
                // Convert.ToUInt32. A stored null throws NullReferenceException.
                return (uint)x;
            }

            return default;
        }
    }
}
