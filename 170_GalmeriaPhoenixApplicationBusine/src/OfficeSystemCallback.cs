/*
 * Receives notifications from the office system and republishes each one as an application event
 * on the event aggregator. Every callback first logs its own name. All callbacks except Connected
 * and Disconnected then drop the notification while the application status controller reports
 * stopped. Each callback then asks the callback filter whether its event type must be suppressed,
 * and only if not does it publish. NewAudiogramAvailable also reads the current fitting context
 * and the session manager to flag how the office audiogram differs from the session's.
 */
using System;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export("OfficeCallback", typeof(IOfficeSystemCallback), IsSingleton = true)]
    class OfficeSystemCallback : IOfficeSystemCallback, ILoggable
    {
        /// <summary>
        /// Read on every callback except Connected and Disconnected. A stopped status drops the
        /// notification after logging a warning.
        /// </summary>
        private readonly IApplicationStatusController applicationStatusController;
        private readonly IEventAggregator aggregator;
        /// <summary>
        /// Decides per event type whether publishing is suppressed. It is consulted after the
        /// stopped check, so a stopped application never reaches the filter's predicates.
        /// </summary>
        private readonly ICallbackFilter callbackFilter;
        /// <summary>
        /// These are lazy so the session manager and fitting context controller are resolved only
        /// on the first audiogram notification, the only place either is used.
        /// </summary>
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<IFittingContextController> fittingContextController;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;
        private readonly Lazy<ILogging<OfficeSystemCallback>> logging;
        /// <summary>
        /// Null when no logger was injected, because the logging import is optional.
        /// </summary>
        public ILogging Logging
        {
            get { return logging?.Value; }
        }


        /// <summary>
        /// Only stores the dependencies. No Value is read here, so constructing the callback does
        /// not resolve the session manager, the fitting context controller or the logger.
        /// </summary>
        [ImportingConstructor]
        public OfficeSystemCallback(IApplicationStatusController applicationStatusController,
            IEventAggregator aggregator,
            ICallbackFilter callbackFilter,
            Lazy<ISessionManager> sessionManager,
            Lazy<IFittingContextController> fittingContextController,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles,
            [Instance(IsOptional = true)] Lazy<ILogging<OfficeSystemCallback>> logging = null)
        {
            this.applicationStatusController = applicationStatusController;
            this.aggregator = aggregator;
            this.callbackFilter = callbackFilter;
            this.sessionManager = sessionManager;
            this.fittingContextController = fittingContextController;
            this.featureToggles = featureToggles;
            this.logging = logging;
        }

        /// <summary>
        /// Connected and Disconnected skip the stopped check. Connection changes are therefore
        /// published even while the application is stopped, unless the filter suppresses them.
        /// </summary>
        public void Connected(OfficeConnectionKey connection, OfficeCapabilities capabilities)
        {
            LogEvent();

            if (callbackFilter.ShouldStopPropagation<OfficeConnectedEvent>()) { return; }

            aggregator.Publish(
                new OfficeConnectedEvent
                {
                    Connection = connection,
                    Capabilities = capabilities
                });
        }

        public void Disconnected(OfficeConnectionKey connection)
        {
            LogEvent();

            if (callbackFilter.ShouldStopPropagation<OfficeDisconnectedEvent>()) { return; }

            aggregator.Publish(
                new OfficeDisconnectedEvent
                {
                    Connection = connection
                });
        }

        public void NoahDisconnectRequest(OfficeConnectionKey connection)
        {
            LogEvent();

            // The stopped check runs before the filter, so while stopped only the warning is
            // logged and no filter predicate is evaluated.
            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<NoahDisconnectRequestEvent>()) { return; }

            aggregator.Publish(
                new NoahDisconnectRequestEvent
                {
                    ConnectionKey = connection
                });
        }

        public void NoahSwitchPatientRequest(OfficeConnectionKey connection)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<NoahSwitchPatientRequestEvent>()) { return; }

            aggregator.Publish(
                new NoahSwitchPatientRequestEvent
                {
                    ConnectionKey = connection
                });
        }

        public void NoahSwitchPatientCompleted(OfficeConnectionKey connection, bool shouldSwitch)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<NoahSwitchPatientCompletedEvent>()) { return; }

            aggregator.Publish(
                new NoahSwitchPatientCompletedEvent
                {
                    ContinueWithSwitch = shouldSwitch
                });
        }

        /// <summary>
        /// The client id array is assigned to the event as the same reference, with no copy and no
        /// null check.
        /// </summary>
        public void ClientAdded(OfficeClientId[] clientIds)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<ClientAddedEvent>()) { return; }

            aggregator.Publish(
                new ClientAddedEvent
                {
                    ClientIds = clientIds
                });
        }

        public void ClientRemoved(OfficeClientId[] clientIds)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<ClientRemovedEvent>()) { return; }

            aggregator.Publish(
                new ClientRemovedEvent
                {
                    ClientIds = clientIds
                });
        }

        /// <summary>
        /// The filter maps this event type to its data-loaded rule. Outside standalone mode the
        /// notification is therefore dropped until that condition holds.
        /// </summary>
        public void NewAudiogramAvailable(OfficeClientId clientId)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<NewAudiogramAvailableEvent>()) { return; }

            // IsFromOffice marks the event as raised by this callback. The two change flags are
            // filled in before publishing.
            var newAudiogramAvailableEvent = new NewAudiogramAvailableEvent
            {
                ClientId = clientId,
                IsFromOffice = true,
            };
            // The comparison uses whatever fitting context is current when the notification
            // arrives, not a session looked up from the client id.
            var sessionId = fittingContextController.Value.GetCurrentContext().FittingSessionId; // fittingId is a sessionId
            // The client id is passed in string form. The returned summary is a set of flags that
            // is read twice.
            var audiogramDifferencesSummary = sessionManager.Value.GetOfficeAudiogramDifferencesSummary(sessionId, clientId.ToString());
            // AudiogramChanged comes from the summary's own helper, whereas ActChanged tests only
            // the single ActChanged flag with HasFlag.
            newAudiogramAvailableEvent.AudiogramChanged = audiogramDifferencesSummary.HasAudiogramChanged();
            newAudiogramAvailableEvent.ActChanged = audiogramDifferencesSummary.HasFlag(OfficeAudiogramDifferencesSummary.ActChanged);
            aggregator.Publish(newAudiogramAvailableEvent);
        }

        public void ClientSummaryReady(OfficeClientSummary[] clients)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<ClientSummaryReadyEvent>()) { return; }

            aggregator.Publish(
                new ClientSummaryReadyEvent
                {
                    ClientSummaries = clients
                });
        }

        public void ClientChanged(OfficeClientId clientId)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            // The filter is asked about OfficeClientChangedEvent, which has a data-loaded rule,
            // while InternalOfficeClientChangedEvent is what gets published. Renaming either type
            // changes which filter rule applies here.
            if (callbackFilter.ShouldStopPropagation<OfficeClientChangedEvent>()) { return; }

            aggregator.Publish(new InternalOfficeClientChangedEvent()
            {
                ClientId = clientId
            });

        }

        public void SessionRemoved(OfficeSessionId sessionId, OfficeSessionId[] sessionIds)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<SessionRemovedEvent>()) { return; }

            aggregator.Publish(
                new SessionRemovedEvent
                {
                    SessionIds = sessionIds
                });
        }

        public void SessionAdded(OfficeSessionId[] sessionIds)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<SessionAddedEvent>()) { return; }

            aggregator.Publish(
                new SessionAddedEvent
                {
                    SessionIds = sessionIds
                });
        }

        /// <summary>
        /// The four migration callbacks follow the same pattern, each passing the same migration
        /// info object through to its own event type.
        /// </summary>
        public void MigrationAborted(OfficeMigratorInfo migrationInfo)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<MigrationAbortedEvent>()) { return; }

            aggregator.Publish(
                new MigrationAbortedEvent
                {
                    MigrationInfo = migrationInfo
                });
        }

        public void MigrationFinished(OfficeMigratorInfo migrationInfo)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<MigrationFinishedEvent>()) { return; }

            aggregator.Publish(
                new MigrationFinishedEvent
                {
                    MigrationInfo = migrationInfo
                });
        }

        public void MigrationProgress(OfficeMigratorInfo migrationInfo)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<MigrationProgressEvent>()) { return; }

            aggregator.Publish(
                new MigrationProgressEvent
                {
                    MigrationInfo = migrationInfo
                });
        }

        public void MigrationStarted(OfficeMigratorInfo migrationInfo)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<MigrationStartedEvent>()) { return; }

            aggregator.Publish(
                new MigrationStartedEvent
                {
                    MigrationInfo = migrationInfo
                });
        }

        public void UserDataChanged(OfficeUserId userId)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<UserDataChangedEvent>()) { return; }

            aggregator.Publish(
                new UserDataChangedEvent
                {
                    UserId = userId
                });
        }

        /// <summary>
        /// All five arguments are carried onto the event unchanged, including the recoverability
        /// flag and retry id supplied by the caller.
        /// </summary>
        public void OfficeErrorOccured(
            OfficeConnectionKey connectionKey,
            string source,
            OfficeError error,
            bool canRecover,
            string retryId)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<OfficeErrorOccuredEvent>()) { return; }

            aggregator.Publish(
                new OfficeErrorOccuredEvent
                {
                    ConnectionKey = connectionKey,
                    Source = source,
                    Error = error,
                    CanRecover = canRecover,
                    RetryId = retryId
                });
        }

        public void OfficeErrorRetrySuccessful(
            OfficeConnectionKey connectionKey,
            string source,
            OfficeError officeError,
            string retryId)
        {
            LogEvent();

            if (ApplicationStopped()) { return; }

            if (callbackFilter.ShouldStopPropagation<OfficeErrorRetrySuccessfulEvent>()) { return; }

            aggregator.Publish(
                new OfficeErrorRetrySuccessfulEvent
                {
                    ConnectionKey = connectionKey,
                    Source = source,
                    OfficeError = officeError,
                    RetryId = retryId
                });
        }

        /// <summary>
        /// CallerMemberName fills in the calling callback's name, so a call from ClientAdded logs "
        /// Raising Event 'ClientAdded'". Because this runs before the stopped and filter checks,
        /// dropped notifications are still logged.
        /// </summary>
        private void LogEvent([CallerMemberName] string callerMemberName = null)
        {
            this.Log().Info($" Raising Event '{callerMemberName}'");
        }

        /// <summary>
        /// Reads the status once per call and logs one warning for each notification it causes to
        /// be dropped.
        /// </summary>
        private bool ApplicationStopped()
        {
            var applicationStopped = applicationStatusController.IsStopped;
            if (applicationStopped)
            {
                this.Log().Warn($"Message ignored and not passed to the application");
            }
            return applicationStopped;
        }
    }
}
