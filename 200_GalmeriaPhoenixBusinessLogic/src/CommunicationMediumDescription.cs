using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Description of a medium through which communication with a hearing instrument can take place and its
    /// connection capabilities.
    ///
    /// Communication media can be used to send commands to hearing instruments or read and write registers
    /// in or to hearing instruments. Some devices can be fitted wired or wirelessly.
    /// </summary>
    [DataContract]
    public sealed class CommunicationMediumDescription : IEquatable<CommunicationMediumDescription>
    {
        /// <summary>
        /// Communication medium through which communication with a hearing instrument can take place.
        /// </summary>
        [DataMember(Order = 10)]
        public CommunicationMedium Medium { get; set; }

        /// <summary>
        /// Can a wired connection be made using <see cref="CommunicationMediumDescription.Medium"/>.
        /// </summary>
        [DataMember(Order = 20)]
        public bool SupportsWiredConnection { get; set; }

        /// <summary>
        /// Can a wireless connection be made using <see cref="CommunicationMediumDescription.Medium"/>.
        /// </summary>
        [DataMember(Order = 30)]
        public bool SupportsWirelessConnection { get; set; }

        /// <inheritdoc />
        public bool Equals(CommunicationMediumDescription other)
        {
            // No reference shortcut is taken because all three fields are value types and the
            // comparison is cheap.
            if (other is null)
            {
                return false;
            }

            return Medium == other.Medium &&
                   SupportsWiredConnection == other.SupportsWiredConnection &&
                   SupportsWirelessConnection == other.SupportsWirelessConnection;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Because the class is sealed, this check passes only for exact
            // CommunicationMediumDescription instances.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((CommunicationMediumDescription)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Combines the same three fields as Equals, and a bool hashes to 1 for true and 0 for
            // false. For example, a Medium with underlying value 2, wired true and wireless false
            // gives ((2*397)^1)*397 ^ 0 = 795*397 = 315615.
            return (((((Int32)Medium * 397) ^ SupportsWiredConnection.GetHashCode()) * 397) ^
                    SupportsWirelessConnection.GetHashCode());
        }

        /// <summary>Compares two CommunicationMediumDescription values to check whether they are equal.</summary>
        /// <param name="left">The CommunicationMediumDescription on the left side of the operator.</param>
        /// <param name="right">The CommunicationMediumDescription on the right side of the operator.</param>
        /// <returns>True if the two CommunicationMediumDescription values are equal; false otherwise.</returns>
        public static bool operator ==(CommunicationMediumDescription left, CommunicationMediumDescription right)
        {
            // Object.Equals returns true when both sides are null and false when only one is, and
            // otherwise calls left.Equals. Writing left == right here would call this operator
            // again and recurse.
            return Object.Equals(left, right);
        }

        /// <summary>Compares two CommunicationMediumDescription values to check whether they are different.</summary>
        /// <param name="left">The CommunicationMediumDescription on the left side of the operator.</param>
        /// <param name="right">The CommunicationMediumDescription on the right side of the operator.</param>
        /// <returns>True if the two CommunicationMediumDescription values are different; false otherwise.</returns>
        public static bool operator !=(CommunicationMediumDescription left, CommunicationMediumDescription right)
        {
            // This is the exact negation of ==, so the two operators never disagree.
            return !Object.Equals(left, right);
        }
    }
}
