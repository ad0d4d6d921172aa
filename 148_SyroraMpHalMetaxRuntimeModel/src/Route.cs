using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel {

    /// <summary>
    /// A byte array that represent a routing tableitem. Use the <see cref="Equals(Route)"/> method to check
    /// that value is equal.
    /// </summary>
    public readonly struct Route : IEquatable<Route>, IComparable<Route>, IEnumerable<byte> {
        /// <summary>
        /// This is null for default(Route) and for a route built from an empty string. Members then
        /// report length 0 and an empty hex string, yet Equals tells a null route apart from a
        /// zero-length array.
        /// </summary>
        private readonly byte[] routeBytes;

        private byte[] Value {
            get => routeBytes;
        }

        public int Length {
            get => Value != null ? Value.Length : 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Route"/> struct.
        /// </summary>
        /// <param name="route">Bytes</param>
        public Route(params byte[] route) {
            // Copies the input so later changes to the caller's array do not alter the route.
            routeBytes = route.ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Route"/> struct.
        /// </summary>
        /// <param name="route">Route address as string</param>
        public Route(string route) {
            // There are two hex characters per byte, so an odd length throws; "0A1F" gives {0x0A,
            // 0x1F}.
            if (route.Length % 2 != 0) {
                throw new InvalidOperationException("Invalid route length");
            }

            if (route.Length> 0) {
                routeBytes = new byte[route.Length / 2];
                for (int i = 0; i < routeBytes.Length; i++) {
                    // Offset i + i is the start of byte i's character pair. A non-hex pair makes
                    // Convert.ToByte throw FormatException.
                    routeBytes[i] = Convert.ToByte(route.Substring(i + i, 2), 16);
                }
            }
        }

        /// <summary>
        /// Compairs two routes
        /// </summary>
        /// <param name="other">A route</param>
        /// <returns>True or False</returns>
        public bool Equals(Route other) {
            if (Value == null && other.Value != null) {
                return false;
            }
            if (Value != null && other.Value == null) {
                return false;
            }
            if (Value == null && other.Value == null) {
                return true;
            }
            // Lengths are checked before the loop, so it never reads past either array.
            if (Length != other.Length) {
                return false;
            }
            for (int i = 0; i < Length; i++) {
                if (Value[i] != other.Value[i]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compairs two routes
        /// </summary>
        /// <returns>True or False</returns>
        public override bool Equals(object obj) {
            if (obj is not Route route) {
                return false;
            }
            return Equals(route);
        }

        /// <summary>
        /// Equal to operator
        /// </summary>
        public static bool operator ==(Route left, Route right) {
            return left.Equals(right);
        }

        /// <summary>
        /// Not equal to operator
        /// </summary>
        public static bool operator !=(Route left, Route right) {
            return !(left == right);
        }

        public int CompareTo(Route other) {
            if (Equals(other)) {
                return 0;
            }
            // A shorter route sorts before a longer one: 2 bytes against 3 gives -1.
            if (Length != other.Length) {
                return Length - other.Length;
            }
            for (int i = 0; i < Length; i++) {
                if (Value[i] != other.Value[i]) {
                    return Value[i].CompareTo(other.Value[i]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Get hash code
        /// </summary>
        /// <returns>A hash code</returns>
        public override int GetHashCode() {
            // Hashes every byte so that routes Equals accepts hash alike. A null route hashes to
            // 0.
            if (Value == null) {
                return 0;
            }
            var hash = new HashCode();
            foreach (var b in Value) {
                hash.Add(b);
            }
            return hash.ToHashCode();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public IEnumerator<byte> GetEnumerator() {
            if (Value == null) {
                return Enumerable.Empty<byte>().GetEnumerator();
            }
            return ((IEnumerable<byte>)Value).GetEnumerator();
        }

        /// <summary>
        /// Get route as string
        /// </summary>
        /// <returns>Route bytes as hex string</returns>
        public override string ToString() {
            if (Value == null) {
                return "";
            }
            // Writes uppercase two-digit hex in invariant culture, the same form the string
            // constructor parses: {0x0A, 0x1F} prints "0A1F".
            return string.Join("", Value.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Compairs two routes
        /// </summary>
        public static bool operator <(Route left, Route right) =>
            left.CompareTo(right) < 0;

        /// <summary>
        /// Compairs two routes
        /// </summary>
        public static bool operator >(Route left, Route right) =>
            left.CompareTo(right) > 0;

        /// <summary>
        /// Compairs two routes
        /// </summary>
        public static bool operator <=(Route left, Route right) =>
            left.CompareTo(right) <= 0;

        /// <summary>
        /// Compairs two routes
        /// </summary>
        public static bool operator >=(Route left, Route right) =>
            left.CompareTo(right) >= 0;
    }
}
