/*
 * Keeps, for each session, copies of the source and target session data from the most recent
 * transfer so a report can be built later. It also closes those copies when they are replaced or
 * released. Each update copies both sessions under fresh GUID ids through the session manager,
 * then closes the copies recorded for the same session, then stores the new details. Freeing
 * closes the recorded copies and removes the entry from storage.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    [Export(typeof(ITransferSettingsReportDataCollector), IsSingleton = true)]
    public class TransferSettingsReportDataCollector : ITransferSettingsReportDataCollector
    {
        private readonly ISessionManager sessionManager;
        private readonly ITransferSettingsReportDataStorage transferSettingsReportDataStorage;

        [ImportingConstructor]
        public TransferSettingsReportDataCollector(ISessionManager sessionManager, ITransferSettingsReportDataStorage transferSettingsReportDataStorage)
        {
            this.sessionManager = sessionManager;
            this.transferSettingsReportDataStorage = transferSettingsReportDataStorage;
        }

        public void UpdateMostRecentTransferSettingsOperationDetails(string sessionToUpdateId, string sourceSessionId, string targetSessionId)
        {
            // All three ids must be non-null; the checks run before any copy is made, so a failed
            // check leaves the sessions and the storage untouched.
            if (sessionToUpdateId == null)
            {
                throw new ArgumentNullException(nameof(sessionToUpdateId));
            }

            if (sourceSessionId == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionId));
            }

            if (targetSessionId == null)
            {
                throw new ArgumentNullException(nameof(targetSessionId));
            }

            // The time is taken in UTC before copying; the stored details convert it to local time
            // only when it is read.
            var transferTimeUtc = DateTime.UtcNow;

            // Each copy gets its own new GUID, so the two copies never share an id with each other
            // or with copies from earlier transfers.
            var sessionCopyIdForSourceSession = Guid.NewGuid().ToString();
            var sessionCopyIdForTargetSession = Guid.NewGuid().ToString();

            sessionManager.CopySessionData(sourceSessionId, sessionCopyIdForSourceSession);
            sessionManager.CopySessionData(targetSessionId, sessionCopyIdForTargetSession);

            var newData =
                new TransferSettingsOperationDetailsForReport(sessionCopyIdForSourceSession, sessionCopyIdForTargetSession, transferTimeUtc);
            // The previous details are read and their copies closed only after the new copies
            // exist, and the new details are saved last. A session with no earlier transfer yields
            // null, which FreeResources ignores.
            var previousTransferSessionOperationDetails =
                transferSettingsReportDataStorage.ReadTransferOperationDetailsFromSession(sessionToUpdateId);
            FreeResources(previousTransferSessionOperationDetails);
            transferSettingsReportDataStorage.SaveTransferOperationDetailsInSession(sessionToUpdateId, newData);
        }

        public void FreeResourcesKeptToEnableTransferSettingsReportGeneration(string sessionId)
        {
            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            var transferSessionOperationDetails = transferSettingsReportDataStorage.ReadTransferOperationDetailsFromSession(sessionId);
            FreeResources(transferSessionOperationDetails);
            transferSettingsReportDataStorage.ClearMetadataStoredForSession(sessionId);
        }

        /// <summary>
        /// Null means no transfer was recorded for the session, so there are no copies to close.
        /// </summary>
        private void FreeResources(TransferSettingsOperationDetailsForReport transferSessionOperationDetails)
        {
            if (transferSessionOperationDetails == null)
            {
                return;
            }

            sessionManager.CloseSession(transferSessionOperationDetails.SourceSessionCopyId);
            sessionManager.CloseSession(transferSessionOperationDetails.TargetSessionCopyId);
        }
    }
}
