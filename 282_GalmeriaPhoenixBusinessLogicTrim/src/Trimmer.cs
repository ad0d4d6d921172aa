/*
 * Holds a string value addressed by a path, plus the values it may take, the values that are
 * disabled and a read-only flag. Copy returns an instance with its own arrays. Equality compares
 * every field, with the arrays compared element by element in order. The debugger shows an
 * instance as Path=Value.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.Plain)]
    [DebuggerDisplay("{Path}={Value}")]
    public sealed class Trimmer : IEquatable<Trimmer>
    {
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public string Path { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public bool IsReadOnly { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public string Value { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public string[] PossibleValues { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public string[] DisabledValues { get; set; }

        /// <summary>
        /// Cloning the arrays is enough to keep the copy separate, since strings are immutable.
        /// Null arrays stay null.
        /// </summary>
        public Trimmer Copy()
        {
            return new Trimmer
            {
                Path = Path,
                IsReadOnly = IsReadOnly,
                Value = Value,
                PossibleValues = (string[])PossibleValues?.Clone(),
                DisabledValues = (string[])DisabledValues?.Clone()
            };
        }

        public bool Equals(Trimmer other)
        {
            if(other == null)
            {
                return false;
            }

            // Path and Value use ordinal string comparison. The arrays go through the static
            // overload below, so the same entries in a different order count as different.
            return string.Equals(Path, other.Path) && IsReadOnly.Equals(other.IsReadOnly) && string.Equals(Value, other.Value) && Equals(PossibleValues, other.PossibleValues) && Equals(DisabledValues, other.DisabledValues);
        }

        public override bool Equals(object obj)
        {
            if(obj is null)
            {
                return false;
            }

            if(ReferenceEquals(this, obj))
            {
                return true;
            }

            if(obj.GetType() != GetType())
            {return false; }

            return Equals((Trimmer)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Path != null ? Path.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ IsReadOnly.GetHashCode();
                hashCode = (hashCode * 397) ^ (Value != null ? Value.GetHashCode() : 0);
                // Only the array lengths enter the hash, with -1 and -17 for null arrays. So {"a"}
                // and {"b"} hash alike, while equal trimmers always match.
                hashCode = (hashCode * 397) ^ (PossibleValues != null ? PossibleValues.Length : -1);
                hashCode = (hashCode * 397) ^ ( DisabledValues != null ? DisabledValues.Length : -17);
                return hashCode;
            }
        }

        public static bool operator ==(Trimmer left, Trimmer right)
        {
            // Binds to object.Equals, which gives true for two nulls and false for one null before
            // calling the instance comparison.
            return Equals(left, right);
        }

        public static bool operator !=(Trimmer left, Trimmer right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Both null is equal and one null is unequal. Otherwise SequenceEqual checks the length
        /// and each pair of entries in order, using ordinal string equality.
        /// </summary>
        public static bool Equals(string[] left, string[] right)
        {
            if(left == null && right == null)
            {
                return true;
            }
            if(left == null || right == null)
            {
                return false;
            }
            return right.SequenceEqual(left);
        }
    }
}
