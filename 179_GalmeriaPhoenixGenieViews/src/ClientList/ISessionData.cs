using System;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    /// <summary>
    /// Exposes session data which can be displayed in the select client dialog of office manager
    /// </summary>
    public interface ISessionData : IHierarchicalItem
    {
        /// <summary>
        /// Session creation date; a client's LatestSessionCreationDate is taken from its sessions.
        /// </summary>
        DateTime CreationDate { get; }

        string LeftInstrument { get; }

        string RightInstrument { get; }

        OfficeSessionId OfficeSessionId { get; }
        
        /// <summary>
        /// The three flags below classify a stored session so the list can treat sessions that
        /// cannot be opened normally differently.
        /// </summary>
        bool IsLegacy { get; }
        
        bool IsValid { get; }
        
        bool IsUnknownVersion { get; }
    }
}
