using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Interface of a client.
    /// </summary>
    public interface INoahClient
    {
        /// <summary>
        /// Gender of the client.
        /// </summary>
        Gender Gender { get; set; }
      
        /// <summary>
        /// Birthday of the client
        /// </summary>
        DateTime Birthday { get; set; }

        /// <summary>
        /// Date when the client got created in the database.
        /// </summary>
        DateTime DateCreated { get; set; }

        /// <summary>
        /// Date when the client got modified in the database.
        /// </summary>
        DateTime DateModified { get; set; }

        /// <summary>
        /// ID of the user that created/modified this client record.
        /// </summary>
        string UserId { get; set; }

        /// <summary>
        /// ClientNumber (Project Id).
        /// </summary>
        string ClientNo { get; set; }
      
        /// <summary>
        /// First Name
        /// </summary>
        string FirstName { get; set; }
      
        /// <summary>
        /// Last Name
        /// </summary>
        string LastName { get; set; }
      
        /// <summary>
        /// Middle name
        /// </summary>
        string MiddleName { get; set; }
      
        /// <summary>
        /// Address line 1.
        /// </summary>
        string AddressLine1 { get; set; }

        /// <summary>
        /// Address line 2.
        /// </summary>
        string AddressLine2 { get; set; }

        /// <summary>
        /// Address line 3.
        /// </summary>
        string AddressLine3 { get; set; }
      
        /// <summary>
        /// City
        /// </summary>
        string City { get; set; }
      
        /// <summary>
        /// State
        /// </summary>
        string State { get; set; }
      
        /// <summary>
        /// Country.
        /// </summary>
        string Country { get; set; }
      
        /// <summary>
        /// Zip
        /// </summary>
        string Zip { get; set; }
      
        /// <summary>
        /// Phone number at home.
        /// </summary>
        string PhoneHome { get; set; }

        /// <summary>
        /// Phone number at work.
        /// </summary>
        string PhoneWork { get; set; }

        /// <summary>
        /// Cell phone number.
        /// </summary>
        string PhoneMobile { get; set; }
      
        /// <summary>
        /// Fax
        /// </summary>
        string Fax { get; set; }
      
        /// <summary>
        /// E-Mail address.
        /// </summary>
        string Email { get; set; }
      
        /// <summary>
        /// Social security number.
        /// </summary>
        string SocialSecurityNumber { get; set; }
      
        /// <summary>
        /// Audiologist
        /// </summary>
        string Inspection { get; set; }
      
        /// <summary>
        /// ENT
        /// </summary>
        string Hospital { get; set; }
      
        /// <summary>
        /// Other
        /// </summary>
        string Comment { get; set; }
      
        /// <summary>
        /// Occupation
        /// </summary>
        string Title { get; set; }
      
        /// <summary>
        /// Name of the 1st Insurance
        /// </summary>
        string Insurance1 { get; set; }
      
        /// <summary>
        /// Insurance number of 1st Insurance
        /// </summary>
        string Insurance1No { get; set; }
      
        /// <summary>
        /// Name of the 2nd Insurance
        /// </summary>
        string Insurance2 { get; set; }
      
        /// <summary>
        /// Insurance number of 2nd Insurance
        /// </summary>
        string Insurance2No { get; set; }

        /// <summary>
        /// Referred by
        /// </summary>
        string Referral { get; set; }

        /// <summary>
        /// Supplier.
        /// </summary>
        string Physician { get; set; }

        /// <summary>
        /// Reads the raw data from the buffer and returns a list of sessions.
        /// </summary>
        /// <param name="logging">Logging from the plugin.</param>
        /// <returns>List of sessions from the buffer.</returns>
        IList<INoahSession> ParseNoahSessions(ILogging logging);

        /// <summary>
        /// List of sessions that should be written to the NOAH data storage.
        /// </summary>
        IList<INoahSession> NoahSessionsToWrite { get; set; }
    }
}
