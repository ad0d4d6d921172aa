/*
 * Turns hardware connection notifications for a medium connection into per-side instrument state
 * in the session storage, then announces changes through the UI callbacks. The error and state
 * handlers open a write transaction on the session by medium connection id, change
 * InstrumentConnectionState entries, commit, and then raise a callback. If no session exists, the
 * signal is logged and dropped. Communication errors mark the affected sides as
 * medium-disconnected and wait while their battery and smart speaker subscriptions are removed.
 * Communication-state flags are filtered against a static ignore list and then mapped to a
 * persistence or flush status.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// Implementation of HAL event callbacks (IHIConnectionCallbacks). Broadcasts events using
    /// IUICallbacks
    /// </summary>
    [Export(typeof(IHIConnectionCallbacks), IsSingleton = true)]
    public sealed class HalConnectionCallbacks : IHIConnectionCallbacks, ILoggable
    {
        private readonly IUICallbacks callbacks;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IBatteryUtlServiceFacade batteryUtlServiceFacade;
        private readonly ISmartSpeakerModuleUTLService smartSpeakerModuleUTLService;
        /// <summary>
        /// Used for structured communication-error logging; the constructor also exposes its
        /// UnderlyingLogger as Logging.
        /// </summary>
        private readonly ILoggingSupport<HalConnectionCallbacks> loggingSupport;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public HalConnectionCallbacks(
            IUICallbacks callbacks,
            IMediumConnectionStorage mediumConnectionStorage,
            IBatteryUtlServiceFacade batteryUtlServiceFacade,
            ISmartSpeakerModuleUTLService smartSpeakerModuleUTLService,
            ILoggingSupport<HalConnectionCallbacks> loggingSupport)
        {
            this.callbacks = callbacks;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.batteryUtlServiceFacade = batteryUtlServiceFacade;
            this.smartSpeakerModuleUTLService = smartSpeakerModuleUTLService;
            this.loggingSupport = loggingSupport;
            this.Logging = loggingSupport.UnderlyingLogger;
        }

        /// <summary>
        /// Only logs. Connection status is changed by CommunicationError and
        /// CommunicationStatesChanged, not here.
        /// </summary>
        public void ConnectionStateChanged(string mediumConnectionId, string port, Phoenix.BusinessLogic.HIConnection.ConnectionState connectionState)
        {
            this.Log().Debug("ConnectionStateChanged is ignored");
            this.Log().Debug("HAL ConnectionState on {0}:{1} -> {2},", mediumConnectionId, port, connectionState);
        }

        /// <summary>
        /// Logs the error, finds the sides that lose connection, marks them MediumDisconnect and
        /// raises one status-with-error callback only if at least one side's state warrants it.
        /// </summary>
        public void CommunicationError(string mediumConnectionId, string port, string errorId, string infoMessage, bool recoverable, Phoenix.BusinessLogic.HIConnection.AdditionalErrorInformation additionalErrorInformation)
        {
            this.loggingSupport.CommunicationError(mediumConnectionId, new CommunicationErrorLogData(port, errorId, infoMessage, recoverable));

            // The error is already logged above, so a late error for a closed connection is simply
            // dropped.
            if (!this.mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionId, out IMediumConnectionSessionTransaction sessionTransaction))
            {
                this.Log().Debug($"CommunicationError received when there is not medium connection. Medium connection id: {mediumConnectionId} port: {port}. (this can happen if we just closed the medium connection but there still was an error in the queue.)");
                return;
            }

            // The transaction is disposed on every path, but it is committed only when stateChange
            // is set.
            using (sessionTransaction)
            {
                InstrumentConnectionState? connectionState = sessionTransaction.Session.GetConnectionState(port);
                // A port the session knows gives its recorded side; an unknown port is mapped as a
                // wired port, which may still yield null.
                StrictSide? sideConnecting = connectionState != null ? sessionTransaction.Session.GetConnectionSide(port) : MediumUtils.WiredMediumPortToSide(port);

                CommunicationErrorCode errorCode = MediumUtils.ErrorIdToErrorCode(errorId);

                StrictSide[] affectedSides = GetSidesLosingConnection(sideConnecting, sessionTransaction.Session, errorCode);

                bool stateChange = false;
                Sideable<CommunicationErrorInfo> communicationErrors = new Sideable<CommunicationErrorInfo>();
                foreach (StrictSide side in affectedSides)
                {
                    // The variable is reused here to hold each affected side's own state,
                    // replacing the port lookup above.
                    connectionState = sessionTransaction.Session.ConnectionState.Value(side);
                    // Missing or fully disconnected sides get no error entry and are not
                    // unsubscribed.
                    if (connectionState is null || connectionState.ConnectionStatus == InstrumentConnectionStatus.Disconnected)
                    {
                        continue;
                    }

                    // Medium should be considered disconnected...
                    if (connectionState.ConnectionStatus != InstrumentConnectionStatus.MediumDisconnect)
                    {
                        connectionState.ConnectionStatus = InstrumentConnectionStatus.MediumDisconnect;
                        stateChange = true;
                    }
                    else if (connectionState.ConnectionStatus == InstrumentConnectionStatus.MediumDisconnect && Utils.IsMediumDisconnected(errorCode))
                    {
                        // A side already in MediumDisconnect re-triggers the notification only
                        // when this error is itself a medium-disconnect error. Other errors on
                        // such a side are recorded but are reported only if another side changed.
                        stateChange = true;
                    }

                    // The error is recorded for every side that was not skipped, even one whose
                    // status did not change.
                    communicationErrors.Assign(side, new CommunicationErrorInfo() { ErrorCode  = errorCode, AdditionalInfo = infoMessage });

                    // This call blocks until the unsubscriptions finish, once per side, inside the
                    // open transaction.
                    UnsubscribeFromUtlEvents(sessionTransaction.Session, side);
                }

                if (stateChange)
                {
                    // The commit happens before subscribers are notified with the session and the
                    // per-side errors.
                    sessionTransaction.Commit();

                    this.callbacks.RaiseConnectionStatusWithError(sessionTransaction.Session, communicationErrors);
                }
            }
        }

        /// <summary>
        /// Unsubscribe from HAL/DIAG Services callbacks to avoided multiple callbacks.
        /// DIAG Services callbacks are processed in a common event queue (FlushEngine) cuases a hang on BLE Disconnection.
        /// </summary>
        private void UnsubscribeFromUtlEvents(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
#pragma warning disable VSTHRD102 // Implement internal logic asynchronously
            // Task.Run moves the awaits off the caller's context, and Wait blocks the HAL callback
            // thread until the battery unsubscription and then the smart speaker unsubscription
            // complete. Any failure surfaces from Wait as an AggregateException.
            Task.Run(async() =>
            {
                await this.batteryUtlServiceFacade.UnsubscribeFromBatteryChangedStateEventAsync(mediumConnectionSession, new[] { side }).ConfigureAwait(continueOnCapturedContext: false);
                await this.smartSpeakerModuleUTLService.UnsubscribeFromEvent(mediumConnectionSession: mediumConnectionSession, side: side).ConfigureAwait(continueOnCapturedContext: false);
            }).Wait();
#pragma warning restore VSTHRD102 // Implement internal logic asynchronously
        }

        /// <summary>
        /// Example: the session holds sides ordered [first, second] and a medium-disconnect error
        /// comes from second, so the result is [second, first]. For a non-disconnect error reported
        /// by first, the result is [first]. If no side is known and the error is not a disconnect,
        /// the result is empty and the caller changes nothing.
        /// </summary>
        private static StrictSide[] GetSidesLosingConnection(StrictSide? sideReportingError, MediumConnectionSession mediumConnection, CommunicationErrorCode errorCode)
        {
            // Most errors are reported where the medium is disconnected (or not connected in the first place)
            if (Utils.IsMediumDisconnected(errorCode) &&
                mediumConnection.ConnectionState.Any())
            {
                // The order comes from StrictSides(); the first entry is treated as the master
                // side.
                StrictSide[] sides = mediumConnection.ConnectionState.StrictSides().ToArray();

                if (sideReportingError != null &&
                    sideReportingError != sides.FirstOrDefault())
                {
                    // Bad side is telling that connection is lost to the master, so .reverse().
                    sides = sides.Reverse().ToArray();
                }

                return sides;
            }
            else if (sideReportingError != null) // ASIC/Flush errors are reported by one instrument, only.
            {
                return new[] { sideReportingError.Value };
            }

            return Array.Empty<StrictSide>();
        }

        /// <summary>
        /// Maps HAL communication flags onto the port's side state, then commits and raises a
        /// general connection-status callback.
        /// </summary>
        public void CommunicationStatesChanged(string mediumConnectionId, string port, Phoenix.BusinessLogic.HIConnection.CommunicationStates communicationStates)
        {
            this.Log().Debug("HAL CommunicationState on {0}:{1} -> {2}", mediumConnectionId, port, communicationStates);
            if (!this.mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionId, out IMediumConnectionSessionTransaction sessionTransaction))
            {
                this.Log().Debug($"CommunicationStateChanged received when there is not medium connection. Medium connection id: {mediumConnectionId} port: {port}");
                return;
            }

            using (sessionTransaction)
            {
                InstrumentConnectionState? sideConnectionState = sessionTransaction.Session.GetConnectionState(port);

                // Returning here leaves the transaction uncommitted and raises no callback.
                if (sideConnectionState is null)
                {
                    this.Log().Warn("CommunicationStateChanged: Unknown in the medium session port:{0}. HAL signal ignored", port);
                    return;
                }

                // Only Active sides interpret the flags. For any other status the unchanged
                // session is still committed and the status is raised.
                if (sideConnectionState.ConnectionStatus == InstrumentConnectionStatus.Active)
                {
                    // The method stops without committing or raising when none of the set flags is
                    // outside ignoredStates.
                    if (!statesToPropagate.Any(predicate: relevantState => communicationStates.HasFlag(relevantState)))
                    {
                        return;
                    }

                    // The chain gives precedence in order: paired, then unpaired, then linked or
                    // not linked, then the flush transitions. Only the first matching flag is
                    // applied.
                    if (communicationStates.HasFlag(Phoenix.BusinessLogic.HIConnection.CommunicationStates.IsPaired))
                    {
                        sideConnectionState.PersistenceStatus = InstrumentPersistenceStatus.Done;
                    }
                    else if (communicationStates.HasFlag(Phoenix.BusinessLogic.HIConnection.CommunicationStates.Unpaired))
                    {
                        sideConnectionState.PersistenceStatus = InstrumentPersistenceStatus.Failed;
                    }
                    else if (communicationStates.HasFlag(Phoenix.BusinessLogic.HIConnection.CommunicationStates.Linked) ||
                             communicationStates.HasFlag(Phoenix.BusinessLogic.HIConnection.CommunicationStates.NotLinked))
                    {
                        sideConnectionState.PersistenceStatus = InstrumentPersistenceStatus.Pending;
                    }
                    else if (!TryUpdateFlushStatus(communicationStates, sideConnectionState))
                    {
                        this.Log().Warn("Ignored HAL CommunicationState: {0}", communicationStates);
                        return;
                    }
                }

                // Reached after a recognised change on an Active side, or for any non-Active side.
                sessionTransaction.Commit();

                // Queue event to all subscriber. Note that not all instances are identified as left or right,
                // hence the general "RaiseConnectionStatus" is the one firing.
                this.callbacks.RaiseConnectionStatus(sessionTransaction.Session);
            }
        }

        /// <summary>
        /// Only logs; program changes are not stored in the session.
        /// </summary>
        public void ProgramChanged(string sessionId, string port, string program)
        {
            this.Log().Debug("HAL ProgramChanged on {0}:{1} -> {2},", sessionId, port, program);
            this.Log().Warn("ProgramChanged is ignored");
        }
        /// <summary>
        /// These flags alone never make a communication state worth propagating.
        /// </summary>
        private static readonly List<Phoenix.BusinessLogic.HIConnection.CommunicationStates> ignoredStates = new()
        {
            {Phoenix.BusinessLogic.HIConnection.CommunicationStates.LinkStatus},
            {Phoenix.BusinessLogic.HIConnection.CommunicationStates.PairStatus},
            {Phoenix.BusinessLogic.HIConnection.CommunicationStates.NecLinkFaulty},
            {Phoenix.BusinessLogic.HIConnection.CommunicationStates.LeakageLinkFaulty}
        };

        /// <summary>
        /// Enum.GetValues runs once, at type initialization. Because Where is deferred, the filter
        /// against ignoredStates, which is initialized first, runs again on each enumeration.
        /// </summary>
        private static readonly IEnumerable<Phoenix.BusinessLogic.HIConnection.CommunicationStates> statesToPropagate = Enum.GetValues(typeof(Phoenix.BusinessLogic.HIConnection.CommunicationStates))
            .OfType<Phoenix.BusinessLogic.HIConnection.CommunicationStates>()
            .Where(predicate: state => !ignoredStates.Contains(state));

        /// <summary>
        /// Bluetooth connection and bonding changes are not handled by these callbacks.
        /// </summary>
        public void BleConnectionStateChanged(string sessionId, string port, Phoenix.BusinessLogic.HIConnection.BleConnectionState bleConnectionState)
        {
            //no op
        }

        public void BleBondingStateChanged(string sessionId, string port, Phoenix.BusinessLogic.HIConnection.BondingState bondingState)
        {
            //no op
        }

        /// <summary>
        /// A small flush state machine. Example: FlushToDevice plus the reflush flag becomes
        /// FlushAgain. Then Flushed moves it to FlushOngoing, FlushingToDevice moves it to
        /// FlushToDevice, and Flushed again returns it to FlushNone.
        /// </summary>
        private bool TryUpdateFlushStatus(
            Phoenix.BusinessLogic.HIConnection.CommunicationStates communicationStates,
            InstrumentConnectionState sideConnectionState)
        {
            if (communicationStates.HasFlag(Phoenix.BusinessLogic.HIConnection.CommunicationStates.FlushedThenParametersChangedThenFlushedAgain)) // Parameters changed while flush ongoing
            {
                // Any status other than FlushToDevice becomes FlushOngoing.
                sideConnectionState.FlushStatus = sideConnectionState.FlushStatus == FlushStatus.FlushToDevice ? FlushStatus.FlushAgain : FlushStatus.FlushOngoing;
                return true;
            }
            else if (communicationStates.HasFlag(Phoenix.BusinessLogic.HIConnection.CommunicationStates.FlushingToDevice)) // Flush started
            {
                // FlushingToDevice while already FlushToDevice or FlushAgain changes nothing and
                // returns false.
                if (sideConnectionState.FlushStatus == FlushStatus.FlushNone || sideConnectionState.FlushStatus == FlushStatus.FlushOngoing)
                {
                    // if we close gain through fitting then we need to do a new flush
                    // but at the same time the previously read flash values will be applied without flushing
                    // therefore we are here from NONE state
                    sideConnectionState.FlushStatus = FlushStatus.FlushToDevice;
                    return true;
                }
            }
            else if (communicationStates.HasFlag(Phoenix.BusinessLogic.HIConnection.CommunicationStates.Flushed) || communicationStates.HasFlag(Phoenix.BusinessLogic.HIConnection.CommunicationStates.FlushedConfirmed)) // Flush done
            {
                // A completed flush in FlushNone or FlushOngoing returns false.
                if (sideConnectionState.FlushStatus == FlushStatus.FlushToDevice)
                {
                    sideConnectionState.FlushStatus = FlushStatus.FlushNone;
                    return true;
                }
                else if (sideConnectionState.FlushStatus == FlushStatus.FlushAgain)
                {
                    sideConnectionState.FlushStatus = FlushStatus.FlushOngoing;
                    return true;
                }
            }
            // False makes the caller log a warning and skip the commit and callback.
            return false;
        }
    }
}
