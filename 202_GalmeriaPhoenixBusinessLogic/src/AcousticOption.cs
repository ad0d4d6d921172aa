using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace
 Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Value type compared by AcousticType and Value. Because the class is sealed, the GetType
    /// check in Equals(object) only rejects objects of another type.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Low, Service = "Godzilla")]
    public sealed class AcousticOption : System.IEquatable<AcousticOption>
    {
        /// <summary>
        /// The type of acoustic, i.e. RIC, RIE, ITE, etc.
        /// </summary>
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public AcousticType AcousticType { get; set; }

        /// <summary>
        /// The actual value of the acoustic, i.e. L, R, B or another acoustic type.
        /// </summary>
        [DataMember(Order = 20, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public string Value { get; set; }

        /// <summary>
        /// Creates a copy (a deep copy) of this
        /// </summary>
        /// <returns></returns>
        public AcousticOption Copy()
        {
            // Both members are an enum and an immutable string, so copying them member by member
            // already gives an independent instance.
            var copy = new AcousticOption
            {
                AcousticType = AcousticType,
                Value = Value
            };
            return copy;
        }

        /// <summary>
        /// Called when checking for equality between two AcousticOption instances.
        /// </summary>
        /// <param name="other">The <see cref="AcousticOption"></see> to perform the equality test against.</param>
        /// <returns>True if both instances are the same; otherwise false.</returns>
        public bool Equals(AcousticOption? other)
        {
            if (other is null)
                return false;

            if (AcousticType != other.AcousticType) return false;
            // string.Equals is ordinal and case sensitive, so "l" and "L" differ. Two null Values
            // compare equal.
            if (!string.Equals(Value, other.Value)) return false;

            return true;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((AcousticOption)obj);
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal options always hash alike. A null Value
            // adds 0. With an AcousticType of 2, the left side is 794.
            return ((int)AcousticType * 397) ^ (Value != null ? Value.GetHashCode() : 0);
        }

        /// <summary>
        /// object.Equals makes null == null true and a single null false. Otherwise it calls the
        /// overridden Equals.
        /// </summary>
        public static bool operator ==(AcousticOption left, AcousticOption right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(AcousticOption left, AcousticOption right)
        {
            return !object.Equals(left, right);
        }
    }
}
