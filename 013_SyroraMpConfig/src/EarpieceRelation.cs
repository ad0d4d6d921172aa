/*
 * Links one earpiece to the hooks, vents and tubings available with it, and gives it value
 * equality. Equals turns away null and other runtime types, then compares the earpiece string and
 * the three arrays through Comparers.ArrayEquals.
 */
namespace Syrora.MpConfig
{
    public class EarpieceRelation
    {
        public string Earpiece;

        public string[] AvailableHooks;

        public string[] AvailableVents;

        public string[] AvailableTubings;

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

            // Needs an exact runtime type match, so a subclass instance never equals a base
            // instance, even with equal fields.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            EarpieceRelation realObj = (EarpieceRelation)obj;
            return string.Equals(this.Earpiece, realObj.Earpiece)
                   && Comparers.ArrayEquals(this.AvailableHooks, realObj.AvailableHooks)
                   && Comparers.ArrayEquals(this.AvailableVents, realObj.AvailableVents)
                   && Comparers.ArrayEquals(this.AvailableTubings, realObj.AvailableTubings);
        }

        public override int GetHashCode()
        {
            // Only Earpiece feeds the hash. The arrays are compared by content in Equals, so equal
            // objects holding distinct but equal arrays still hash alike.
            return this.Earpiece?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Static object.Equals makes two nulls equal and one null unequal before the override is
        /// reached.
        /// </summary>
        public static bool operator ==(EarpieceRelation left, EarpieceRelation right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(EarpieceRelation left, EarpieceRelation right)
        {
            return !Equals(left, right);
        }
    }
}
