/*
 * Holds one client record of the standalone module in private fields, each starting at a neutral
 * value: empty strings, InvalidId, zero numbers and the DateUnspecified sentinel for dates.
 * Property setters write the field and raise a dirty flag through MarkAsDirty. Most setters do so
 * only when the value actually changes, while Id and Gender raise it on every assignment. The flag
 * can be read and written through IsDirty and is left out of equality. Equals compares every
 * stored data field, GetHashCode uses only the id, and Clone produces a field-by-field copy.
 */
using System;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Client class for the stand alone module. Represents a client
    /// attached to the stand alone module.
    /// </summary>
    public class StandAloneClient : IStandAloneClient, IStandAloneClientSummary, ICloneable
    {
        /// <summary>
        /// The unspecified date value. We cannot use DateTime.MinValue as this
        /// creates a SqlException.
        /// In case the client birth date is unspecified this value would then
        /// be persistent in the database.
        /// Never nullable DateTime is { 30.12.1899 00:00:00 }.
        /// </summary>
        public static readonly DateTime DateUnspecified = new DateTime(1899, 12, 30);

        /// <summary>
        /// Invalid (well formed, but abritrary) client id.
        /// </summary>
        public const int InvalidId = 0;

        /// <summary>
        /// Raised by MarkAsDirty and cleared only by writing IsDirty. It is not part of Equals, so
        /// a saved and an unsaved client with the same data compare equal.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Stays InvalidId (0) until a real id is assigned, and it alone drives GetHashCode.
        /// </summary>
        private int id = InvalidId;
        /// <summary>
        /// Every string field starts as string.Empty rather than null, so a getter returns "" for a
        /// value never set, and assigning "" again counts as no change.
        /// </summary>
        private string clientNo = string.Empty;
        private string dispenserName = string.Empty;
        private string firstName = string.Empty;
        private string lastName = string.Empty;
        private string address = string.Empty;
        private string address2 = string.Empty;
        private string address3 = string.Empty;
        private string city = string.Empty;
        private string zip = string.Empty;
        private string state = string.Empty;
        private string phone = string.Empty;
        /// <summary>
        /// The three dates start at the sentinel, so a new record never carries DateTime.MinValue,
        /// and IsDateUnspecified recognises this starting value.
        /// </summary>
        private DateTime dateBirth = DateUnspecified;
        private DateTime dateModified = DateUnspecified;
        private DateTime dateCreated = DateUnspecified;
        /// <summary>
        /// A plain int defaulting to 0; the setter checks no range.
        /// </summary>
        private int gender;
        private string selection = string.Empty;
        private string modifiedBy = string.Empty;
        private string cellPhone = string.Empty;
        private string occupation = string.Empty;
        private string phoneWork = string.Empty;
        private string fax = string.Empty;
        private string email = string.Empty;
        private string socialSecurity = string.Empty;
        private string referral = string.Empty;
        private string physician = string.Empty;
        private string insurance1 = string.Empty;
        private string insurance1no = string.Empty;
        private string insurance2 = string.Empty;
        private string insurance2no = string.Empty;
        private string other = string.Empty;
        private string comment = string.Empty;
        /// <summary>
        /// Both default to 0 and take part in Equals like every other data field.
        /// </summary>
        private int majorVersion;
        private int minorVersion;

        /// <summary>
        /// Returns true if the date should be considered unspecified.
        /// That is the parameter does contain a date within the 30.12.1899 day.
        /// </summary>
        /// <param name="dateToTest">
        /// The date to test if it is considered unspecified.
        /// </param>
        public static bool IsDateUnspecified (DateTime dateToTest)
        {
            // Only the day is compared, so any time on 30.12.1899 or any earlier day, including
            // DateTime.MinValue, counts as unspecified, while 31.12.1899 does not.
            return dateToTest.Date <= DateUnspecified.Date;
        }

        /// <summary>
        /// Returns true if the date built from the given parameters
        /// should be considered unspecified.
        /// </summary>
        /// <param name="year">
        /// The year of the date to test.
        /// </param>
        /// <param name="month">
        /// The month of the date to test.
        /// </param>
        /// <param name="day">
        /// The day of the date to test.
        /// </param>
        public static bool IsDateUnspecified(int year, int month, int day)
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for impossible parts
            // such as month 13 or day 31 in April, before any comparison takes place.
            return new DateTime(year, month, day) <= DateUnspecified.Date;
        }

        /// <summary>
        /// Marks the client as dirty so it is saved when saving stand alone
        /// modules.
        /// </summary>
        private void MarkAsDirty()
        {
            // Only sets the flag and never clears it; clearing happens only through the IsDirty
            // setter.
            isDirty = true;
        }

        /// <see cref="IStandAloneClientSummary.IsDirty"/>
        public bool IsDirty
        {
            // True once any setter has stored a new value (or has run at all, for Id and Gender)
            // since the flag was last cleared.
            get { return isDirty; }
            // Writing false is the only way to clear the flag. Writing true marks the client
            // without changing any data.
            set { isDirty = value; }
        }

        /// <see cref="IStandAloneClientSummary.Gender"/>
        public int Gender
        {
            get { return gender; }
            // Unlike the string setters there is no equality check, so assigning the current value
            // still marks the client dirty.
            set { gender = value; MarkAsDirty(); }
        }

        /// <see cref="IStandAloneClientSummary.Id"/>
        public int Id
        {
            get { return id; }
            // Marks dirty on every assignment, even of the same id. Because GetHashCode uses the
            // id, the hash code changes with it.
            set { id = value; MarkAsDirty(); }
        }

        /// <see cref="IStandAloneClientSummary.ClientNo"/>
        public string ClientNo
        {
            get { return clientNo; }
            set
            {
                // The == operator compares strings ordinally, so replacing "a1" with "A1" counts
                // as a change, while assigning the current value leaves the flag untouched.
                if (clientNo == value)
                    return;
                clientNo=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.DispenserName"/>
        public string DispenserName
        {
            get { return dispenserName; }
            set
            {
                if (dispenserName == value)
                    return;
                dispenserName=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.FirstName"/>
        public string FirstName
        {
            get { return firstName; }
            set
            {
                if (firstName == value)
                    return;
                firstName=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.LastName"/>
        public string LastName
        {
            get { return lastName; }
            set
            {
                // Null is not equal to the empty default, so assigning null marks the client dirty
                // and the getter then returns null instead of "".
                if (lastName == value)
                    return;
                lastName=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Address"/>
        public string Address
        {
            get { return address; }
            set
            {
                if (address == value)
                    return;
                address=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Address2"/>
        public string Address2
        {
            get { return address2; }
            set
            {
                if (address2 == value)
                    return;
                address2 = value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Address3"/>
        public string Address3
        {
            get { return address3; }
            set
            {
                if (address3 == value)
                    return;
                address3 = value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Phone"/>
        public string Phone
        {
            get { return phone; }
            set 
            {
                if (phone == value)
                    return;
                phone=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.City"/>
        public string City
        {
            get { return city; }
            set
            {
                if (city == value)
                    return;
                city=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Zip"/>
        public string Zip
        {
            get { return zip; }
            set
            {
                if (zip == value)
                    return;
                zip=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.DateBirth"/>
        /// <remarks>
        /// This property always returns the date value without time (time
        /// is set to midnight "00:00:00").
        /// </remarks>
        public DateTime DateBirth
        {
            get { return dateBirth.Date; }
            set
            {
                // The comparison uses the getter, which already strips the time. Setting the same
                // day with a different time, say 14:30 instead of 00:00, is therefore no change
                // and does not mark the client dirty.
                if (DateBirth == value.Date)
                    return;
                // Only the day part is stored, so dateBirth always holds midnight and the raw
                // field compared in Equals matches what the getter returns.
                dateBirth = value.Date;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.DateModified"/>
        public DateTime DateModified
        {
            get { return dateModified; }
            set
            {
                // Unlike DateBirth, the full value including the time of day is compared and
                // stored, so a difference of a single tick marks the client dirty.
                if (dateModified == value)
                    return;
                dateModified = value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.DateCreated"/>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                // Compared and kept with its time of day, like DateModified.
                if (dateCreated == value)
                    return;
                dateCreated = value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Selection"/>
        public string Selection
        {
            get { return selection; }
            set
            {
                if (selection == value)
                    return;
                selection=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.ModifiedBy"/>
        public string ModifiedBy
        {
            get { return modifiedBy; }
            set
            {
                if (modifiedBy == value)
                    return;
                modifiedBy=value;
                MarkAsDirty();
            }
        }
        
        /// <see cref="IStandAloneClientSummary.CellPhone"/>
        public string CellPhone
        {
            get { return cellPhone; }
            set
            {
                if (cellPhone == value)
                    return;
                cellPhone=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Occupation"/>
        public string Occupation
        {
            get { return occupation; }
            set
            {
                if (occupation == value)
                    return;
                occupation=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.State"/>
        public string State
        {
            get { return state; }
            set
            {
                if (state == value)
                    return;
                state=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.PhoneWork"/>
        public string PhoneWork
        {
            get { return phoneWork; }
            set
            {
                if (phoneWork == value)
                    return;
                phoneWork=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Fax"/>
        public string Fax
        {
            get { return fax; }
            set
            {
                if (fax == value)
                    return;
                fax=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Email"/>
        public string Email
        {
            get { return email; }
            set
            {
                if (email == value)
                    return;
                email=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.SocialSecurity"/>
        public string SocialSecurity
        {
            get { return socialSecurity; }
            set
            {
                if (socialSecurity == value)
                    return;
                socialSecurity=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Referral"/>
        public string Referral
        {
            get { return referral; }
            set
            {
                if (referral == value)
                    return;
                referral=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Physician"/>
        public string Physician
        {
            get { return physician; }
            set
            {
                if (physician == value)
                    return;
                physician=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Insurance1"/>
        public string Insurance1
        {
            get { return insurance1; }
            set
            {
                if (insurance1 == value)
                    return;
                insurance1=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Insurance1No"/>
        public string Insurance1No
        {
            get { return insurance1no; }
            set
            {
                if (insurance1no == value)
                    return;
                insurance1no=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Insurance2"/>
        public string Insurance2
        {
            get { return insurance2; }
            set
            {
                if (insurance2 == value)
                    return;
                insurance2=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Insurance2No"/>
        public string Insurance2No
        {
            get { return insurance2no; }
            set
            {
                if (insurance2no == value)
                    return;
                insurance2no=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Other"/>
        public string Other
        {
            get { return other; }
            set
            {
                if (other == value)
                    return;
                other=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.Comment"/>
        public string Comment
        {
            get { return comment; }
            set
            {
                if (comment == value)
                    return;
                comment=value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.MajorVersion"/>
        public int MajorVersion
        {
            get { return majorVersion; }
            set
            {
                // Only a changed version number marks the client dirty; setting the same number
                // again is ignored.
                if (majorVersion == value)
                    return;
                majorVersion = value;
                MarkAsDirty();
            }
        }

        /// <see cref="IStandAloneClientSummary.MinorVersion"/>
        public int MinorVersion
        {
            get { return minorVersion; }
            set
            {
                if (minorVersion == value)
                    return;
                minorVersion = value;
                MarkAsDirty();
            }
        }

        /// <summary>
        /// Returns the hash code for this object based on this client's id
        /// property.
        /// </summary>
        /// <returns>The clients id as hash code.</returns>
        public override int GetHashCode()
        {
            // Equal clients always have equal ids, so hashing the id alone agrees with Equals.
            // Clients that differ only in other fields share a hash code.
            return id.GetHashCode();
        }

        /// <summary>
        /// Returns true if the given object equals this instance.
        /// </summary>
        /// <param name="obj">
        /// The object to compare to this instance.
        /// </param>
        public override bool Equals(object obj)
        {
            // The reference check makes a client equal to itself without comparing any fields.
            if (obj == this)
                return true;
            
            // as yields null both for null and for any object of another type, and the null check
            // below then returns false.
            var otherClient = obj as StandAloneClient;
            // Compares every stored field except isDirty: dates by exact value, strings ordinally
            // and numbers directly.
            return otherClient != null &&
                id == otherClient.id &&
                   clientNo == otherClient.clientNo &&
                   dispenserName == otherClient.dispenserName &&
                   firstName == otherClient.firstName &&
                   lastName == otherClient.lastName &&
                   address == otherClient.address &&
                   address2 == otherClient.address2 &&
                   address3 == otherClient.address3 &&
                   city == otherClient.city &&
                   zip == otherClient.zip &&
                   state == otherClient.state &&
                   phone == otherClient.phone &&
                   dateBirth == otherClient.dateBirth &&
                   dateModified == otherClient.dateModified &&
                   dateCreated == otherClient.dateCreated &&
                   gender == otherClient.gender &&
                   selection == otherClient.selection &&
                   modifiedBy == otherClient.modifiedBy &&
                   cellPhone == otherClient.cellPhone &&
                   occupation == otherClient.occupation &&
                   phoneWork == otherClient.phoneWork &&
                   fax == otherClient.fax &&
                   email == otherClient.email &&
                   socialSecurity == otherClient.socialSecurity &&
                   referral == otherClient.referral &&
                   physician == otherClient.physician &&
                   insurance1 == otherClient.insurance1 &&
                   insurance1no == otherClient.insurance1no &&
                   insurance2 == otherClient.insurance2 &&
                   insurance2no == otherClient.insurance2no &&
                   other == otherClient.other &&
                   comment == otherClient.comment &&
                   majorVersion == otherClient.majorVersion &&
                   minorVersion == otherClient.minorVersion;
        }

        /// <summary>
        /// Returns a new object with the same field values, including the id and the dirty flag.
        /// All fields are value types or immutable strings, so changing the copy never affects the
        /// original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
