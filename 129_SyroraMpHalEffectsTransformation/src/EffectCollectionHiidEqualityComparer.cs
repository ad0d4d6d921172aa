/*
 * Compares HIID property dictionaries by three keys only: the release package version and two uint
 * model and configuration properties. All other entries are ignored. A key missing from both
 * dictionaries counts as equal, while a key present in only one makes them differ.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    internal class EffectCollectionHiidEqualityComparer : IEqualityComparer<IReadOnlyDictionary<string, object>>
    {
        /// <inheritdoc />
        public bool Equals(IReadOnlyDictionary<string, object> x, IReadOnlyDictionary<string, object> y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (!EqualsVersionProperty("HIID.PlatformVersionInfo.ReleasePackageVersion", x, y))
            {
                return false;
            }

            if (!EqualsUIntProperty("HIID.EIMProductModelKey.InternalInstrumentModel", x, y))
            {
                return false;
            }

            if (!EqualsUIntProperty("HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration", x, y))
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public int GetHashCode(IReadOnlyDictionary<string, object> obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // The hash uses only the entry count, so all dictionaries of the same size share a
            // bucket and Equals decides.
            return obj.Count.GetHashCode();
        }

        private static bool EqualsVersionProperty(string propertyName, IReadOnlyDictionary<string, object> propertiesX, IReadOnlyDictionary<string, object> propertiesY)
        {
            Version vX = null;
            Version vY = null;
            if (propertiesX.ContainsKey(propertyName))
            {
                // The cast throws InvalidCastException if the stored value is not a Version.
                vX = (Version)propertiesX[propertyName];
            }

            if (propertiesY.ContainsKey(propertyName))
            {
                vY = (Version)propertiesY[propertyName];
            }

            // Version overloads ==, so two separate instances with the same components compare
            // equal, and null equals only null.
            return vX == vY;
        }

        private static bool EqualsUIntProperty(string propertyName, IReadOnlyDictionary<string, object> propertiesX, IReadOnlyDictionary<string, object> propertiesY)
        {
            uint? vX = null;
            uint? vY = null;
            if (propertiesX.ContainsKey(propertyName))
            {
                // Unboxing requires a boxed uint exactly; a boxed int or long throws
                // InvalidCastException.
                vX = (uint)propertiesX[propertyName];
            }

            if (propertiesY.ContainsKey(propertyName))
            {
                vY = (uint)propertiesY[propertyName];
            }

            return vX == vY;
        }
    }
}
