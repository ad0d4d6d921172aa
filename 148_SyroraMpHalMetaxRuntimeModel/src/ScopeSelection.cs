/*
 * Value type holding a chosen scope type and record key. Equality compares both fields, with the
 * record compared as an ordinal string, and the hash combines the same two fields.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Structure to hold user selection of scope. 
    /// </summary>
    public struct ScopeSelection : IEquatable<ScopeSelection>
    {
        /// <summary>
        /// The selected scope type.
        /// </summary>
        public ScopeTypes Scope { get; set; }

        /// <summary>
        /// The record key that identifies the scope record.
        /// </summary>
        public string Record { get; set; }

        public bool Equals(ScopeSelection other)
        {
            // Two selections with null records count as equal, and string.Equals compares records
            // case-sensitively.
            return object.Equals(this.Scope, other.Scope) && string.Equals(this.Record, other.Record);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            // Any argument that is not a boxed ScopeSelection gives false.
            return obj is ScopeSelection && Equals((ScopeSelection)obj);
        }

        public static bool operator ==(ScopeSelection left, ScopeSelection right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ScopeSelection left, ScopeSelection right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 and XORing mixes the two fields, and unchecked lets the
                // product wrap on overflow. A null Record contributes 0.
                return (this.Scope.GetHashCode() * 397) ^ (Record != null ? Record.GetHashCode() : 0);
            }
        }
    }
}
