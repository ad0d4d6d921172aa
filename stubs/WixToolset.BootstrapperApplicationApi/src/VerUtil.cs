// Stand-in for WixToolset.BootstrapperApplicationApi: version string comparison.
using System;

namespace WixToolset.BootstrapperApplicationApi
{
    public static class VerUtil
    {
        /// <summary>
        /// Compares dotted versions part by part (a leading v is ignored, missing parts count as 0, numeric
        /// parts by value, others ordinally): -1, 0 or 1. With allowNull a null version is lower than any
        /// other; without it a null version throws.
        /// </summary>
        public static int CompareStringVersions(string version1, string version2, bool allowNull)
        {
            if (version1 == null || version2 == null)
            {
                if (!allowNull) throw new ArgumentNullException(version1 == null ? nameof(version1) : nameof(version2));
                return version1 == null ? (version2 == null ? 0 : -1) : 1;
            }

            var parts1 = version1.TrimStart('v', 'V').Split('.');
            var parts2 = version2.TrimStart('v', 'V').Split('.');
            for (int i = 0; i < Math.Max(parts1.Length, parts2.Length); i++)
            {
                var a = i < parts1.Length ? parts1[i] : "0";
                var b = i < parts2.Length ? parts2[i] : "0";
                int result = uint.TryParse(a, out var na) && uint.TryParse(b, out var nb) ? na.CompareTo(nb) : string.CompareOrdinal(a, b);
                if (result != 0) return Math.Sign(result);
            }

            return 0;
        }
    }
}
