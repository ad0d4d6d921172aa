/*
 * Holds a ClientSummary together with address, phone, insurance, referral, comment and identity
 * text, a gender code and a creation date for one client. Each property reads and writes its value
 * through the base class's GetBackingValue and SetBackingValue. Equality and hashing are by value.
 * Two instances match when their summaries match through ClientSummary.Equals and every other
 * property is equal. GetHashCode folds the same properties in the same order, so equal instances
 * hash alike.
 */
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    /// <summary>
    /// Every property is settable and all of them feed equality and hashing, so an instance changes
    /// identity as it is edited.
    /// </summary>
    public class ClientDetails : NotifyPropertyChanged
    {
        public ClientSummary Summary
        {
            get { return GetBackingValue<ClientSummary>(); }
            set { SetBackingValue(value); }
        }

        public string Title
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Address1
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Address2
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Address3
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string State
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string ZipCode
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string City
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string HomePhone
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string CellPhone
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string WorkPhone
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Fax
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Kept as a plain int: equality compares it with == and hashing XORs the raw value in
        /// without calling GetHashCode.
        /// </summary>
        public int Gender
        {
            get { return GetBackingValue<int>(); }
            set { SetBackingValue(value); }
        }

        public string SocialSecurity
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Email
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Referral
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Physician
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Insurance1
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Insurance1Number
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Insurance2
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Insurance2Number
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Comment
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// DateTime.Equals compares ticks only, so two dates with the same ticks but a different
        /// Kind still count as equal here.
        /// </summary>
        public System.DateTime CreationDate
        {
            get { return GetBackingValue<System.DateTime>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Keeps the given summary reference as is; the remaining properties are set by the caller
        /// after construction.
        /// </summary>
        public ClientDetails(ClientSummary summary)
        {
            Summary = summary;
        }

        /// <summary>
        /// Demands the exact same runtime type, so a derived instance never equals a plain
        /// ClientDetails even with identical values; after the null, reference and type checks the
        /// cast cannot fail.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((ClientDetails)obj);
        }

        /// <summary>
        /// Assumes other is non-null, which the public Equals ensures before calling it.
        /// </summary>
        protected bool Equals(ClientDetails other)
        {
            // Strings use static string.Equals, an ordinal case-sensitive test where null equals
            // null but not an empty string. Summary goes through static object.Equals, which
            // matches two nulls and otherwise defers to ClientSummary's override, so the
            // comparison reaches down into the summary's latest session as well.
            return Equals(Summary, other.Summary) && string.Equals(Title, other.Title) && string.Equals(Address1, other.Address1) && string.Equals(Address2, other.Address2) && string.Equals(Address3, other.Address3) && string.Equals(State, other.State) && string.Equals(ZipCode, other.ZipCode) && string.Equals(City, other.City) && string.Equals(HomePhone, other.HomePhone) && string.Equals(CellPhone, other.CellPhone) && string.Equals(WorkPhone, other.WorkPhone) && string.Equals(Fax, other.Fax) && Gender == other.Gender && string.Equals(SocialSecurity, other.SocialSecurity) && string.Equals(Email, other.Email) && string.Equals(Referral, other.Referral) && string.Equals(Physician, other.Physician) && string.Equals(Insurance1, other.Insurance1) && string.Equals(Insurance1Number, other.Insurance1Number) && string.Equals(Insurance2, other.Insurance2) && string.Equals(Insurance2Number, other.Insurance2Number) && string.Equals(Comment, other.Comment) && CreationDate.Equals(other.CreationDate);
        }

        /// <summary>
        /// Mixes exactly the properties Equals compares, so equal instances give equal hashes. A
        /// property change after the object is stored in a hashed collection therefore changes its
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            // Lets the repeated multiply wrap around on overflow instead of throwing, which a
            // checked build context would otherwise do.
            unchecked
            {
                // Seeds the hash from the summary, whose own hash already folds in its latest
                // session.
                var hashCode = Summary.GetHashCode();
                // Each step multiplies the running hash by 397 and XORs the next field, with a
                // null string adding 0; for a running hash of 1 and a field hash of 5 the result
                // is 397 ^ 5 = 392.
                hashCode = (hashCode * 397) ^ (Title != null ? Title.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Address1 != null ? Address1.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Address2 != null ? Address2.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Address3 != null ? Address3.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (State != null ? State.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ZipCode != null ? ZipCode.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (City != null ? City.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (HomePhone != null ? HomePhone.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (CellPhone != null ? CellPhone.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (WorkPhone != null ? WorkPhone.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Fax != null ? Fax.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Gender;
                hashCode = (hashCode * 397) ^ (SocialSecurity != null ? SocialSecurity.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Email != null ? Email.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Referral != null ? Referral.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Physician != null ? Physician.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Insurance1 != null ? Insurance1.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Insurance1Number != null ? Insurance1Number.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Insurance2 != null ? Insurance2.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Insurance2Number != null ? Insurance2Number.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Comment != null ? Comment.GetHashCode() : 0);
                // The creation date goes in last, through DateTime's own hash, matching its place
                // at the end of Equals.
                hashCode = (hashCode * 397) ^ CreationDate.GetHashCode();
                return hashCode;
            }
        }
    }
}
