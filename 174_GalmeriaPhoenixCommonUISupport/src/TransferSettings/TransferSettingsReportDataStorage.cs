using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    /// <summary>
    /// Note: This class is used instead of Metadata because of:
    ///    a) it shouldn't be written to disk,
    ///    b) it's memory footprint is tiny and there is limited number of instances anyway,
    ///    c) it would require adding "FullLinkMeta" which would in a lot of places use the fact that it is a linked list
    /// </summary>
    [Export(typeof(ITransferSettingsReportDataStorage), IsSingleton = true)]
    public class TransferSettingsReportDataStorage : ITransferSettingsReportDataStorage
    {
        /// <summary>
        /// A plain Dictionary with no locking, so callers must not use it from several threads at
        /// once.
        /// </summary>
        private readonly Dictionary<string, TransferSettingsOperationDetailsForReport> sessionIdToLastTransferSettingsOperationDetails =
            new Dictionary<string, TransferSettingsOperationDetailsForReport>();

        public TransferSettingsOperationDetailsForReport ReadTransferOperationDetailsFromSession(string sessionId)
        {
            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            // An unknown session gives null rather than throwing, which callers treat as having
            // nothing to free.
            if (!sessionIdToLastTransferSettingsOperationDetails.ContainsKey(sessionId))
            {
                return null;
            }

            return sessionIdToLastTransferSettingsOperationDetails[sessionId];
        }

        public void ClearMetadataStoredForSession(string sessionId)
        {
            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            // Removing an id that is not present does nothing.
            sessionIdToLastTransferSettingsOperationDetails.Remove(sessionId);
        }

        public void SaveTransferOperationDetailsInSession(string sessionId, TransferSettingsOperationDetailsForReport snapshot)
        {
            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            // A null snapshot is rejected. Clearing an entry goes through
            // ClearMetadataStoredForSession instead.
            sessionIdToLastTransferSettingsOperationDetails[sessionId] = snapshot ?? throw new ArgumentNullException(nameof(snapshot));
        }
    }
}
