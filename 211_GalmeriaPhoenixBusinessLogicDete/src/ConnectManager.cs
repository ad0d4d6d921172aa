/*
 * Coordinates connecting, retrying and disconnecting the selected instruments of a fitting session
 * over a communication medium, between the UI callbacks, the session stores and the connection
 * manager. Public entry points create a connect session, hold a NoahOfficeEventLock on the fitting
 * session id, read SessionData and the MediumConnectionSession, and then pick one handler: Retry
 * for a lost connection, a direct connection start for a wireless-only medium with instruments
 * already detected, or a fresh detection whose results arrive through the queued detection
 * callbacks. Changes to a MediumConnectionSession are made on a write transaction and persist only
 * after Commit. The select-and-connect path runs detection through the detect engine, compares
 * smart speaker module serials, and then either quick-connects with the after-upgrade decision
 * maker or disconnects and falls back to Retry. Disconnect calls are passed straight to
 * connectCore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    [Export("Implementation", typeof(IConnectManagerBase<IQueueExclusivityContext, Task>), IsSingleton = true)]
    internal partial class ConnectManager : IConnectManagerBase<IQueueExclusivityContext, Task>, IRemappableService, ILoggable
    {
        /// <summary>
        /// UI-facing events for connection status, detection start and completion, and auto-connect
        /// failure; also handed to each NoahOfficeEventLock.
        /// </summary>
        private readonly IUICallbacks callbacks;
        private readonly IDetectEngine detectEngine;
        /// <summary>
        /// Subscribed to the medium connection in ConnectCore once the medium is assigned.
        /// </summary>
        private readonly IHIConnectionCallbacks halCallbacks;
        /// <summary>
        /// Two decision makers injected by instance name. The standard one starts the connection
        /// when a wireless-only medium already has detected instruments. The after-upgrade one is
        /// used by the select-and-connect quick path. Lazy defers creating either until its first
        /// Value.
        /// </summary>
        private readonly Lazy<IConnectFlowDecisionMaker> connectFlowDecisionMaker;
        private readonly Lazy<IConnectFlowDecisionMaker> connectFlowAfterUpgradeDecisionMaker;
        /// <summary>
        /// Built in the constructor rather than injected. Every AssignMediumAsync and DetectAsync
        /// call in this class passes this wrapper.
        /// </summary>
        private readonly QueueingHalDetectionCallbacks halDetectionCallbacks;
        /// <summary>
        /// Resolves conflict details for each detected instrument in the quick-connect path.
        /// </summary>
        private readonly DevelopmentModelDetectionConflictsResolver conflictsResolver;
        private readonly Lazy<IRemoteAssistanceSupport> remoteAssistanceSupport;
        private readonly IQueryVariabilityModel queryVariabilityModel;
        private readonly IQueryHipcModel queryHipcModel;
        private readonly IQueryConstantsModel queryConstantsModel;
        private readonly IConnectCore connectCore;
        private readonly IMediumConnectionSessionProvider mediumConnectionSessionProvider;
        private readonly ISessionStorage sessionStorage;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IHIConnectionManager hiConnectionManager;
        /// <summary>
        /// Used by IsDataLeakage and for each detected instrument in the quick-connect path.
        /// </summary>
        private readonly INewDemoUserDetector newDemoUserDetector;
        /// <summary>
        /// Every connect entry point and Retry creates or ensures a connect session before doing
        /// any other work.
        /// </summary>
        private readonly Lazy<IConnectSessionSupport> connectSessionSupport;
        private readonly ILoggingSupport<ConnectManager> loggingSupport;

        /// <summary>
        /// Exposed for ILoggable and also passed into
        /// DetectionHelper.GetDetectInformationIfDetectable.
        /// </summary>
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public ConnectManager(
            IDetectionCallbacksWithAsyncSupport halDetectionCallbacks,
            IUICallbacks callbacks,
            IActionQueue actionQueue,
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage,
            IMediumConnectionSessionProvider mediumConnectionSessionProvider,
            [Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
            IDetectEngine detectEngine,
            QueueingHalConnectionCallbacks halCallbacks,
            [Instance("StandardConnectFlowCollector")] Lazy<IConnectFlowDecisionMaker> connectFlowDecisionMaker,
            [Instance("ConnectToSelectedFlowCollector")] Lazy<IConnectFlowDecisionMaker> connectFlowAfterUpgradeDecisionMaker,
            DevelopmentModelDetectionConflictsResolver conflictsResolver,
            Lazy<IRemoteAssistanceSupport> remoteAssistanceSupport,
            IQueryHipcModel queryHipcModel,
            IQueryVariabilityModel queryVariabilityModel,
            IQueryConstantsModel queryConstantsModel,
            IConnectCore connectCore,
            INewDemoUserDetector newDemoUserDetector,
            Lazy<IConnectSessionSupport> connectSessionSupport,
            ILoggingSupport<ConnectManager> loggingSupport)
        {
            this.hiConnectionManager = hiConnectionManager;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.mediumConnectionSessionProvider = mediumConnectionSessionProvider;

            this.callbacks = callbacks;
            this.detectEngine = detectEngine;
            this.halCallbacks = halCallbacks;
            this.connectFlowDecisionMaker = connectFlowDecisionMaker;
            this.connectFlowAfterUpgradeDecisionMaker = connectFlowAfterUpgradeDecisionMaker;
            // Wraps the injected detection callbacks together with the action queue, logger and
            // medium store. The action queue is kept only inside this wrapper.
            this.halDetectionCallbacks = new QueueingHalDetectionCallbacks(halDetectionCallbacks, actionQueue, loggingSupport.UnderlyingLogger, mediumConnectionStorage);
            this.conflictsResolver = conflictsResolver;
            this.remoteAssistanceSupport = remoteAssistanceSupport;
            this.queryHipcModel = queryHipcModel;
            this.queryVariabilityModel = queryVariabilityModel;
            this.queryConstantsModel = queryConstantsModel;
            this.connectCore = connectCore;
            this.newDemoUserDetector = newDemoUserDetector;
            this.connectSessionSupport = connectSessionSupport;
            this.loggingSupport = loggingSupport;

            Logging = loggingSupport.UnderlyingLogger;
        }

        /// <summary>
        /// Both Connect overloads funnel into ConnectCore; this one detects all selected sides.
        /// Because it is virtual, the call from TryHandleDisconnected also dispatches to any
        /// override.
        /// </summary>
        public virtual async Task Connect(IQueueExclusivityContext exclusivityContext, CommunicationMedium medium, bool enableCoreDumpQuerying)
        {
            this.Log().ThisMethodCall();
            await ConnectCore(exclusivityContext, medium, enableCoreDumpQuerying);
        }

        /// <summary>
        /// Limits the new detection to sideToConnect. ConnectCore then rebuilds the connection
        /// state with only that side.
        /// </summary>
        public async Task Connect(IQueueExclusivityContext exclusivityContext, CommunicationMedium medium, bool enableCoreDumpQuerying, StrictSide sideToConnect)
        {
            this.Log().ThisMethodCall();
            await ConnectCore(exclusivityContext, medium, enableCoreDumpQuerying, sideToConnect);
        }

        /// <summary>
        /// Handler chain where the first match wins. A lost connection goes to Retry. A recommended
        /// auto-connect clears the flag and retries. An all-NotConnected state either starts a new
        /// Connect or reports that nothing was detected. Any other state falls through to the error
        /// log. Unlike ConnectCore, a missing medium session ends the call here.
        /// </summary>
        public virtual async Task ConnectToDetectedInstruments(IQueueExclusivityContext exclusivityContext, CommunicationMedium medium, bool enableCoreDumpQuerying)
        {
            this.Log().ThisMethodCall();
            var fittingSessionId = exclusivityContext.Context;
            connectSessionSupport.Value.CreateConnectSession(fittingSessionId, ConnectScenario.Connect);
            // The lock spans the whole chain, including any awaited Connect, and is released when
            // the using block ends.
            using (new NoahOfficeEventLock(callbacks, exclusivityContext.Context))
            {
                if (!TryGetMediumSessionInConnect(fittingSessionId, out var mediumConnectionSession))
                {
                    this.Log().Info($"Leaving {nameof(ConnectToDetectedInstruments)} due to {nameof(TryGetMediumSessionInConnect)} failure.");
                    return;
                }
                if (TryHandleConnectionLostInConnect(fittingSessionId, mediumConnectionSession.ConnectionState, medium, enableCoreDumpQuerying))
                {
                    this.Log().Info($"Leaving {nameof(ConnectToDetectedInstruments)} due to {nameof(TryHandleConnectionLostInConnect)} success.");
                    return;
                }
                // TryHandleDisconnected sets this flag before it calls Connect, so a later call
                // here takes the Retry route.
                if (mediumConnectionSession.AutoConnectRecommended)
                {
                    HandleAutoConnect(fittingSessionId);
                    this.Log().Info($"Leaving {nameof(ConnectToDetectedInstruments)} due to TryHandleAutoConnect success.");
                    return;
                }
                if (await TryHandleDisconnected(fittingSessionId, exclusivityContext, mediumConnectionSession, medium, enableCoreDumpQuerying).ConfigureAwait(false))
                {
                    this.Log().Info($"Leaving {nameof(ConnectToDetectedInstruments)} due to {nameof(TryHandleDisconnected)} success.");
                    return;
                }
                this.Log().Error($"Leaving {nameof(ConnectToDetectedInstruments)} due to no handlers were able to handle request.");
            }
        }

        /// <summary>
        /// Runs detection through the detect engine and awaits its result, then decides whether to
        /// quick-connect or disconnect and retry.
        /// </summary>
        public virtual async Task ConnectToSelectedInstruments(IQueueExclusivityContext exclusivityContext, CommunicationMedium medium, bool enableCoreDumpQuerying)
        {
            this.Log().ThisMethodCall();

            var fittingSessionId = exclusivityContext.Context;
            connectSessionSupport.Value.CreateConnectSession(fittingSessionId, ConnectScenario.ConnectToSelectedInstruments);
            using (new NoahOfficeEventLock(callbacks, fittingSessionId))
            {
                // Raises the lockable-state event with false for this session before the
                // detect-and-connect step begins.
                callbacks.RaiseNoahOfficeLockableState(fittingSessionId, false);
                await HandleDetectInstrumentsAndConnectToSelectedAsync(exclusivityContext, medium, enableCoreDumpQuerying).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The Disconnect variants only log and forward to connectCore, passing the flags through
        /// unchanged.
        /// </summary>
        public virtual Task Disconnect(IQueueExclusivityContext exclusivityContext, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false)
        {
            this.Log().ThisMethodCall();
            return connectCore.Disconnect(exclusivityContext, flushData, batteryProtectionMode, clearEndUserSettings);
        }

        /// <summary>
        /// Restricts the disconnect to the given sides.
        /// </summary>
        public Task Disconnect(IQueueExclusivityContext exclusivityContext, StrictSide[] sides, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false)
        {
            this.Log().ThisMethodCall();
            return connectCore.Disconnect(exclusivityContext, sides, flushData, batteryProtectionMode, clearEndUserSettings);
        }

        public virtual Task DisconnectWithRevert(IQueueExclusivityContext exclusivityContext)
        {
            this.Log().ThisMethodCall();
            return connectCore.DisconnectWithRevert(exclusivityContext);
        }

        public virtual Task DisconnectMedium(IQueueExclusivityContext exclusivityContext)
        {
            this.Log().ThisMethodCall();
            return connectCore.DisconnectMedium(exclusivityContext);
        }

        /// <summary>
        /// Re-runs detection on the existing medium connection, in this order: verify the session,
        /// ensure the connect session, take the lock, reset the per-side state in a committed write
        /// transaction, make sure the medium is assigned, then raise status and start detection. If
        /// every selected side is already Connected, it only re-raises the current status.
        /// </summary>
        public virtual void Retry(string fittingSessionId)
        {
            this.Log().ThisMethodCall();
            if (!sessionStorage.DoesSessionExist(fittingSessionId))
            {
                this.Log().WarnNoSession(fittingSessionId);
                return;
            }

            connectSessionSupport.Value.EnsureConnectSessionCreated(fittingSessionId);

            using (new NoahOfficeEventLock(callbacks, fittingSessionId))
            {
                // Without a medium connection for the session there is nothing to retry on. The
                // else branch reports a status that carries only the fitting session id.
                if (mediumConnectionStorage.TryFindMediumConnectionForWrite(fittingSessionId, out var mcTx))
                {
                    // connectionSession is taken from the transaction and is still read after the
                    // transaction is disposed, for the medium id, connection string and assigned
                    // flag.
                    var connectionSession = mcTx.Session;
                    using (mcTx)
                    {
                        var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
                        // Returning inside the using block disposes the transaction without
                        // Commit, so the status raised is the unchanged one.
                        if (AreAllConnected(sessionData, connectionSession))
                        {
                            this.Log().Warn("Retry: All sides connected. Ignore the call");
                            callbacks.RaiseConnectionStatus(connectionSession);
                            return;
                        }

                        // Resets detection and per-side state on the transaction's session. Commit
                        // persists these changes before the medium is assigned and detection
                        // starts.
                        DisconnectPrepareToDetectAgain(connectionSession);
                        mcTx.Commit();
                    }

                    // The scan mode comes from the connection string. For example, a string
                    // containing "Participant=Hcp;RemoteAssistanceId=" gives RemoteAssistance, and
                    // any other string gives StandardMode. ConnectCore uses
                    // MediumHelper.GetScanMode instead.
                    var mode = connectionSession.MediumConnectionString.Contains("Participant=Hcp;RemoteAssistanceId=")
                        ? InstrumentScanMode.RemoteAssistance
                        : InstrumentScanMode.StandardMode;

                    // A medium that is not assigned is reassigned before detection, waiting on the
                    // task's Result. If assignment fails, or the session cannot be reloaded for
                    // write, Retry ends with a status that carries only the fitting session id.
                    if (!connectionSession.IsMediumAssigned)
                    {
                        loggingSupport.HalFacadeAssignMediumCall();
                        var isMediumAssigned = hiConnectionManager.AssignMediumAsync(connectionSession.MediumConnectionId, halDetectionCallbacks, connectionSession.MediumConnectionString).Result;
                        if (!isMediumAssigned || !mediumConnectionStorage.TryGetMediumConnectionForWrite(connectionSession.MediumConnectionId, out var writingTransaction))
                        {
                            this.Log().Warn("Retry: It's not possible to gain medium connection. Retry makes no sense");
                            callbacks.RaiseConnectionStatus(new MediumConnectionSession { FittingSessionId = fittingSessionId });
                            return;
                        }

                        using (writingTransaction)
                        {
                            // The assigned flag is written in a fresh transaction because the
                            // first one has already been disposed.
                            writingTransaction.Session.IsMediumAssigned = isMediumAssigned;
                            writingTransaction.Commit();
                        }
                    }

                    // Status is raised after the reset, so the UI sees the selected sides as
                    // InDetect before detection starts.
                    callbacks.RaiseConnectionStatus(connectionSession);

                    callbacks.RaiseDetectionStarted(fittingSessionId);
                    loggingSupport.HalFacadeDetectCalled(mcTx.MediumConnectionSessionId);
                    hiConnectionManager.DetectAsync(mcTx.MediumConnectionSessionId, halDetectionCallbacks, mode);
                }
                else
                {
                    this.Log().Warn("Retry: There is no connection. Retry makes no sense");
                    callbacks.RaiseConnectionStatus(new MediumConnectionSession { FittingSessionId = fittingSessionId });
                }
            }
        }

        /// <summary>
        /// Prepares the session for a new detection. It clears the detected instruments and adds a
        /// NotConnected state for any selected side that lacks one. Each selected side then moves
        /// to InDetect with an empty port, and the instrument is disconnected first if it was
        /// Connected, ConnectionLost or ConnectionEstablishing. Sides in the state that are not
        /// selected are left as they are. All edits are made on the caller's transaction session
        /// and persist only on its Commit.
        /// </summary>
        private void DisconnectPrepareToDetectAgain(MediumConnectionSession connectionSession)
        {
            var sessionData = sessionStorage.GetSessionForRead(connectionSession.FittingSessionId);

            connectionSession.DetectionStatus = InstrumentDetectionStatus.NotStarted;
            connectionSession.DetectedInstruments = Array.Empty<DetectedInstruments.InstrumentBase>();
            // A null InstrumentSelection makes this an empty loop, so no sides are added.
            foreach (var side in sessionData.InstrumentSelection?.StrictSides().ToArray<StrictSide>() ?? Array.Empty<StrictSide>())
            {
                if (!connectionSession.ConnectionState.HasSide(side))
                {
                    connectionSession.ConnectionState.Assign(side,
                        new InstrumentConnectionState()
                        {
                            ConnectConflicts = Array.Empty<ConnectConflictType>(),
                            ConnectionStatus = InstrumentConnectionStatus.NotConnected,
                        }
                    );
                }
            }

            // Example: selection Left and Right, state only Left Connected on port P. The first
            // loop adds Right as NotConnected. This loop disconnects port P for Left, then sets
            // both sides to InDetect with Unknown persistence and an empty port.
            foreach (var side in connectionSession.ConnectionState.StrictSides())
            {
                var value = connectionSession.ConnectionState.Value(side);
                var connectionStatus = value.ConnectionStatus;
                if (sessionData.InstrumentSelection?.Value(side) != null)
                {
                    // New detection requires instrument disconnection
                    if (connectionStatus == InstrumentConnectionStatus.Connected ||
                        connectionStatus == InstrumentConnectionStatus.ConnectionLost || 
                        connectionStatus == InstrumentConnectionStatus.ConnectionEstablishing)
                    {
                        // A side without a port cannot be disconnected by port, so it is only
                        // logged; its state is still reset below.
                        if (!string.IsNullOrEmpty(value.CommunicationPort))
                        {
                            hiConnectionManager.DisconnectAsync(
                                connectionSession.MediumConnectionId,
                                value.CommunicationPort,
                                DisconnectOption.Default);
                        }
                        else
                        {
                            this.Log().Warn("Retry: Empty port on the side {0}", side);
                        }
                    }

                    value.ConnectionStatus = InstrumentConnectionStatus.InDetect;
                    value.PersistenceStatus = InstrumentPersistenceStatus.Unknown;
                    value.CommunicationPort = string.Empty;
                }
            }
        }

        /// <summary>
        /// Mirrors Retry's own early exits: returns true when the session exists, a medium
        /// connection is found and not every selected side is Connected. AreAllConnected gives
        /// false for a null selection, so such a session counts as retryable.
        /// </summary>
        public virtual bool CanRetry(string fittingSessionId)
        {
            this.Log().ThisMethodCall();
            return sessionStorage.DoesSessionExist(fittingSessionId)
                && mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var connectionSession)
                && !AreAllConnected(sessionStorage.GetSessionForRead(fittingSessionId), connectionSession);
        }

        /// <summary>
        /// Resolution order: a missing session gives an empty Sideable. A medium connection with
        /// any state gives its own connect info. Otherwise each selected side is reported
        /// NotConnected, and without a selection the result stays empty.
        /// </summary>
        public virtual Sideable<ConnectInfo> GetConnectInfo(string fittingSessionId)
        {
            using (loggingSupport.MethodCallScope(fittingSessionId, "ConnectManager", "GetConnectInfo"))
            {
                Sideable<ConnectInfo> result = new Sideable<ConnectInfo>();
                if (!sessionStorage.DoesSessionExist(fittingSessionId))
                {
                    this.Log().WarnNoSession(fittingSessionId);
                    return result;
                }

                // A medium session with an empty ConnectionState is treated the same as having no
                // medium session.
                if (mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var connectionSession) && connectionSession.ConnectionState.Any())
                {
                    result = connectionSession.GetConnectInfo();
                }
                else
                {
                    var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
                    if (sessionData?.InstrumentSelection != null)
                    {
                        foreach (var side in (sessionData.InstrumentSelection).StrictSides())
                        {
                            result.Assign(side, new ConnectInfo { ConnectionStatus = InstrumentConnectionStatus.NotConnected });
                        }
                        this.Log().Warn("No connection info in the session{0}", fittingSessionId);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Clears the flag that sends ConnectToDetectedInstruments down the auto-connect Retry
        /// route. With no medium connection it changes nothing.
        /// </summary>
        public void ClearAutoConnectRecommended(string fittingSessionId)
        {
            this.Log().ThisMethodCall();
            if (!sessionStorage.DoesSessionExist(fittingSessionId))
            {
                this.Log().WarnNoSession(fittingSessionId);
                return;
            }

            if (mediumConnectionStorage.TryFindMediumConnectionForWrite(fittingSessionId, out var mediumConnectionSessionTransaction))
            {
                using (mediumConnectionSessionTransaction)
                {
                    mediumConnectionSessionTransaction.Session.AutoConnectRecommended = false;
                    mediumConnectionSessionTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// The answer comes entirely from newDemoUserDetector, fed with the stored session, the
        /// demo flag and the new serial number.
        /// </summary>
        public bool IsDataLeakage(string fittingSessionId, bool isDemoFlex, string newSerialNumber)
        {
            this.Log().ThisMethodCall();
            var input = new DemoUserChangedInput(sessionStorage.GetSessionForRead(fittingSessionId), isDemoFlex, newSerialNumber);
            return newDemoUserDetector.HasUserChangedForDemoInstrument(input);
        }

        #region private methods

        /// <summary>
        /// Shared body of both Connect overloads. After validating the session and handing a lost
        /// connection to Retry, it finds or creates the medium connection and assigns the medium if
        /// needed. It then marks the medium assigned and subscribes the connection callbacks.
        /// Finally it either starts the connection directly for a wireless-only medium or restarts
        /// detection for the sides to connect.
        /// </summary>
        private async Task ConnectCore(IQueueExclusivityContext exclusivityContext, CommunicationMedium medium, bool enableCoreDumpQuerying, StrictSide? specificSideToConnect = null)
        {
            var fittingSessionId = exclusivityContext.Context;
            connectSessionSupport.Value.CreateConnectSession(fittingSessionId, ConnectScenario.Connect);
            using (new NoahOfficeEventLock(callbacks, exclusivityContext.Context))
            {
                // A missing medium session is not a failure here. connectionState is then empty,
                // and the lost-connection check below returns false.
                if (!TryGetConnectionState(fittingSessionId, out var sessionData, out var connectionState))
                {
                    this.Log().Info($"Leaving {nameof(Connect)} due to {nameof(TryGetConnectionState)} failure.");
                    return;
                }
                if (TryHandleConnectionLostInConnect(fittingSessionId, connectionState, medium, enableCoreDumpQuerying))
                {
                    this.Log().Info($"Leaving {nameof(Connect)} due to {nameof(TryHandleConnectionLostInConnect)} success.");
                    return;
                }

                var mediumConnectionCreationResult = await mediumConnectionSessionProvider
                    .FindOrCreateMediumConnectionSessionAsync(fittingSessionId, medium, enableCoreDumpQuerying).ConfigureAwait(false);

                if (!mediumConnectionCreationResult.IsMediumAssigned)
                {
                    loggingSupport.HalFacadeAssignMediumCall();
                    var isMediumAssigned = await hiConnectionManager.AssignMediumAsync(
                        mediumConnectionCreationResult.MediumConnectionSessionId, halDetectionCallbacks, mediumConnectionCreationResult.MediumConnectionString);
                    // A failed assignment ends Connect without raising a status or throwing.
                    if (!isMediumAssigned)
                    {
                        return;
                    }
                }

                // Throws if the provider's result cannot be loaded for write.
                if (!mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionCreationResult.MediumConnectionSessionId, out var mcTx))
                {
                    throw new InvalidOperationException($"Unable to find medium connection for mediumConnectionId={mediumConnectionCreationResult.MediumConnectionSessionId}, fittingsessionId={fittingSessionId}");
                }
                // This change is not committed here. The open transaction passes to
                // TryHandleWirelessMediumInConnect or HandleWithDetectionInConnect, and whichever
                // one handles the call commits and disposes it.
                mcTx.Session.IsMediumAssigned = true;
                hiConnectionManager.Subscribe(mediumConnectionCreationResult.MediumConnectionSessionId, halCallbacks);
                if (await TryHandleWirelessMediumInConnect(exclusivityContext, mcTx, medium, specificSideToConnect))
                {
                    this.Log().Info($"Leaving {nameof(Connect)} due to {nameof(TryHandleWirelessMediumInConnect)} success.");
                    return;
                }
                // Example: with sideToConnect Right the list is [Right]; with no side given, it is
                // every selected side, such as [Left, Right].
                var sidesToConnect = specificSideToConnect.HasValue
                    ? new[] { specificSideToConnect.Value }
                    : sessionData.InstrumentSelection.StrictSides().ToArray();

               await HandleWithDetectionInConnect(mcTx, medium, sidesToConnect);
            }
        }

        /// <summary>
        /// Succeeds when the session exists and has selected instruments. It outputs the medium
        /// session's connection state, or an empty Sideable when there is no medium session.
        /// </summary>
        private bool TryGetConnectionState(string fittingSessionId, out SessionData sessionData, out Sideable<InstrumentConnectionState> connectionState)
        {
            sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                this.Log().WarnNoSession(fittingSessionId);
                {
                    connectionState = null;
                    return false;
                }
            }

            if (!HasSelectedInstruments(sessionData))
            {
                this.Log().Error("No instrument selected. Connect is not possible: {0}", fittingSessionId);
                connectionState = null;
                return false;
            }

            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var connectionSession))
            {
                this.Log().Info("No instrument mediumConnectionSession is available. {0}", fittingSessionId);
            }

            connectionState = connectionSession?.ConnectionState ?? new Sideable<InstrumentConnectionState>();
            return true;
        }
        
        /// <summary>
        /// Stricter than TryGetConnectionState: a missing medium session is also a failure, since
        /// the caller then reads that session's connection state, auto-connect flag and detected
        /// instruments.
        /// </summary>
        private bool TryGetMediumSessionInConnect(string fittingSessionId, out MediumConnectionSession mediumConnectionSession)
        {
            var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                this.Log().WarnNoSession(fittingSessionId);
                mediumConnectionSession = null;
                return false;
            }

            if (!HasSelectedInstruments(sessionData))
            {
                this.Log().Error("No instrument selected. Connect is not possible: {0}", fittingSessionId);
                mediumConnectionSession = null;
                return false;
            }

            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out mediumConnectionSession))
            {
                this.Log().Info("No instrument mediumConnectionSession is available. AutoConnect is not possible: {0}", fittingSessionId);
                mediumConnectionSession = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles only a wireless-only medium with at least one selected instrument already
        /// detected. In that case it commits and disposes the transaction, starts the connection
        /// with the standard decision maker and returns true. Otherwise it leaves the transaction
        /// open and returns false.
        /// </summary>
        private async Task<bool> TryHandleWirelessMediumInConnect(IQueueExclusivityContext exclusivityContext, IMediumConnectionSessionTransaction mediumConnectionTx, CommunicationMedium medium, StrictSide? specificSideToConnect = null)
        {
            {
                var fittingSessionId = exclusivityContext.Context;
                var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
                // For a single-side connect, clears the communication port of the side returned by
                // Flip. This edit persists only on the wireless path, because
                // HandleWithDetectionInConnect replaces ConnectionState.
                if(specificSideToConnect != null)
                {
                    var flippedSpecificSideToConnect = specificSideToConnect.Value.Flip();
                    if (mediumConnectionTx?.Session?.ConnectionState?.Value(flippedSpecificSideToConnect) != null)
                    {
                        mediumConnectionTx.Session.ConnectionState.Value(flippedSpecificSideToConnect).CommunicationPort = null;
                    }
                }

                if (MediumHelper.IsWirelessOnlyMedium(medium) && IsAnySelectedInstrumentDetected(mediumConnectionTx.Session, sessionData))
                {
                    mediumConnectionTx.Commit();
                    mediumConnectionTx.Dispose();
                    this.Log().Debug("Connect/TryHandleWirelessMediumInConnect/IsWireless/StartingConnection");
                    await connectCore.StartConnection(exclusivityContext, this.connectFlowDecisionMaker.Value, mediumConnectionTx.MediumConnectionSessionId)
                        .ConfigureAwait(false);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Rebuilds ConnectionState from scratch, so sides not in sidesToConnect are dropped. The
        /// current detected instruments are kept as ExpectedInstrumentsForDetectionWithAutoConnect
        /// and then cleared. After commit and dispose, it raises status and detection-started and
        /// runs detection with the medium's scan mode.
        /// </summary>
        private async Task HandleWithDetectionInConnect(IMediumConnectionSessionTransaction mediumConnectionTx, CommunicationMedium medium, params StrictSide[] sidesToConnect)
        {
            mediumConnectionTx.Session.ConnectionState = new Sideable<InstrumentConnectionState>() ;
            foreach(StrictSide side in sidesToConnect)
            {
                var newState = new InstrumentConnectionState
                {
                    ConnectConflicts = Array.Empty<ConnectConflictType>(),
                    ConnectionStatus = InstrumentConnectionStatus.InDetect,
                    PersistenceStatus = InstrumentPersistenceStatus.Unknown,
                    CommunicationPort = string.Empty,
                };
                mediumConnectionTx.Session.ConnectionState.Assign(side, newState);
            }
            mediumConnectionTx.Session.DetectionStatus = InstrumentDetectionStatus.NotStarted;
            // The copy must happen before DetectedInstruments is replaced with an empty array on
            // the next line.
            mediumConnectionTx.Session.ExpectedInstrumentsForDetectionWithAutoConnect = mediumConnectionTx.Session.DetectedInstruments;
            mediumConnectionTx.Session.DetectedInstruments = Array.Empty<DetectedInstruments.InstrumentBase>();
            mediumConnectionTx.Commit();
            mediumConnectionTx.Dispose();

            callbacks.RaiseConnectionStatus(mediumConnectionTx.Session);
            this.Log().Debug("Connect/HandleWithDetectionInConnect/StartingDetection/WithAutoConnect");
            callbacks.RaiseDetectionStarted(mediumConnectionTx.Session.FittingSessionId);
            loggingSupport.HalFacadeDetectCalled(mediumConnectionTx.MediumConnectionSessionId);
            await hiConnectionManager.DetectAsync(mediumConnectionTx.MediumConnectionSessionId, halDetectionCallbacks, MediumHelper.GetScanMode(medium)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true, after storing the medium in the existing session and running Retry, when
        /// any side is ConnectionLost. It returns false otherwise, including for an empty state.
        /// </summary>
        private bool TryHandleConnectionLostInConnect(string fittingSessionId, Sideable<InstrumentConnectionState> connectionState,
            CommunicationMedium medium, bool enableCoreDumpQuerying)
        {
            if (!connectionState.Any(e => e.ConnectionStatus == InstrumentConnectionStatus.ConnectionLost))
            {
                return false;
            }

            this.Log().Warn("Application tries to call Connect for session with lost connection. Try to Retry instead...");
            // The medium and core-dump flag of this call are stored in the existing session before
            // Retry runs, since Retry takes no medium argument.
            mediumConnectionSessionProvider.UpdateMediumInExistingSession(fittingSessionId, medium, enableCoreDumpQuerying);
            Retry(fittingSessionId);
            return true;
        }

        /// <summary>
        /// Clears AutoConnectRecommended in its own committed transaction before Retry, so the next
        /// call does not take this route again for the same flag.
        /// </summary>
        private void HandleAutoConnect(string fittingSessionId)
        {
            if (!mediumConnectionStorage.TryFindMediumConnectionForWrite(fittingSessionId, out var mediumConnectionSessionTransaction))
            {
                this.Log().Warn("No instrument mediumConnectionSession is available, but previously was retrieved. AutoConnect is not possible: {0}", fittingSessionId);
                return;
            }
            using (mediumConnectionSessionTransaction)
            {
                mediumConnectionSessionTransaction.Session.AutoConnectRecommended = false;
                mediumConnectionSessionTransaction.Commit();
            }

            this.Log().Info($"Going with Retry.");
            Retry(fittingSessionId);
        }

        /// <summary>
        /// Handles only the case where every side is NotConnected; an empty state also matches,
        /// since All over an empty sequence is true. With no detected instruments it reports
        /// auto-connect failure. Otherwise it marks auto-connect recommended, stores the core-dump
        /// setting and calls Connect. Every branch inside returns true, and any other state returns
        /// false.
        /// </summary>
        private async Task<bool> TryHandleDisconnected(string fittingSessionId, IQueueExclusivityContext exclusivityContext, MediumConnectionSession mediumConnection,
            CommunicationMedium medium, bool enableCoreDumpQuerying)
        {
            if (mediumConnection.ConnectionState.All(e => e.ConnectionStatus == InstrumentConnectionStatus.NotConnected))
            {
                if (!mediumConnection.DetectedInstruments.Any()) {
                    this.Log().Info("There are no HIs detected yet. AutoConnect is not possible: {0}", fittingSessionId);
                    callbacks.RaiseConnectionStatus(mediumConnection);
                    callbacks.RaiseAutoConnectFailed(fittingSessionId, false);
                    return true;
                }

                if (!mediumConnectionStorage.TryFindMediumConnectionForWrite(fittingSessionId, out var mediumConnectionSessionTransaction))
                {
                    this.Log().Warn("No instrument mediumConnectionSession is available, but previously was retrieved. AutoConnect is not possible: {0}", fittingSessionId);
                    return true;
                }

                using (mediumConnectionSessionTransaction)
                {
                    mediumConnectionSessionTransaction.Session.AutoConnectRecommended = true;
                    mediumConnectionSessionTransaction.Session.EnableCoreDumpQuerying = enableCoreDumpQuerying;
                    mediumConnectionSessionTransaction.Commit();
                }

                this.Log().Info($"Going with Connect.");
                await Connect(exclusivityContext, medium, enableCoreDumpQuerying).ConfigureAwait(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs detection through the detect engine for the selected serial numbers and stores the
        /// detected instruments in the medium session. It returns the engine's result. Any
        /// exception is turned into a DetectionFlowResult carrying a DetectionErrorException rather
        /// than propagating.
        /// </summary>
        private async Task<DetectionFlowResult> HandleDetectInstrumentsAsync(string fittingSessionId, Sideable<InstrumentSelectionData> instrumentSelection, CommunicationMedium medium, bool enableCoreDumpQuerying)
        {
            var serialNumbersToDetect = instrumentSelection.AsEnumerable().Select(s => s.SerialNumber);
            // Example: if both selected instruments support wireless upgrade the mode is FastMode;
            // if either does not, it is StandardMode.
            var supportsFastModeConnection = instrumentSelection.All(s => s.SupportsWirelessUpgrade);
            var scanMode = supportsFastModeConnection ? InstrumentScanMode.FastMode : InstrumentScanMode.StandardMode;
            
            var mediumConnectionCreationResult = await mediumConnectionSessionProvider
                .FindOrCreateMediumConnectionSessionAsync(fittingSessionId, medium, enableCoreDumpQuerying).ConfigureAwait(false);

            if (!mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionCreationResult.MediumConnectionSessionId, out var mcTx))
            {
                throw new InvalidOperationException($"Unable to find medium connection for mediumConnectionId={mediumConnectionCreationResult.MediumConnectionSessionId}, fittingsessionId={fittingSessionId}");
            }

            using (mcTx)
            {
                try
                {
                    callbacks.RaiseDetectionStarted(mcTx.Session.FittingSessionId);
                    var detectInformation = await detectEngine.DetectInstrumentsAsync(mcTx.Session.MediumConnectionId, serialNumbersToDetect, scanMode).ConfigureAwait(false);
                    // A null list from the engine is stored as an empty array.
                    mcTx.Session.DetectedInstruments = detectInformation.DetectedInstruments ?? Array.Empty<DetectedInstruments.InstrumentBase>();
                    mcTx.Commit();

                    return detectInformation;
                }
                catch (Exception ex)
                {
                    return new DetectionFlowResult(new DetectionErrorException("Connection failed, retrying", ex));
                }
            }
        }

        /// <summary>
        /// Checks each detected instrument in order: it must be a PhoenixCompleteInstrument and
        /// must yield detection info. The first failure stops the loop and disables quick connect,
        /// and each accepted instrument is reported as detected. With quick connect allowed, it
        /// starts the connection with the after-upgrade decision maker; otherwise it disconnects
        /// and falls back to Retry.
        /// </summary>
        private async Task HandleConnectToSelectedWhenAllDetectedAsync(IQueueExclusivityContext exclusivityContext,
            Sideable<InstrumentSelectionData> instrumentSelection, DetectedInstruments.InstrumentBase[] detectedInstruments,
            CommunicationMedium medium, bool enableCoreDumpQuerying, SoftwareVersion fittingSoftwareVersion,
            Sideable<string> lastConnectedSerialNumbers)
        {
            var fittingSessionId = exclusivityContext.Context;
            // Starts as true, so an empty detected array also leads to quick connect.
            var allowQuickConnect = true;

            var mediumConnectionCreationResult = await mediumConnectionSessionProvider
                .FindOrCreateMediumConnectionSessionAsync(fittingSessionId, medium, enableCoreDumpQuerying).ConfigureAwait(false);

            if (!mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionCreationResult.MediumConnectionSessionId, out var mcTx))
            {
                throw new InvalidOperationException($"Unable to find medium connection for mediumConnectionId={mediumConnectionCreationResult}, fittingsessionId={fittingSessionId}");
            }

            using (mcTx)
            {
                foreach (var instrument in detectedInstruments)
                {
                    if (!(instrument is DetectedInstruments.PhoenixCompleteInstrument phoenixCompleteInstrument))
                    {
                        allowQuickConnect = false;
                        break;
                    }
                    var conflictDetails = conflictsResolver.ResolveConflictDetails(phoenixCompleteInstrument);
                    var demoUserChangedInput = new DemoUserChangedInput(lastConnectedSerialNumbers, phoenixCompleteInstrument.IsDemoFlexInstrument, phoenixCompleteInstrument.Serial);
                    var hasUserChangedForDemoMode = newDemoUserDetector.HasUserChangedForDemoInstrument(demoUserChangedInput);
                    var detectInfo = DetectionHelper.GetDetectInformationIfDetectable(
                        mcTx.Session, instrumentSelection, phoenixCompleteInstrument, conflictDetails, fittingSoftwareVersion,
                        remoteAssistanceSupport.Value, queryVariabilityModel, queryHipcModel, queryConstantsModel,
                        callbacks, Logging, hasUserChangedForDemoMode);
                    if (detectInfo != null)
                    {
                        callbacks.RaiseInstrumentDetected(fittingSessionId, detectInfo);
                    }
                    else
                    {
                        allowQuickConnect = false;
                        break;
                    }
                }

                // Commit is reached whether or not the loop stopped early.
                mcTx.Commit();
            }
            // Detection-completed is raised with true before either outcome below.
            callbacks.RaiseDetectionCompleted(fittingSessionId, true);

            if (allowQuickConnect)
            {
                // Must get NEW Medium Connection Session Transaction as previous ones were disposed
                MediumConnectionSession mediumSession = mediumConnectionStorage.FindMediumConnectionForRead(fittingSessionId);
                // Example: a selection with only Left gives Left=Connect and Right=SideNotPresent.
                await connectCore.StartConnection(exclusivityContext, this.connectFlowAfterUpgradeDecisionMaker.Value, mediumSession.MediumConnectionId, new Sideable<SideAction>
                {
                    Left = instrumentSelection.HasSide(StrictSide.Left)
                        ? SideAction.Connect
                        : SideAction.SideNotPresent,
                    Right = instrumentSelection.HasSide(StrictSide.Right)
                       ? SideAction.Connect
                       : SideAction.SideNotPresent
                }).ConfigureAwait(false);
            }
            else
            {
                // Instruments are disconnected through connectCore before Retry resets the sides
                // and restarts detection through halDetectionCallbacks.
                await connectCore.Disconnect(exclusivityContext).ConfigureAwait(false);
                Retry(fittingSessionId);
            }
        }

        /// <summary>
        /// Loads the session, runs detection, compares smart speaker module serials, then branches
        /// on the detection result. A module mismatch raises SmartSpeakerModuleChangedBinaural for
        /// all selected sides and ends the flow without connecting or disconnecting.
        /// </summary>
        private async Task HandleDetectInstrumentsAndConnectToSelectedAsync(IQueueExclusivityContext exclusivityContext, CommunicationMedium medium, bool enableCoreDumpQuerying)
        {
            var fittingSessionId = exclusivityContext.Context;
            SessionData session = sessionStorage.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                this.Log().Info($"Leaving {nameof(ConnectToSelectedInstruments)} due to GetSessionForRead failure.");
                return;
            }
            var detectionResult = await HandleDetectInstrumentsAsync(fittingSessionId, session.InstrumentSelection, medium, enableCoreDumpQuerying).ConfigureAwait(false);

            var instrumentsWithSsmSupported = GetInstrumentsWithSsmSupported(session.InstrumentSelection);
            // Only sides whose model supports a module are compared. The comparison reads
            // detectionResult.DetectedInstruments even after a failed detection, and a null list
            // means no mismatch.
            if (instrumentsWithSsmSupported.Any() &&
                HasAnySideSmartSpeakerSerialNumberMisalignment(instrumentsWithSsmSupported, detectionResult).Any())
            {
                callbacks.RaiseSmartSpeakerModuleChangedBinaural(fittingSessionId, session.InstrumentSelection.StrictSides().ToArray());
                return;
            }

            this.Log().Debug($"Fast detect status after upgrade /{detectionResult.Result}/");
            // Error and incomplete results are both reported with the error id "ConnectionLost".
            // TryAgainLater reports the id carried by the result's exception, and any other value
            // throws.
            switch (detectionResult.Result)
            {
                case DetectionFlowResult.DetectionResult.DetectionComplete:
                    await HandleConnectToSelectedWhenAllDetectedAsync(exclusivityContext, session.InstrumentSelection, detectionResult.DetectedInstruments,
                        medium, enableCoreDumpQuerying, session.FittingSoftwareVersion, session.ClientData.TechnicalData?.LastConnectedSerialNumbers).ConfigureAwait(false);
                    break;
                case DetectionFlowResult.DetectionResult.DetectionError:
                case DetectionFlowResult.DetectionResult.DetectionIncomplete:
                    await HandleConnectToSelectedWhenNotAllDetected(exclusivityContext).ConfigureAwait(false);
                    break;
                case DetectionFlowResult.DetectionResult.TryAgainLater:
                    await HandleConnectToSelectedWhenErrorOccured(exclusivityContext, detectionResult.Exception).ConfigureAwait(false);
                    break;
                default:
                    throw new ArgumentException($"Unsupported detection result '{detectionResult.Result}'");
            }
        }

        /// <summary>
        /// Disconnects any instruments not in NotConnected, then reports the detection error with
        /// id "ConnectionLost".
        /// </summary>
        private async Task HandleConnectToSelectedWhenNotAllDetected(IQueueExclusivityContext exclusivityContext)
        {
            await DisconnectBeforeReportingError(exclusivityContext).ConfigureAwait(false);
            HandleDetectionError(exclusivityContext.Context, "ConnectionLost");
        }

        /// <summary>
        /// Same as above, but reports the error id taken from the detection exception.
        /// </summary>
        private async Task HandleConnectToSelectedWhenErrorOccured(IQueueExclusivityContext exclusivityContext, DetectionErrorException detectException)
        {
            await DisconnectBeforeReportingError(exclusivityContext).ConfigureAwait(false);
            HandleDetectionError(exclusivityContext.Context, detectException.ErrorId);
        }

        /// <summary>
        /// Returns whether a disconnect was done. Example: Left Connected and Right NotConnected
        /// raises detection-completed, disconnects and returns true. All NotConnected does nothing
        /// and returns false. Without a medium connection it logs and returns false. Callers report
        /// the error in every case.
        /// </summary>
        private async Task<bool> DisconnectBeforeReportingError(IQueueExclusivityContext exclusivityContext)
        {
            string fittingSessionId = exclusivityContext.Context;
            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var connectionSession))
            {
                this.Log().Error("Cannot find medium connection for fitting session with id /" + fittingSessionId + "/");
                return false;
            }

            var state = connectionSession.GetConnectInfo();
            var shouldDisconnect = state.Any(x => x.ConnectionStatus != InstrumentConnectionStatus.NotConnected);
            if (shouldDisconnect)
            {
                callbacks.RaiseDetectionCompleted(fittingSessionId, true);
                // If there were any previously connected instruments, it's time to disconnect'em beforehand
                await connectCore.Disconnect(exclusivityContext).ConfigureAwait(false);
            }
            return shouldDisconnect;
        }

        /// <summary>
        /// Uses the non-Try lookup for the write transaction. The error id is logged and mapped to
        /// an error code by MediumUtils before DetectionHelper reports it through the callbacks.
        /// </summary>
        private void HandleDetectionError(string fittingSessionId, string errorId)
        {
            var mcTransaction = mediumConnectionStorage.FindMediumConnectionForWrite(fittingSessionId);

            loggingSupport.DetectionError(mcTransaction.MediumConnectionSessionId, new DetectErrorLogData(errorId, errorId));
            using (mcTransaction)
            {
                DetectionHelper.ReportDetectionError(mcTransaction, MediumUtils.ErrorIdToErrorCode(errorId), errorId, callbacks);
            }
        }

        /// <summary>
        /// A null or empty selection means there is nothing to connect.
        /// </summary>
        private bool HasSelectedInstruments(SessionData sessionData)
        {
            return sessionData.InstrumentSelection != null && sessionData.InstrumentSelection.Any();
        }

        /// <summary>
        /// True when every selected side exists in the connection state as Connected. Example: Left
        /// Connected and Right InDetect gives false. A null selection gives false, while a
        /// selection with no sides gives true, because All over an empty array is true.
        /// </summary>
        private bool AreAllConnected(SessionData sessionData, MediumConnectionSession mediumConnectionSession)
        {
            var selectedSides = sessionData.InstrumentSelection?.StrictSides().ToArray();

            return selectedSides?.All(s =>
                mediumConnectionSession.ConnectionState.HasSide(s)
                && mediumConnectionSession.ConnectionState.Value(s).ConnectionStatus == InstrumentConnectionStatus.Connected
            ) ?? false;
        }

        /// <summary>
        /// Returns the sides whose detected instrument, matched by serial number, reports a
        /// different smart speaker module serial than the stored selection. Sides with no stored
        /// module serial never count. Example: Left stored as serial A with module S1 and detected
        /// as A with module S2 gives [Left]; a detected module serial of null also counts as
        /// different.
        /// </summary>
        private StrictSide[] HasAnySideSmartSpeakerSerialNumberMisalignment(Sideable<InstrumentSelectionData> instrumentSelection, DetectionFlowResult newDetectInfo)
        {
            var matchedSides = new HashSet<StrictSide>();
            
            bool HasInstrumentSSMSerialNumberMisalignment(StrictSide side)
            {
                return newDetectInfo.DetectedInstruments?.Any(newInstrument => (newInstrument.Serial
                            == instrumentSelection.Value(side)?.SerialNumber) && !string.IsNullOrEmpty(instrumentSelection.Value(side)?.SmartSpeakerModuleData?.SerialNumber)
                            && (newInstrument.SmartSpeakerModuleData?.SerialNumber != instrumentSelection.Value(side).SmartSpeakerModuleData.SerialNumber))
                            == true;
            }

            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                if (HasInstrumentSSMSerialNumberMisalignment(side))
                {
                    _ = matchedSides.Add(side);

                }
            }
            return matchedSides.ToArray();
        }

        /// <summary>
        /// Keeps a side only when the variability model reports a FVM.SupportedSsmType variant that
        /// is non-empty and not FVM.SupportedSsmType.None. Other sides become null, so the
        /// misalignment check skips them.
        /// </summary>
        private Sideable<InstrumentSelectionData> GetInstrumentsWithSsmSupported(Sideable<InstrumentSelectionData> instruments)
        {
            bool HasSsmSupported(InstrumentSelectionData instrument)
            {
                if (instrument != null)
                {
                    var ssmType = queryVariabilityModel.GetVariant(instrument.InstrumentKey.ToHearingDeviceConfiguration(), "FVM.SupportedSsmType");
                    return !string.IsNullOrEmpty(ssmType) && ssmType != "FVM.SupportedSsmType.None";
                }
                return false;
            }

            return new Sideable<InstrumentSelectionData>()
            {
                Left = HasSsmSupported(instruments.Left) ? instruments.Left : null,
                Right = HasSsmSupported(instruments.Right) ? instruments.Right : null
            };
        }

        #endregion
    }
}
