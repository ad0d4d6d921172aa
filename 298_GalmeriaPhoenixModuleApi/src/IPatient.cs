using System;

namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>Represents a patient object.</summary>
    public interface IPatient
    {
        /// <summary>Gets the patient's address 1.</summary>
        string Address1 { get; }

        /// <summary>Gets the patient's address 2.</summary>
        string Address2 { get; }

        /// <summary>Gets the patient's address 3.</summary>
        string Address3 { get; }

        /// <summary>Gets the patient's birthdate.</summary>
        DateTime BirthDate { get; }

        /// <summary>Gets the patient's city.</summary>
        string City { get; }

        /// <summary>Gets the patient's country.</summary>
        string Country { get; }

        /// <summary>Gets the patient's create date.</summary>
        DateTime CreateDate { get; }

        /// <summary>Gets the patient's email.</summary>
        string Email { get; }

        /// <summary>Gets the patient's first name.</summary>
        string FirstName { get; }

        /// <summary>Gets the patient's gender.</summary>
        short Gender { get; }

        /// <summary>Gets the patient's home telephone number.</summary>
        string HomeTelephone { get; }

        /// <summary>Gets the patient ID.</summary>
        int Id { get; }

        /// <summary>Gets the patient's insurance 1 information.</summary>
        string Insurance1 { get; }

        /// <summary>Gets the patient's insurance 2 information.</summary>
        string Insurance2 { get; }

        /// <summary>Gets the patient's last name.</summary>
        string LastName { get; }

        /// <summary>Gets the patient's mobile telephone number.</summary>
        string MobileTelephone { get; }

        /// <summary>Gets the patient number.</summary>
        string Number { get; }

        /// <summary>Gets the patient's physician.</summary>
        string Physician { get; }

        /// <summary>Gets the patient's postal code.</summary>
        string PostalCode { get; }

        /// <summary>Gets the patient's referral.</summary>
        string Referral { get; }

        /// <summary>Gets the patient's social security number.</summary>
        string SSNumber { get; }

        /// <summary>Gets the patient's title.</summary>
        string Title { get; }

        /// <summary>Gets the patient's work telephone number.</summary>
        string WorkTelephone { get; }
    }
}
