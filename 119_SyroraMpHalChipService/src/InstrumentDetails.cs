/*
 * Describes a detected instrument for data-contract transfer and gives it value equality. Equals
 * compares only the HIID data, the platform target uid and the bonded and muted flags, while the
 * hash code uses only the HIID serial number. HIID properties are compared key by key through
 * nested comparers that dispatch on each value's runtime type, using a tolerance for doubles and
 * element-wise checks for arrays and jagged arrays.
 */
using Syrora.MpHal.HearingInstrumentContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// These KnownType entries let values held as object, such as those in DetectInformation, be
    /// serialized as the listed concrete types.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DateTime))]
    [KnownType(typeof(Version))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(uint))]
    [KnownType(typeof(int))]
    [KnownType(typeof(string))]
    [KnownType(typeof(bool))]
    [KnownType(typeof(Dictionary<string, object>))]
    [KnownType(typeof(System.Collections.ObjectModel.ReadOnlyDictionary<string, object>))]
    public class InstrumentDetails : IEquatable<InstrumentDetails>
    {
        /// <summary>
        /// Is the instrument bonded (paired).
        /// </summary>
        [DataMember]
        public bool IsBonded { get; set; }

        /// <summary>
        /// Is the instrument muted.
        /// </summary>
        [DataMember]
        public bool IsInstrumentMuted { get; set; }

        /// <summary>
        /// Gets the ES platform target uid.
        /// </summary>
        [DataMember]
        public int EsPlatformTargetUid { get; set; }
        
        /// <summary>
        /// HI Instrument Database (HIID)
        /// </summary>
        [DataMember]
        public HiidData HiidData { get; set; }

        /// <summary>
        /// HIID containing unit conversions.
        /// </summary>
        [DataMember]
        public IReadOnlyDictionary<string, object> DetectInformation { get; set; }
        
        /// <summary>
        /// If true the client uses WFU logic to determine how the communication with the instrument must be established.
        /// </summary>
        [DataMember]
        public bool IsWfuInstrument { get; set; }

        /// <summary>
        /// This property has no DataMember attribute, so data-contract serialization skips it and
        /// it is null after deserialization; Equals ignores it too.
        /// </summary>
        public string ExecutingApplicationId { get; set; }

        /// <summary>
        /// A null other yields false: the HiidData check can pass, but object.Equals of the boxed
        /// target uid against null fails. DetectInformation, IsWfuInstrument and
        /// ExecutingApplicationId take no part in the comparison.
        /// </summary>
        public bool Equals(InstrumentDetails other)
        {
            return HiidDataEquals(other?.HiidData) &&
                   Equals(EsPlatformTargetUid, other?.EsPlatformTargetUid) &&
                   Equals(IsBonded, other?.IsBonded) &&
                   Equals(IsInstrumentMuted, other?.IsInstrumentMuted);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type match keeps a subclass instance from comparing equal to a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((InstrumentDetails)obj);
        }

        public override int GetHashCode()
        {
            // Objects without HIID data or without a string serial number all hash to 0. This
            // stays consistent with Equals, because equal objects have equal property sets and so
            // share the same serial number.
            object serialNumber = null;
            HiidData?.Properties?.TryGetValue("HIID.SerialNumbers.serial_number", out serialNumber);
            return (serialNumber as string)?.GetHashCode() ?? 0;
        }

        protected bool HiidDataEquals(HiidData otherHiidData)
        {
            // This check covers the same instance and the case where both sides are null.
            if (HiidData == otherHiidData) return true;
            if (HiidData == null || otherHiidData == null) return false;
            if (HiidData.Version != otherHiidData.Version) return false;
            if (HiidData.Properties == null && otherHiidData.Properties == null) return true;
            if (HiidData.Properties == null || otherHiidData.Properties == null) return false;
            // Differing counts end the comparison early. Otherwise both sides are sorted by key so
            // dictionary enumeration order does not matter; for example, {b:2, a:1} and {a:1, b:2}
            // both become a, b before the pairwise compare.
            if (HiidData.Properties.Count != otherHiidData.Properties.Count) return false;
            var self = HiidData.Properties.OrderBy(kvp => kvp.Key);
            var other = otherHiidData.Properties.OrderBy(kvp => kvp.Key);
            return self.SequenceEqual(other, new PropertyComparer());
        }

        private class PropertyComparer : IEqualityComparer<KeyValuePair<string, object>>
        {
            public bool Equals(KeyValuePair<string, object> x, KeyValuePair<string, object> y)
            {
                // Values must share the exact runtime type, so an int 1 never equals a uint 1 or a
                // double 1.0. Two null values count as equal.
                if (x.Key != y.Key)
                    return false;
                if (x.Value?.GetType() != y.Value?.GetType())
                    return false;
                if (x.Value == null)
                    return true;

                // The comparison dispatches on the value's runtime type, and any type not listed
                // here, such as a nested dictionary, ends in ArgumentException.
                switch (x.Value)
                {
                    case string xs:
                        return xs == (string)y.Value;
                    case string[] xsv:
                        return new VectorComparer<string>().Equals(xsv, (string[])y.Value);
                    case Version v:
                        return v == (Version)y.Value;
                    case bool b:
                        return b == (bool?)y.Value;
                    case int b:
                        return b == (int?)y.Value;
                    case uint b:
                        return b == (uint?)y.Value;
                    case DateTime d:
                        return d == ((DateTime?)y.Value);
                    case double d:
                        // Doubles are compared within the tolerance of DoubleComparer rather than
                        // exactly.
                        return y.Value != null && new DoubleComparer().Equals(d, (double)y.Value);
                    case double[] xd:
                        return new VectorComparer<double>().Equals(xd, (double[])y.Value);
                    case double[][] xdd:
                        return new MatrixComparer<double>().Equals(xdd, (double[][])y.Value);
                    case int[] xsA:
                        return new VectorComparer<int>().Equals(xsA, (int[])y.Value);
                    case int[][] xsAA:
                        return new MatrixComparer<int>().Equals(xsAA, (int[][])y.Value);
                    case KeyValuePair<string, object> kvp:
                        return y.Value != null && kvp.Equals((KeyValuePair<string, object>)y.Value);
                }
                throw new ArgumentException("This type of Property is not supported. Type = " + x.GetType().FullName);
            }

            /// <summary>
            /// Hashing by key alone stays consistent with Equals, which requires equal keys.
            /// </summary>
            public int GetHashCode(KeyValuePair<string, object> obj)
            {
                return obj.Key.GetHashCode();
            }
        }

        private class VectorComparer<T> : IEqualityComparer<T[]>
        {
            public bool Equals(T[] x, T[] y)
            {
                // Elements are compared in order using the default equality of T, and arrays of
                // different lengths are unequal.
                if (x == y)
                    return true;
                if (x == null || y == null)
                    return false;
                return x.SequenceEqual(y);
            }

            public int GetHashCode(T[] obj)
            {
                if (obj == null)
                    return 0;
                return obj.Length.GetHashCode();
            }
        }

        private class MatrixComparer<T> : IEqualityComparer<T[][]>
        {
            public bool Equals(T[][] x, T[][] y)
            {
                if (x == y)
                    return true;
                if (x == null || y == null)
                    return false;
                // Rows are compared in order with VectorComparer, so a null row equals only
                // another null row.
                return x.SequenceEqual(y, new VectorComparer<T>());
            }

            public int GetHashCode(T[][] obj)
            {
                // The Rank of a jagged array is always 1, so this hash varies only with the outer
                // length.
                return (obj?.Length.GetHashCode() ?? 0) ^ (obj?.Rank.GetHashCode() ?? 0);
            }
        }

        private class DoubleComparer : IEqualityComparer<double>
        {
            private const int DefaultFractionalDigits = 10;
            private readonly double tolerance;

            public DoubleComparer()
            {
                // The tolerance is 10^-10. For example, 0.1 + 0.2 against 0.3 differs by about
                // 5.6e-17 and counts as equal, while 1.0 against 1.000000001 differs by 1e-9 and
                // does not.
                tolerance = 1.0 / Math.Pow(10, DefaultFractionalDigits);
            }

            public bool Equals(double x, double y)
            {
                // The test is a strict less-than. A NaN on either side makes the difference NaN,
                // so NaN never equals anything, itself included.
                return Math.Abs(x - y) < tolerance;
            }

            public int GetHashCode(double obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
