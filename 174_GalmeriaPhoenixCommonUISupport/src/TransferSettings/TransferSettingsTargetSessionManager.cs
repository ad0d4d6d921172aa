/*
 * Owns the single temporary session that receives transferred settings. It tracks the transfer as
 * a Before, InProgress, Completed state and announces each change on the event aggregator. Callers
 * must first call PrepareTransferSettingsTargetSession, then CalculateTransferTarget, then wait
 * for the completion event, and may then call ApplyTransferToRealSession. Closing the session
 * resets the state to Before. Subscribed UI-thread events also close the session when the fitting
 * context changes or the current fitting session reloads its data, and they keep EUS data in step
 * on requery.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    [Export(typeof(ITransferSettingsTargetSessionManager), IsSingleton = true)]
    public class TransferSettingsTargetSessionManager : ITransferSettingsTargetSessionManager, ILoggable
    {
        /// <summary>
        /// This starts at Before and is changed only through the TransferState setter, so every
        /// transition is published.
        /// </summary>
        private TransferSettingsState transferState;
        private readonly Lazy<ITransferSettingsManager> transferSettingsManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ICustomLabels> customLabelsSupport;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IEventAggregator> eventBroker;
        private readonly Lazy<ICROSSupport> crosSupport;
        /// <summary>
        /// This is optional and may be null, so Logging also returns null when no logger is
        /// injected.
        /// </summary>
        private readonly Lazy<ILogging<TransferSettingsTargetSessionManager>> logging;
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// A null value means there is no open target session. Prepare sets it and
        /// CloseTransferSettingsTargetSession clears it.
        /// </summary>
        private TemporarySessionId tsCurrentTargetSession;



        [ImportingConstructor]
        public TransferSettingsTargetSessionManager(
            Lazy<ITransferSettingsManager> transferSettingsManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ICustomLabels> customLabelsSupport,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<ICROSSupport> crosSupport,
            Lazy<IEventAggregator> eventBroker,
            [Instance(IsOptional = true)] Lazy<ILogging<TransferSettingsTargetSessionManager>> logging = null
            )
        {
            this.logging = logging;
            this.transferSettingsManager = transferSettingsManager;
            this.temporarySessionManager = temporarySessionManager;
            this.customLabelsSupport = customLabelsSupport;
            this.provideFittingSession = provideFittingSession;
            this.crosSupport = crosSupport;
            this.eventBroker = eventBroker;



            // The field is assigned directly rather than through the property, so no state event
            // is published during construction.
            transferState = TransferSettingsState.Before;

            Subscribe();
        }

        public TransferSettingsState TransferState
        {
            get => transferState;
            // Repeated assignments of the same state are dropped, so subscribers see only real
            // transitions. For example, closing twice publishes Before at most once.
            private set
            {
                if (value == transferState)
                {
                    return;
                }

                transferState = value;
                eventBroker.Value.Publish(new TransferSettingsStateChangedEvent
                { State = value });
            }
        }

        public string GetSessionId()
        {
            return tsCurrentTargetSession?.SessionId;
        }

        private void Subscribe()
        {
            // Every handler runs on the UI thread, so state changes made by these handlers happen
            // there.
            eventBroker.Value.Subscribe<SessionDataLoadedEvent>(OnSessionDataLoaded, EventThread.UIThread);
            eventBroker.Value.Subscribe<FittingContextChangedEvent>(OnFittingContextChanged, EventThread.UIThread);
            eventBroker.Value.Subscribe<TransferSettingsCompletedEvent>(OnTransferSettingsCompleted, EventThread.UIThread);
            eventBroker.Value.Subscribe<InstrumentSettingsRequerySuggestedEvent>(InstrumentSettingsRequerySuggested, EventThread.UIThread);
        }

        /// <summary>
        /// This method will copy the temporary EUS settings into the actual
        /// when there is a requery since we need the correct eus values for importing 
        /// the current device and avoid a case where previous eus (i.e previous changes in the EUS dialog)
        /// are not used.
        /// </summary>
        /// <param name="e">Event that describes the requery.</param>
        private void InstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            string targetSessionId = GetSessionId();

            // EUS data is copied only when the requery concerns the current fitting session and a
            // target session exists, with the fitting session as the source.
            if (provideFittingSession.Value.SessionId == e.FittingSessionId && targetSessionId != null)
            {
                temporarySessionManager.Value.CopyEusData(provideFittingSession.Value.SessionId, targetSessionId);
            }
        }

        private void OnTransferSettingsCompleted(TransferSettingsCompletedEvent e)
        {
            // A completion event that arrives after the session was closed is ignored.
            if (tsCurrentTargetSession == null)
            {
                return;
            }

            if (e.FittingSessionId != tsCurrentTargetSession.SessionId) // Event must have been generated by the TSTS, if not, throw exception.
            {
                throw new InvalidOperationException(
                    "Detected non-declared target session in Transfer Setting completion event: potential multiple instances of " + this.GetType());
            }

            // A failed calculation throws and leaves the state at InProgress.
            if (!e.CompletedResult.Success)
            {
                throw new InvalidOperationException(
                    "Transfer Settings has failed to calculate its output for target session");
            }

            // This is the only transition to Completed, and it is reached only for a matching,
            // successful event.
            TransferState = TransferSettingsState.Completed;
        }

        public void CloseTransferSettingsTargetSession()
        {
            if (tsCurrentTargetSession == null)
                return;

            // The temporary session is closed only if the manager still reports it as active, but
            // the state and field are reset in either case.
            if (temporarySessionManager.Value.IsActiveSession(tsCurrentTargetSession))
                temporarySessionManager.Value.CloseTemporarySession(tsCurrentTargetSession);

            TransferState = TransferSettingsState.Before;
            tsCurrentTargetSession = null;
        }

        /// <summary>
        /// This needs an open target session and a non-blank source id. It refreshes the source's
        /// custom labels, finds the CROS transmitter side in the target, and sets the state to
        /// InProgress. It then starts the transfer, whose result arrives later through
        /// TransferSettingsCompletedEvent.
        /// </summary>
        public void CalculateTransferTarget(string sourceSessionId, string[] configurationFileNames)
        {
            if (tsCurrentTargetSession == null)
            {
                throw new ArgumentException("Name");
            }

            if (string.IsNullOrWhiteSpace(sourceSessionId))
            {
                throw new ArgumentException($"{nameof(sourceSessionId)} must not be null or whitespace", nameof(sourceSessionId));
            }

            customLabelsSupport.Value.UpdateDefaultCustomLabels(sourceSessionId);

            var targetStrictSide = CrosTransmitterSelectionSide(tsCurrentTargetSession.SessionId);

            TransferState = TransferSettingsState.InProgress;
            transferSettingsManager.Value.TransferSettings(sourceSessionId, tsCurrentTargetSession.SessionId, targetStrictSide, configurationFileNames);
        }

        /// <summary>
        /// Left is checked before Right, so if CROS is selected on both sides Left is returned. The
        /// result is null when neither side is selected.
        /// </summary>
        private StrictSide? CrosTransmitterSelectionSide(string sessionId)
        {
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                if (crosSupport.Value.IsCrosSelected(side, sessionId))
                {
                    return side;
                }
            }

            return null;
        }

        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            using (((ISensorLogging)this.Log()).CreatePerformanceSensor(
                sensorName: "EventHandler",
                description: "SessionDataLoadedEvent+TransferSettingsTargetSessionManager"))
            {

                // Data loaded for other sessions is ignored. Only a reload of the current fitting
                // session closes the target session.
                if (e.FittingSessionId == provideFittingSession.Value.SessionId)
                {
                    CloseTransferSettingsTargetSession();
                }
            }
        }

        private void OnFittingContextChanged(FittingContextChangedEvent a)
        {
            // Every fitting context change closes the target session, whatever the event contents.
            CloseTransferSettingsTargetSession();
        }

        /// <summary>
        /// This needs no open session and the state at Before, which holds after construction or
        /// after a close. originalSessionId is passed straight to StartTemporarySession.
        /// </summary>
        public void PrepareTransferSettingsTargetSession(string originalSessionId = null)
        {
            if (tsCurrentTargetSession != null)
            {
                throw new ArgumentException($"Temporary session with id: {tsCurrentTargetSession.SessionId} has not been closed yet! Close it first if you intend to recreate temporary for {TemporarySessionOwner.CommonOwners.TransferSettingsTarget.Name}");
            }

            if (TransferState != TransferSettingsState.Before)
            {
                throw new InvalidOperationException("Creating new Transfer Settings target session when actual operation is neither confirmed nor rejected is forbidden.");
            }

            tsCurrentTargetSession = temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.TransferSettingsTarget, false, originalSessionId);
        }

        /// <summary>
        /// Data flows from the temporary target session into the current fitting session. The
        /// target session stays open afterwards.
        /// </summary>
        public void ApplyTransferToRealSession()
        {
            if (tsCurrentTargetSession == null)
            {
                throw new InvalidOperationException("Temporary session must exist before applying transfer to real session.");
            }

            temporarySessionManager.Value.CopyData(tsCurrentTargetSession.SessionId, provideFittingSession.Value.SessionId);
        }
    }
}
