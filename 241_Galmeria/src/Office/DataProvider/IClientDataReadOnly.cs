/*
 * Read-only view of a full client record, extending the client summary with title, address, phone,
 * insurance, referral, physician, comment, creation and modification dates and a Data string.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Equality is offered against a bare summary and against a full read-only record as two
    /// separate Equals overloads, so comparing across the two views picks the overload by static
    /// type.
    /// </summary>
    public interface IClientDataReadOnly : IClientSummary, IEquatable<IClientSummary>, IEquatable<IClientDataReadOnly>
    {
        string Title { get; }
        string Address1 { get; }
        string Address2 { get; }
        string Address3 { get; }
        string State { get; }
        string Country { get; }
        string ZipCode { get; }
        string City { get; }
        string HomePhone { get; }
        string CellPhone { get; }
        string WorkPhone { get; }
        string Fax { get; }
        /// <summary>
        /// Gender is exposed as a plain int, not as an enum.
        /// </summary>
        int Gender { get; }
        string SocialSecurity { get; }
        string Email { get; }
        string Referral { get; }
        string Physician { get; }
        string Insurance1 { get; }
        string Insurance1Number { get; }
        string Insurance2 { get; }
        string Insurance2Number { get; }
        string Comment { get; }
        DateTime CreationDate { get; }
        DateTime ModificationDate { get; }
        string Data { get; }
    }
}
