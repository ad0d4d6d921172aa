/*
 * Value-equality key that pairs an integer value with an optional key, usable both as an equatable
 * element and as its own equality comparer for dictionaries and sets.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel {
    internal class RegionKey : IEquatable<RegionKey>, IGenericValueElement, IEqualityComparer<RegionKey> {
        public int Value {
            get; set;
        }
                            
        public int? Key {
            get; set;
        }

        public bool Equals(RegionKey other) {
            return Equals((object)other);
        }

        /// <summary>
        /// Both fields must match; a null Key only equals another null Key, and a null or
        /// non-RegionKey argument gives false.
        /// </summary>
        public override bool Equals(object obj) {
            return
                obj is RegionKey regionKey &&
                (Value == regionKey.Value) && Equals(Key, regionKey.Key);
        }

        /// <summary>
        /// Mixes Value and Key with a multiply-and-add step; a null Key contributes a hash of zero,
        /// so keys with the same Value and Key hash alike.
        /// </summary>
        public override int GetHashCode() {
            int hashCode = 1503915270;
            hashCode = hashCode * -1521134295 + Value.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<int?>.Default.GetHashCode(Key);
            return hashCode;
        }

        public override string ToString() {
            return $"Key: '{Key}', Value: {Value}";
        }

        public bool Equals(RegionKey x, RegionKey y) {
            if (x == null && y == null) {
                return true;
            }
            if (x == null && y != null) {
                return false;
            }
            if (x != null && y == null) {
                return false;
            }
            return x.Equals(y);
        }

        public int GetHashCode(RegionKey obj) {
            return obj.GetHashCode();
        }
    }
}
