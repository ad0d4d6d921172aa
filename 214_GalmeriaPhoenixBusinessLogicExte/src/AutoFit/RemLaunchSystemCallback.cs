/*
 * Receives status callbacks from the REM system layer for a launched REM module and forwards them
 * to the fitting engine event broker. Each handler first maps the REM session id to a fitting
 * session id through the connection storage. If no mapping exists, it logs a warning and drops the
 * callback. Prescription and target requests read the fitting session and send data back to the
 * REM module through the launcher. Target work runs on the events scheduler and records a usage
 * log event. The activity and probe guide callbacks throw NotSupportedException. All services are
 * held as Lazy values, so each is resolved only when a callback first uses it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using static System.FormattableString;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    /// <summary>
    /// Auto-Fit RemSystemCallback implementation.
    /// </summary>
    [Export("RemLaunchSystemCallbackImplementation", typeof(IRemSystemCallback), IsSingleton = true)]
    internal class RemLaunchSystemCallback : IRemSystemCallback, ILoggable
    {
        private readonly Lazy<IFittingEngineEventBroker> eventBroker;
        private readonly Lazy<IRemConnectionStorage> remConnectionStorage;
        private readonly Lazy<ITargetSource> targetSource;
        private readonly Lazy<IRemModuleLauncher> remModuleLauncher;
        private readonly Lazy<ISessionStorage> sessionStorage;
        private readonly Lazy<IApplicationUsageLogging> usageLogging;
        /// <summary>
        /// Scheduler for the target request work; the importing constructor supplies
        /// TaskScheduler.Default, while the other constructor lets a caller pass its own, for
        /// example one that runs the work inline.
        /// </summary>
        private readonly TaskScheduler eventsTaskScheduler;

        /// <inheritdoc />
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemLaunchSystemCallback"/> class.
        /// </summary>
        /// <param name="eventBroker">The eventBroker.</param>
        /// <param name="remConnectionStorage">The remConnectionStorage.</param>
        /// <param name="targetSource">The targetSource.</param>
        /// <param name="remModuleLauncher">The remModuleLauncher.</param>
        /// <param name="sessionStorage">The sessionStorage.</param>
        /// <param name="usageLogging">The usageLogging.</param>
        /// <param name="logging">The logging service.</param>
        [ImportingConstructor]
        public RemLaunchSystemCallback(
            Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<IRemConnectionStorage> remConnectionStorage,
            Lazy<ITargetSource> targetSource,
            Lazy<IRemModuleLauncher> remModuleLauncher,
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IApplicationUsageLogging> usageLogging,
            [Instance(IsOptional = true)] ILogging<RemLaunchSystemCallback> logging = null)
            : this(eventBroker, remConnectionStorage, targetSource, remModuleLauncher, sessionStorage, usageLogging, TaskScheduler.Default, logging)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemLaunchSystemCallback"/> class.
        /// </summary>
        /// <param name="eventBroker">The eventBroker.</param>
        /// <param name="remConnectionStorage">The remConnectionStorage.</param>
        /// <param name="targetSource">The targetSource.</param>
        /// <param name="remModuleLauncher">The remModuleLauncher.</param>
        /// <param name="sessionStorage">The sessionStorage.</param>
        /// <param name="usageLogging">The usageLogging.</param>
        /// <param name="eventsTaskScheduler">The eventsTaskScheduler.</param>
        /// <param name="logging">The logging service.</param>
        public RemLaunchSystemCallback(
            Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<IRemConnectionStorage> remConnectionStorage,
            Lazy<ITargetSource> targetSource,
            Lazy<IRemModuleLauncher> remModuleLauncher,
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IApplicationUsageLogging> usageLogging,
            TaskScheduler eventsTaskScheduler,
            ILogging logging)
        {
            // Only the Lazy wrappers are stored here, so none of the wrapped services is created
            // by construction.
            this.eventBroker = eventBroker;
            this.remConnectionStorage = remConnectionStorage;
            this.targetSource = targetSource;
            this.remModuleLauncher = remModuleLauncher;
            this.sessionStorage = sessionStorage;
            this.usageLogging = usageLogging;
            this.eventsTaskScheduler = eventsTaskScheduler;
            Logging = logging;
        }

        /// <inheritdoc/>
        public void ErrorOccurred(string remSessionId, RemErrorDescriptor remErrorDescriptor)
        {
            // The raw event is logged before the session lookup, so it is recorded even when the
            // REM session turns out to be unknown.
            string message = Invariant($"HAL callback: event->IRemSystemCallback{nameof(IRemSystemCallback.ErrorOccurred)}, remSessionId->{remSessionId}, remErrorDescriptor->{remErrorDescriptor.ToString()}");
            this.Log().Info(message);
            // An unknown REM session id ends the callback after a warning; no broker event is
            // raised in that case.
            if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out string sessionId))
            {
                this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
                return;
            }

            // Only the fitting session id reaches the broker; the error descriptor is kept only in
            // the log line above.
            eventBroker.Value.RemLaunchErrorOccurred(sessionId);
        }

        /// <inheritdoc/>
        public void StoreDataCompleted(string remSessionId, bool isSuccess)
        {
            // Unlike the other logged callbacks, this log line carries neither the session id nor
            // the success flag.
            this.Log().Info(Invariant($"HAL callback: event->IRemSystemCallback{nameof(IRemSystemCallback.StoreDataCompleted)}"));
            if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out string sessionId))
            {
                this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
                return;
            }

            // The success flag is passed through unchanged so broker listeners can tell a failed
            // store from a successful one.
            eventBroker.Value.RemStoreDataCompleted(sessionId, isSuccess);
        }

        /// <inheritdoc/>
        public void RemSystemStatusChanged(string remSessionId, RemSystemState remSystemState)
        {
            string message = Invariant($"HAL callback: event->{nameof(IRemSystemCallback.RemSystemStatusChanged)}, remSessionId->{remSessionId}, remSystemState->{remSystemState.ToString()}");
            this.Log().Info(message);
            if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out string sessionId))
            {
                this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
                return;
            }

            // The state is translated into one of several broker events by the connection status
            // switch below.
            NotifyRemSystemStatusChanged(sessionId, remSystemState);
        }

        /// <inheritdoc/>
        public void RemSystemCapabilityStatusChanged(string remSessionId, RemCapability capability, RemCapabilityValue newValue)
        {
            // This callback writes no info log before the lookup, so only a failed lookup leaves a
            // trace in the log.
            if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out string sessionId))
            {
                this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
                return;
            }

            // The broker receives just the fitting session id, not the capability or its new
            // value.
            eventBroker.Value.RemLaunchCapabilityStatusChanged(sessionId);
        }

        /// <inheritdoc/>
        public void RemSessionOpened(string remSessionId)
        {
            string message = Invariant($"HAL callback: event->IRemSystemCallback{nameof(IRemSystemCallback.RemSessionOpened)}, remSessionId->{remSessionId}.");
            this.Log().Info(message);
            if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out string sessionId))
            {
                this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
                return;
            }

            // Both ids are passed, so broker listeners get the REM session id without a second
            // storage lookup.
            eventBroker.Value.RemLaunchSessionOpened(sessionId, remSessionId);
        }

        /// <inheritdoc/>
        public void RemActivityStatusChanged(string remSessionId, RemActivityState remActivityState)
        {
            // Every call throws, because a launched REM module does not handle activity changes
            // through this callback.
            throw new NotSupportedException($"{nameof(IRemSystemCallback.RemActivityStatusChanged)} is not supported for Rem Launch");
        }

        /// <inheritdoc/>
        public void PrescriptionDataRequested(string remSessionId)
        {
            if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out string fittingSessionId))
            {
                this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
                return;
            }

            // The session is opened for reading only, since the prescription is derived from it
            // and nothing is written back.
            var fittingSessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);

            // If no prescription data can be built, nothing is sent and the method goes straight
            // to showing the module.
            if (targetSource.Value.TryGetPrescriptionData(fittingSessionData, out RemSetPrescriptionData prescriptionData))
            {
                remModuleLauncher.Value.SendPrescriptionDataToRem(remSessionId, prescriptionData);
            }

            // The module is shown in every case where the session is found, and only after any
            // prescription data has been sent.
            remModuleLauncher.Value.ShowModule(remSessionId);
        }

        /// <inheritdoc/>
        public void TargetRequested(string remSessionId, RequestTargetInfo requestTargetInfo)
        {
            if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out string fittingSessionId))
            {
                this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
                return;
            }

            // The session data is read on the calling thread before scheduling, and the task works
            // on that captured copy of the reference.
            var fittingSessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);

            // The callback returns without waiting for this work. Because the task is not kept,
            // any exception thrown inside it stays on that task. DenyChildAttach stops tasks
            // started inside the work from attaching to it as children.
            Task.Factory.StartNew(
                () =>
                {
                    if (targetSource.Value.TryGetTargetData(fittingSessionData, requestTargetInfo, out RemSetTargetData targetData))
                    {
                        remModuleLauncher.Value.SendTargetDataToRem(remSessionId, targetData);

                        // The usage event is logged only after target data was actually sent. It
                        // is passed as a factory so that building the event also happens inside
                        // the try block of AddUsageLogPoint.
                        AddUsageLogPoint(() => AutoFitUsageLogEventFactory.CreateTargetDataSentToRemEvent(fittingSessionId, targetData));
                    }
                }, 
                CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                eventsTaskScheduler);
        }

        /// <inheritdoc/>
        public void ProbeGuideClosed(string remSessionId)
        {
            throw new NotSupportedException($"{nameof(IRemSystemCallback.ProbeGuideClosed)} is not supported for Rem Launch");
        }

        /// <inheritdoc/>
        public void ProbeGuideStaleData(string remSessionId)
        {
            throw new NotSupportedException($"{nameof(IRemSystemCallback.ProbeGuideStaleData)} is not supported for Rem Launch");
        }

        /// <inheritdoc/>
        public void ProbeGuideStatus(string remSessionId, StrictSide? side, ProbeGuideStatus status)
        {
            throw new NotSupportedException($"{nameof(IRemSystemCallback.ProbeGuideStatus)} is not supported for Rem Launch");
        }

        /// <inheritdoc/>
        public void ProbeGuideValue(string remSessionId, double distance, bool isPlacementCorrect)
        {
            throw new NotSupportedException($"{nameof(IRemSystemCallback.ProbeGuideValue)} is not supported for Rem Launch");
        }

        /// <summary>
        /// Maps the connection status to one broker call per value. For example, ConnectionLost
        /// raises RemModuleConnectionLost for the fitting session.
        /// </summary>
        private void NotifyRemSystemStatusChanged(string fittingSessionId, RemSystemState remSystemState)
        {
            switch (remSystemState.RemConnectionStatus)
            {
                case RemConnectionStatus.Connected:
                    eventBroker.Value.RemModuleConnected(fittingSessionId);
                    break;
                case RemConnectionStatus.Disconnected:
                    eventBroker.Value.RemModuleDisconnected(fittingSessionId);
                    break;
                case RemConnectionStatus.ConnectionLost:
                    eventBroker.Value.RemModuleConnectionLost(fittingSessionId);
                    break;
                case RemConnectionStatus.ModuleAlreadyRunning:
                    eventBroker.Value.RemModuleAlreadyRunning(fittingSessionId);
                    break;
                case RemConnectionStatus.ModuleActivated:
                    eventBroker.Value.RemModuleActivated(fittingSessionId);
                    break;
                default:
                    // Any status not listed above is logged as an error, and no broker event is
                    // raised.
                    this.Log().Error("Invalid RemConnectionStatus value: " + remSystemState.RemConnectionStatus + " in session " + fittingSessionId);
                    break;
            }
        }

        /// <summary>
        /// Both the factory call and TrackEvent run inside one try block, so a failure in either is
        /// logged instead of reaching the target send path.
        /// </summary>
        private void AddUsageLogPoint<T>(Func<T> logFactory)
            where T : UsageLoggingEventBase
        {
            try
            {
                usageLogging.Value.TrackEvent(logFactory());
            }
            catch (Exception ex)
            {
                this.Log().Error("Exception thrown while trying to add usage logging point.", ex);
            }
        }
    }
}
