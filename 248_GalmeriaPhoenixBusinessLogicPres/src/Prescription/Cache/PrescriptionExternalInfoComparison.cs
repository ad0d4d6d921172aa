/*
 * Gives value equality and a hash code for per-side PrescriptionExternalInfo, so two instances can
 * be compared as part of a cache key. Equality goes from Left and Right down to each side's
 * measured feedback limit (flag and value list) and volume control global settings (two strings
 * and two limits). Hashing visits the same fields in the same order. At every level, two nulls are
 * equal, a null never equals a non-null, and a null hashes to 0.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Cache
{
    public static class PrescriptionExternalInfoComparison
    {
        /// <summary>
        /// Reference comparison decides only when at least one argument is null; otherwise both
        /// Left and Right must match, and &amp;&amp; stops at the first side that does not.
        /// </summary>
        public static bool AreExternalInfosEqual(Sideable<PrescriptionExternalInfo> x, Sideable<PrescriptionExternalInfo> y)
        {
            if (x == null || y == null)
                return x == y;

            return AreEqual(x.Left, y.Left) && AreEqual(x.Right, y.Right);
        }

        public static int GetExternalInfoHashCode(Sideable<PrescriptionExternalInfo> x)
        {
            if (x == null)
                return 0;

            unchecked {
                // Multiply-add with 17 and 23; unchecked lets overflow wrap instead of throwing.
                // Example with both sides null: 17*23+0 = 391, then 391*23+0 = 8993, which differs
                // from the 0 returned for a null Sideable.
                var hashCode = 17;
                hashCode = hashCode * 23 + GetHashCode(x.Left);
                hashCode = hashCode * 23 + GetHashCode(x.Right);
                return hashCode;
            }
        }

        /// <summary>
        /// Only the measured feedback limit and the volume control global settings take part, so
        /// two infos that match on both are treated as equal.
        /// </summary>
        static bool AreEqual(PrescriptionExternalInfo x, PrescriptionExternalInfo y)
        {
            if (x == null || y == null)
                return x == y;

            return AreEqual(x.MeasuredFeedbackLimit, y.MeasuredFeedbackLimit) &&
                AreEqual(x.VolumeControlGlobal, y.VolumeControlGlobal);
        }

        static bool AreEqual(MeasuredFeedbackLimit x, MeasuredFeedbackLimit y)
        {
            if (x == null || y == null)
                return x == y;

            return x.IsMeasured == y.IsMeasured && AreEqual(x.FeedbackLimit, y.FeedbackLimit);
        }

        static bool AreEqual(IReadOnlyCollection<double> x, IReadOnlyCollection<double> y)
        {
            // Uses object.Equals instead of ==, with the same result: two null collections match
            // and one null does not.
            if (x == null || y == null)
                return Equals(x, y);

            // Counts are compared first because Zip stops at the shorter sequence and would
            // otherwise hide extra trailing values. Example: [1,2] vs [1,2,3] fails on Count, and
            // [1,2] vs [2,1] fails on order. == also makes NaN unequal to NaN.
            return x.Count == y.Count && x.Zip(y, (a, b) => a == b).All(v => v);
        }

        static bool AreEqual(VolumeControlGlobal x, VolumeControlGlobal y)
        {
            if (x == null || y == null)
                return x == y;

            // Static string.Equals compares ordinally and treats two null strings as equal; the
            // two limits are compared with ==.
            return string.Equals(x.ReserveGain, y.ReserveGain) &&
                string.Equals(x.ReserveGainType, y.ReserveGainType) &&
                x.VolumeControlMaxLimitHCP == y.VolumeControlMaxLimitHCP &&
                x.VolumeControlMinLimitHCP == y.VolumeControlMinLimitHCP;
        }

        static int GetHashCode(PrescriptionExternalInfo x)
        {
            if (x == null)
                return 0;

            unchecked {
                var hashCode = 17;
                hashCode = hashCode * 23 + GetHashCode(x.MeasuredFeedbackLimit);
                hashCode = hashCode * 23 + GetHashCode(x.VolumeControlGlobal);
                return hashCode;
            }
        }

        static int GetHashCode(MeasuredFeedbackLimit x)
        {
            if (x == null)
                return 0;

            unchecked {
                var hashCode = 17;
                hashCode = hashCode * 23 + x.IsMeasured.GetHashCode();
                hashCode = hashCode * 23 + GetHashCode(x.FeedbackLimit);
                return hashCode;
            }
        }

        static int GetHashCode(IReadOnlyCollection<double> x)
        {
            if (x == null)
                return 0;

            unchecked {
                var hashCode = 17;
                // Order-sensitive like the comparison: an empty collection hashes to 17 while null
                // hashes to 0, and equality also treats empty and null as different.
                foreach (var t in x)
                {
                    hashCode = hashCode * 23 + t.GetHashCode();
                }

                return hashCode;
            }
        }

        static int GetHashCode(VolumeControlGlobal x)
        {
            if (x == null)
                return 0;

            unchecked {
                var hashCode = 17;
                hashCode = hashCode * 23 + GetHashCode(x.ReserveGain);
                hashCode = hashCode * 23 + GetHashCode(x.ReserveGainType);
                hashCode = hashCode * 23 + x.VolumeControlMaxLimitHCP.GetHashCode();
                hashCode = hashCode * 23 + x.VolumeControlMinLimitHCP.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Null-safe wrapper for the string fields; on runtimes with randomized string hashing the
        /// value can change between processes, so these hashes should not be stored.
        /// </summary>
        static int GetHashCode(string x)
        {
            if (x == null)
                return 0;

            return x.GetHashCode();
        }
    }
}
