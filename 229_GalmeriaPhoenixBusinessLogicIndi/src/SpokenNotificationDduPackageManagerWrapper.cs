using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    /// <summary>
    /// Spoken notification DDU package manager service wrapper.
    /// </summary>
    [Export("Implementation", typeof(ISpokenNotificationDduPackageManager), IsSingleton = true)]
    public class SpokenNotificationDduPackageManagerWrapper : ISpokenNotificationDduPackageManager, ILoggable
    {
        private readonly SpokenNotificationDduPackageManager spokenNotificationDduPackageManager;
        private readonly ISessionStorage sessionStorage;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpokenNotificationDduPackageManagerWrapper"/> class.
        /// </summary>
        /// <param name="spokenNotificationDduPackageManager"> Spoken Notification DDU Package Manager.</param>
        /// <param name="sessionStorage">Session storage.</param>
        /// <param name="logging">Logging.</param>
        [ImportingConstructor]
        public SpokenNotificationDduPackageManagerWrapper(
            SpokenNotificationDduPackageManager spokenNotificationDduPackageManager,
            ISessionStorage sessionStorage,
            [Instance(IsOptional = true)] ILogging<SpokenNotificationManagerWrapper> logging = null)
        {
            this.spokenNotificationDduPackageManager = spokenNotificationDduPackageManager;
            this.sessionStorage = sessionStorage;
            // The logger is typed on a different wrapper class than this one.
            this.Logging = logging;
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        public ILogging Logging { get; }

        /// <summary>
        /// Evaluate Spoken Notification conflicts.
        /// </summary>
        /// <param name="fittingSessionId">Session Id.</param>
        public void EvaluateSpokenNotificationConflicts(string fittingSessionId)
        {
            // When the session is not available for write, no conflicts are evaluated and no
            // warnings are raised.
            if (sessionStorage.TryGetSessionForWrite(fittingSessionId, out var sessionData))
            {
                using (sessionData)
                {
                    spokenNotificationDduPackageManager.EvaluateSpokenNotificationConflicts(sessionData);
                    // The commit stays inside the using block, so it runs before the transaction
                    // is disposed; an exception in the delegate skips the commit.
                    sessionData.Commit();
                }
            }
        }

        /// <summary>
        /// Gets spoken notification package information.
        /// </summary>
        /// <param name="fittingSessionId">Session Id.</param>
        /// <returns>Spoken notification package information.</returns>
        public Sideable<SpokenNotificationPackage> GetSpokenNotificationPackageInformation(string fittingSessionId)
        {
            // A read session is enough here because package information is only queried, never
            // stored.
            var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            return spokenNotificationDduPackageManager.GetSpokenNotificationPackageInformation(sessionData);
        }

        /// <summary>
        /// Updates the spoken Notification packages.
        /// </summary>
        /// <param name="fittingSessionId">Fitting session id.</param>
        /// <param name="communicationMedium">Communication medium.</param>
        /// <param name="isHighSpeed">High speed enabled or not.</param>
        /// <param name="sides">Affected sides.</param>
        /// <param name="language">Selected language.</param>
        /// <param name="speakerType">Speaker type.</param>
        public void UpdateSpokenNotificationPackages(string fittingSessionId, CommunicationMedium communicationMedium, bool isHighSpeed, StrictSide[] sides, Sideable<string> language, Sideable<string> speakerType)
        {
            // Uses a read session, so anything the update writes to session data is not committed
            // through this path.
            var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            spokenNotificationDduPackageManager.UpdateSpokenNotificationPackages(sessionData, communicationMedium, isHighSpeed, sides, language, speakerType);
        }

        /// <inheritdoc/>
        public void ReadSpokenNotificationPackageInformation(string fittingSessionId)
        {
            // Device reads and conflict evaluation share one transaction, so the package info and
            // warnings are committed together.
            if (sessionStorage.TryGetSessionForWrite(fittingSessionId, out var sessionData))
            {
                using (sessionData)
                {
                    spokenNotificationDduPackageManager.ReadSpokenNotificationPackageInformation(sessionData);
                    sessionData.Commit();
                }
            }
        }

        /// <inheritdoc/>
        public void ClearConflictSpoNoNotificationCenterMessages(string fittingSessionId, StrictSide side)
        {
            // Clears the temporary data and the messages in one transaction, committed together.
            if (sessionStorage.TryGetSessionForWrite(fittingSessionId, out var sessionData))
            {
                using (sessionData)
                {
                    spokenNotificationDduPackageManager.ClearAllSpoNoNotificationCenterMessages(sessionData, side);
                    sessionData.Commit();
                }
            }
        }

        /// <summary>
        /// Store current package inforamtion in FW upgrade temporary data.
        /// </summary>
        /// <param name="fittingSessionId">Session Id.</param>
        public void StoreCurrentPackageInfoInFwUpgradeTemporaryData(string fittingSessionId)
        {
            // Writes a copy of the current package data into firmware-upgrade temporary data; it
            // must run before the upgrade for a later restore to have data.
            if (sessionStorage.TryGetSessionForWrite(fittingSessionId, out var sessionData))
            {
                using (sessionData)
                {
                    spokenNotificationDduPackageManager.StoreCurrentDataInFwUpgradeTemporaryData(sessionData.Session);
                    sessionData.Commit();
                }
            }
        }

        /// <summary>
        /// Restore FW Upgrade temporary data to current data.
        /// </summary>
        /// <param name="fittingSessionId">Session Id.</param>
        public void RestoreFwUpgradeTemporaryDataToCurrentData(string fittingSessionId)
        {
            // Restores the data saved before the upgrade; pairs with
            // StoreCurrentPackageInfoInFwUpgradeTemporaryData.
            if (sessionStorage.TryGetSessionForWrite(fittingSessionId, out var sessionData))
            {
                using (sessionData)
                {
                    spokenNotificationDduPackageManager.RestoreFwUpgradeTemporaryDataToCurrentData(sessionData.Session);
                    sessionData.Commit();
                }
            }
        }

        /// <summary>
        /// Gets the expected update duration in seconds.
        /// </summary>
        /// <param name="fittingSessionId">Session Id.</param>
        /// <param name="communicationMedium">Communication medium.</param>
        /// <param name="isHighSpeed">High speed enabled or not.</param>
        /// <returns>Expected update duration in seconds.</returns>
        public int GetExpectedUpdateDuration(string fittingSessionId, CommunicationMedium communicationMedium, bool isHighSpeed)
        {
            // Returns 0 when the session has no resolvable medium connection.
            var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            return spokenNotificationDduPackageManager.GetExpectedUpdateDuration(sessionData, communicationMedium, isHighSpeed);
        }
    }
}
