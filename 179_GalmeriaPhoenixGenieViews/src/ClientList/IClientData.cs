using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    /// <summary>
    /// Exposes client data which can be displayed in the "Select Client" dialog of Office Manager
    /// </summary>
    public interface IClientData : IHierarchicalItem
    {
        /// <summary>
        /// Client gender available properties.
        /// </summary>
        ICollection<IUIDataItem> AvailableGenders { get; }

        /// <summary>
        /// Client gender selected option.
        /// </summary>
        IUIDataItem SelectedGender { get; set; }

        /// <summary>
        /// Identifies the client in the office store; unlike ClientNumber it has no setter, so it
        /// stays fixed for the item's lifetime.
        /// </summary>
        OfficeClientId ClientId { get; }

        /// <summary>
        /// Gets the client number. This can be other than the ClientId. If no ClientNumber is provided the
        /// ClientId will be used
        /// </summary>
        string ClientNumber { get; set; }

        /// <summary>
        /// Gets the first name of the client
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Gets the last name of the client
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Gets the birthdate
        /// </summary>
        DateTime Birthdate { get; set; }

        /// <summary>
        /// Creation date of the most recent session of this client; read-only here, so it changes
        /// only through the client's sessions.
        /// </summary>
        DateTime LatestSessionCreationDate { get; }

        /// <summary>
        /// Left instrument of the most recent session, kept as display text.
        /// </summary>
        String LatestSessionLeftInstrument { get; }

        /// <summary>
        /// Right instrument of the most recent session, kept as display text.
        /// </summary>
        String LatestSessionRightInstrument { get; }

        /// <summary>
        /// Gets the title of the client
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets the address 1
        /// </summary>
        string Address1 { get; set; }

        /// <summary>
        /// Gets the address 2
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string Address2 { get; set; }

        /// <summary>
        /// Gets the address 3
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string Address3 { get; set; }

        /// <summary>
        /// Gets the state
        /// </summary>
        string State { get; set; }

        /// <summary>
        /// Gets the zipcode
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string ZipCode { get; set; }

        /// <summary>
        /// Gets the city
        /// </summary>
        string City { get; set; }

        /// <summary>
        /// Gets the home phone number
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string HomePhone { get; set; }

        /// <summary>
        /// Gets the cell phone number
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string CellPhone { get; set; }

        /// <summary>
        /// Gets the work phone number
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string WorkPhone { get; set; }

        /// <summary>
        /// Gets the fax number
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string Fax { get; set; }

        /// <summary>
        /// Gets the gender
        /// </summary>
        int Gender { get; set; }

        /// <summary>
        /// Gets the social security number
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string SocialSecurity { get; set; }

        /// <summary>
        /// Gets the email
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string Email { get; set; }

        /// <summary>
        /// Gets the referral
        /// </summary>
        string Referral { get; set; }

        /// <summary>
        /// Gets the physician
        /// </summary>
        string Physician { get; set; }

        /// <summary>
        /// Gets the insurance 1
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string Insurance1 { get; set; }

        /// <summary>
        /// Gets the insurance 1 number
        /// </summary>
        string Insurance1Number { get; set; }

        /// <summary>
        /// Gets the insurance 2
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string Insurance2 { get; set; }

        /// <summary>
        /// Gets the insurance 2 number
        /// </summary>
        // ReSharper disable once InconsistentNaming
        string Insurance2Number { get; set; }

        /// <summary>
        /// Gets the comment
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Gets the creation date
        /// </summary>
        DateTime CreationDate { get; set; }

        /// <summary>
        /// Sessions shown as children of this client in the hierarchical list.
        /// </summary>
        UICollection<ISessionData> Sessions { get; }

        /// <summary>
        /// Underlying office record; the settable properties above are the editable view of it.
        /// </summary>
        OfficeClientData OfficeClientData { get; }

        /// <summary>
        /// Triggers the refresh of the client data based on changes
        /// to dependant properties, but does not trigger the actual notification
        /// </summary>
        void Refresh();
    }
}
