/*
 * Writable client record: every property here redeclares a read-only one with new and adds a
 * setter, so one object serves both the writable and the read-only view, and Clone returns a copy
 * typed as IClientData.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Adds IEquatable&lt;IClientData&gt; to the summary and read-only equality it inherits.
    /// </summary>
    public interface IClientData : IClientDataReadOnly, IEquatable<IClientData>
    {
        new string FirstName { get; set; }
        new string LastName { get; set; }
        new string Title { get; set; }
        new string Address1 { get; set; }
        new string Address2 { get; set; }
        new string Address3 { get; set; }
        new string State { get; set; }
        new string Country { get; set; }
        new string ZipCode { get; set; }
        new string City { get; set; }
        new string HomePhone { get; set; }
        new string CellPhone { get; set; }
        new string WorkPhone { get; set; }
        new string Fax { get; set; }
        new int Gender { get; set; }
        new DateTime BirthDate { get; set; }
        new string SocialSecurity { get; set; }
        new string Email { get; set; }
        new string Referral { get; set; }
        new string Physician { get; set; }
        new string Insurance1 { get; set; }
        new string Insurance1Number { get; set; }
        new string Insurance2 { get; set; }
        new string Insurance2Number { get; set; }
        new string Comment { get; set; }
        /// <summary>
        /// ModificationDate gains a setter here, but CreationDate, ClientId and ClientNumber are
        /// not redeclared and stay getter-only.
        /// </summary>
        new DateTime ModificationDate { get; set; }
        new string Data { get; set; }

        IClientData Clone();
    }
}
