using System;

// This is done due to legacy reason where the file common DLL is used across multiple repositories.
// ReSharper disable once CheckNamespace
namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Entity class for a client.
    /// </summary>
    public interface IStandAloneClient : IStandAloneClientSummary
    {
        /// <summary>
        /// Gets or sets address fields.
        /// </summary>
        string Address { get; set; }

        /// <summary>
        /// Gets or sets address fields.
        /// </summary>
        string Address2 { get; set; }

        /// <summary>
        /// Gets or sets address fields.
        /// </summary>
        string Address3 { get; set; }

        /// <summary>
        /// Gets or sets cell phone number.
        /// </summary>
        string CellPhone { get; set; }

        /// <summary>
        /// Gets or sets city.
        /// </summary>
        string City { get; set; }

        /// <summary>
        /// Gets or sets comment to this client.
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Gets or sets date and time of the first save time of this client.
        /// </summary>
        DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets date and time of the last save time of this client (including any session and instrument logging under this client)
        /// </summary>
        DateTime DateModified { get; set; }

        /// <summary>
        /// Gets or sets contains the name associated with a physician, hearing health professional or, if very old, a sales representative or hearing aid dispenser.
        /// </summary>
        string DispenserName { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        string Email { get; set; }

        /// <summary>
        /// Gets or sets the fax.
        /// </summary>
        string Fax { get; set; }

        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        int Gender { get; set; }

        /// <summary>
        ///  Gets or sets the insurance 1.
        /// </summary>
        string Insurance1 { get; set; }

        /// <summary>
        ///  Gets or sets the insurance 1 number.
        /// </summary>
        string Insurance1No { get; set; }

        /// <summary>
        /// Gets or sets the insurance 2.
        /// </summary>
        string Insurance2 { get; set; }

        /// <summary>
        /// Gets or sets the insurance 2 number.
        /// </summary>
        string Insurance2No { get; set; }

        /// <summary>
        /// Gets or sets whether the client has unsaved changes.
        /// </summary>
        bool IsDirty { get; set; }

        /// <summary>
        /// Gets or sets the name of the last user to modify this client (as Standalone user name, not NOAH user ID).
        /// </summary>
        string ModifiedBy { get; set; }

        /// <summary>
        /// Gets or sets occupation.
        /// </summary>
        string Occupation { get; set; }

        /// <summary>
        /// Gets or sets insurance.
        /// </summary>
        string Other { get; set; }

        /// <summary>
        /// Gets or sets phone number.
        /// </summary>
        string Phone { get; set; }

        /// <summary>
        /// Gets or sets work phone.
        /// </summary>
        string PhoneWork { get; set; }

        /// <summary>
        /// Gets or sets Physician.
        /// </summary>
        string Physician { get; set; }

        /// <summary>
        /// Gets or sets referral.
        /// </summary>
        string Referral { get; set; }

        /// <summary>
        /// Gets or sets selection.
        /// </summary>
        string Selection { get; set; }

        /// <summary>
        /// Gets or sets social security.
        /// </summary>
        string SocialSecurity { get; set; }

        /// <summary>
        /// Gets or sets state.
        /// </summary>
        string State { get; set; }

        /// <summary>
        /// Gets or sets zip.
        /// </summary>
        string Zip { get; set; }

        /// <summary>
        /// Gets or sets major version.
        /// </summary>
        int MajorVersion { get; set; }

        /// <summary>
        /// Gets or sets minor version.
        /// </summary>
        int MinorVersion { get; set; }
    }
}
