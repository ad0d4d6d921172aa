using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Holds the acoustic options and the verified flag. Equality compares the flag and the options
    /// element by element, in order.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Low, Service = "Godzilla")]
    public sealed class AcousticsConfiguration : System.IEquatable<AcousticsConfiguration>
    {
        /// <summary>
        /// All acoustic options for the hearing instrument.
        /// </summary>
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public AcousticOption[]? AcousticOptions { get; set; }

        /// <summary>
        /// Flag for confirming the HI acoustic configuration
        /// </summary>
        [DataMember(Order = 20, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool AcousticsVerified { get; set; }

        /// <summary>
        /// Creates a copy (a deep copy) of this
        /// </summary>
        /// <returns></returns>
        public AcousticsConfiguration Copy()
        {
            // new the returnObject
            var returnObject = new AcousticsConfiguration();

            // copy the "normal" autoproperties
            returnObject.AcousticsVerified = AcousticsVerified;

            // copy the elements in the array AcousticOptions and its possibly multi dimensional and its possibly null
            if (AcousticOptions != null)
            {
                // Only rank 1 is handled. Any other rank throws instead of returning a partial
                // copy.
                var acousticOptionsRank = AcousticOptions.Rank;
                if (acousticOptionsRank == 1)
                {
                    // one dimensional arrays are easier to handle than multidim.
                    // we "only" have to Copy every element within the array and put in in the new array object
                    returnObject.AcousticOptions = new AcousticOption[AcousticOptions.Length];
                    for (var i = 0; i < AcousticOptions.Length; i++)
                    {
                        // A null element stays null at the same index, so the copy keeps the
                        // original length and positions.
                        if (AcousticOptions[i] != null)
                        {
                            returnObject.AcousticOptions.SetValue(AcousticOptions[i].Copy(), i);
                        }
                    }
                }
                else
                {
                    // Throws before returnObject is returned, so no half-copied configuration
                    // escapes.
                    throw new System.NotSupportedException("DeepCopy implementation does not support more than one array dimension here!");
                }
            }

            // done - return!
            return returnObject;
        }

        /// <summary>
        /// Called when checking for equality between two <see cref="AcousticsConfiguration"></see> instances.
        /// </summary>
        /// <param name="other">The <see cref="AcousticsConfiguration"></see> to perform the equality test against.</param>
        /// <returns>True if both instances are the same; otherwise false.</returns>
        public bool Equals(AcousticsConfiguration? other)
        {
            if (other == null)
                return false;

            // Once the flag is compared, the result when both arrays are null is just that flag
            // comparison.
            var equals = true;
            equals &= this.AcousticsVerified == other.AcousticsVerified;
            if (this.AcousticOptions == null && other.AcousticOptions == null)
                return equals;
            // A null array never equals a non-null one, even an empty one.
            if (this.AcousticOptions == null || other.AcousticOptions == null)
                return false;
            // Arrays of different length are rejected here, before any element is compared.
            if (this.AcousticOptions.Length != other.AcousticOptions.Length)
                return false;
            // Uses AcousticOption.Equals per position, so the same options in a different order
            // are unequal. Null elements at the same index count as equal.
            equals &= this.AcousticOptions.SequenceEqual(other.AcousticOptions);
            return equals;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((AcousticsConfiguration)obj);
        }

        public override int GetHashCode()
        {
            // Hashes only the array length and the flag, never the contents. This stays consistent
            // with Equals but collides for configurations that differ only in option values.
            // Example: 3 options and verified true gives (3 * 397) ^ 1 = 1190. A null array hashes
            // like an empty one.
            return ((AcousticOptions?.Length ?? 0) * 397) ^ this.AcousticsVerified.GetHashCode();
        }

        public static bool operator ==(AcousticsConfiguration left, AcousticsConfiguration right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(AcousticsConfiguration left, AcousticsConfiguration right)
        {
            return !object.Equals(left, right);
        }
    }
}
