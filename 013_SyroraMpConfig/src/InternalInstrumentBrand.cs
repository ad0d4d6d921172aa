/*
 * Identifies a brand by a string id and a numeric uid; two brands are equal only when both match.
 */
namespace Syrora.MpConfig
{
    public class InternalInstrumentBrand
    {
        public string InternalInstrumentBrandId;

        public uint InternalInstrumentBrandUid;

        /// <summary>
        /// Hashes only the id, which equal brands always share; InternalInstrumentBrandId must be
        /// non-null here, since GetHashCode is called on it directly.
        /// </summary>
        public override int GetHashCode()
        {
            return InternalInstrumentBrandId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires identical runtime types, so a subclass never compares equal to this class.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            InternalInstrumentBrand other = (InternalInstrumentBrand)obj;
            return string.Equals(this.InternalInstrumentBrandId, other.InternalInstrumentBrandId) && this.InternalInstrumentBrandUid.Equals(other.InternalInstrumentBrandUid);
        }

        /// <summary>
        /// Static object.Equals handles null operands before it calls the override.
        /// </summary>
        public static bool operator ==(InternalInstrumentBrand value1, InternalInstrumentBrand value2)
        {
            return Equals(value1, value2);
        }

        public static bool operator !=(InternalInstrumentBrand value1, InternalInstrumentBrand value2)
        {
            return !Equals(value1, value2);
        }
    }
}
