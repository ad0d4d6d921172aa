/*
 * Full client record that extends the summary with contact, insurance, referral and free-text
 * fields plus creation and modification dates. Ids for unsaved clients come from a class-wide
 * counter that decrements from -1, and IsNew treats any negative id as unsaved. Clone copies
 * everything shallowly except the connection handle. Equality layers the extra fields on top of
 * the summary comparison, while the hash is left to the summary fields.
 */
using System;
using System.Xml.Serialization;

using Galmeria.Phoenix.BusinessLogic.OasDataProvider;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Office.DataProvider
{
    public class ClientData : ClientSummary, IClientData, IClientDataReadOnly, IClientSummary, IEquatable<IClientSummary>, IEquatable<IClientDataReadOnly>, IEquatable<IClientData>, IPersistentData, IEquatable<IPersistentData>, ICopiableData<ClientData>, IEquatable<ClientData>
    {
        /// <summary>
        /// Shared by all ClientData instances; each constructor and MarkAsNew call takes the
        /// current value and then decrements it, giving -1, -2 and so on.
        /// </summary>
        private static int newInstanceCounter = -1;
        private DateTime creationDate = Constants.UnspecifiedDate;
        private DateTime modificationDate = Constants.UnspecifiedDate;

        public ClientData (IDataAccessor dataAccessor, ConnectionHandle connectionHandle) :
            base(dataAccessor, newInstanceCounter--, connectionHandle)
        {
            // ModificationDate starts equal to CreationDate, so a freshly built client records no
            // later change.
            CreationDate = DataToolbox.TruncateMilliseconds(DateTime.Now);
            ModificationDate = CreationDate;
        }

        public void MarkAsNew()
        {
            Id = newInstanceCounter--;
        }

        #region IClientData Members

        public string Title { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public String State { get; set; }
        public String Country { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string HomePhone { get; set; }
        public string CellPhone { get; set; }
        public string WorkPhone { get; set; }
        public string Fax { get; set; }
        public int Gender { get; set; }
        public string SocialSecurity { get; set; }
        public string Email { get; set; }
        public string Referral { get; set; }
        public string Physician { get; set; }
        public string Insurance1 { get; set; }
        public string Insurance1Number { get; set; }
        public string Insurance2 { get; set; }
        public string Insurance2Number { get; set; }
        public string Comment { get; set; }

        #endregion

        public IPersistentDataKey Key
        {
            // No key is built for clients; callers reading Key get null.
            get { return null; }
        }

        #region IClientData Members

        public DateTime CreationDate
        {
            get { return creationDate; }
            // DateTime.MinValue is mapped to Constants.UnspecifiedDate; any other value goes
            // through DataToolbox.TruncateMilliseconds before it is stored, so reads and
            // comparisons see the stored form.
            set { creationDate = (value == DateTime.MinValue) ? Constants.UnspecifiedDate : DataToolbox.TruncateMilliseconds(value); }
        }
        #endregion

        #region IClientDataReadOnly Members
        public DateTime ModificationDate
        {
            get { return modificationDate; }
            set { modificationDate = (value == DateTime.MinValue) ? Constants.UnspecifiedDate : DataToolbox.TruncateMilliseconds(value); }
        }
        #endregion

        #region IClientData Members

        public string Data { get; set; }

        #endregion

        #region ICopiableData<PhoenixModulesInterface.ClientData> Members

        public IClientData Clone()
        {
            // MemberwiseClone shares strings, the data accessor and the cached client id;
            // assigning the copied handle through the ConnectionHandle setter clears that cached
            // id, so the copy rebuilds it from its own handle on the next read.
            var copy = (ClientData)MemberwiseClone();
            copy.ConnectionHandle = ConnectionHandle == null ? null : ConnectionHandle.DeepCopy();
            return copy;
        }

        public static bool operator ==(ClientData first, ClientData second)
        {
            // Resolves to the static object.Equals, which handles null on either side and
            // otherwise calls the virtual Equals(object).
            return Equals(first, second);
        }

        public static bool operator !=(ClientData first, ClientData second)
        {
            return !Equals(first, second);
        }

        #endregion

        #region ICopiableClientData<IPersistentClientData> Members

        public ClientData DeepCopy()
        {
            return (ClientData)Clone();
        }

        #endregion

        #region IEquatable<ClientData> Members

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }

            // Objects that are not ClientData never match here, even if they implement
            // IClientData.
            var castObj = obj as ClientData;
            return (castObj != null) && Equals(castObj);
        }

        public bool Equals(ClientData other)
        {
            return Equals((IClientData)other);
        }

        public bool Equals(IClientData other)
        {
            if (other == null) { return false; }

            if (ReferenceEquals(this, other)) { return true; }

            // The base check runs first and short-circuits the field list; Data and AdditionalData
            // are not compared, and the three dates go through DataToolbox.Equals instead of plain
            // equality.
            return  base.Equals(other) &&
                    Equals(other.Title, Title) &&
                    Equals(other.Address1, Address1) &&
                    Equals(other.Address2, Address2) &&
                    Equals(other.Address3, Address3) &&
                    Equals(other.State, State) &&
                    Equals(other.Country, Country) &&
                    Equals(other.ZipCode, ZipCode) &&
                    Equals(other.City, City) &&
                    Equals(other.HomePhone, HomePhone) &&
                    Equals(other.CellPhone, CellPhone) &&
                    Equals(other.WorkPhone, WorkPhone) &&
                    Equals(other.Fax, Fax) &&
                    Equals(other.Gender, Gender) &&
                    Equals(other.SocialSecurity, SocialSecurity) &&
                    Equals(other.Email, Email) &&
                    Equals(other.Referral, Referral) &&
                    Equals(other.Physician, Physician) &&
                    Equals(other.Insurance1, Insurance1) &&
                    Equals(other.Insurance1Number, Insurance1Number) &&
                    Equals(other.Insurance2, Insurance2) &&
                    Equals(other.Insurance2Number, Insurance2Number) &&
                    Equals(other.Comment, Comment) &&
                    DataToolbox.Equals(other.BirthDate, BirthDate) &&
                    DataToolbox.Equals(other.CreationDate, CreationDate) &&
                    DataToolbox.Equals(other.ModificationDate, ModificationDate);
        }

        public bool Equals(IClientDataReadOnly other)
        {
            if (other == null) { return false; }

            if (ReferenceEquals(this, other)) { return true; }

            // For the read-only view only Gender and the summary fields are compared.
            return  (Gender == other.Gender)
                    && base.Equals((IClientSummary)other);
        }

        public override int GetHashCode()
        {
            // The hash comes from summary fields only (client id, handle, number, names), so
            // records that differ only in address or other detail fields share a hash while still
            // comparing unequal.
            return base.GetHashCode();
        }
        #endregion

        #region IEquatable<IPersistentClientData> Members

        public bool Equals(IPersistentData other)
        {
            if (other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }

            // The single & evaluates all three parts; an argument that is not a ClientData becomes
            // null there, so the result is false.
            return  (other.Id == Id) &
                    (other.ConnectionHandle == ConnectionHandle) &
                    Equals(other as ClientData);
        }

        #endregion

        #region IPersistentData Members

        public bool IsNew { get { return Id < 0; } }
        public object AdditionalData { get; set; }

        #endregion
    }
}
