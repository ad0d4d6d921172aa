/*
 * Manages one medium session: the medium connection it owns, the session states that do the work,
 * and the subscribers that hear about it. AssignMediumAsync claims the medium in a shared
 * dictionary keyed by MediumKey. It then picks a Normal transition, a Transfer transition or none,
 * builds or swaps the normal and remote session states, and initializes the current state.
 * ReleaseMediumAsync undoes the claim. The connection, scanning, command, settings and bonding
 * operations all go to the current session state through GetState, so they throw until a medium is
 * assigned. Events from queue, state-manager, GATT, remote and chip-controller publishers are
 * converted and passed to every subscriber, tagged with SessionId.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.ChipService.Queue;
using System.Runtime.CompilerServices;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Several interfaces are implemented here, but the session keeps almost no logic of its own
    /// beyond medium ownership and event fan-out. Instrument and medium work is passed to whichever
    /// ISessionState is current.
    /// </summary>
    internal class MediumSession : IMediumSession,
        IMediumSessionTransition,
        IMediumSessionPublisherSubscriber,
        IInstrumentDiscovery,
        IInstrumentTransitions,
        IInstrumentOperations,
        IInstrumentSettingsRecovery,
        IBondedDevices,
        IBleReconnectionStrategy
    {
        /// <summary>
        /// Guards SessionData.DetectedInstruments. It is taken for add, remove and the port lookup
        /// in the bonding handler, which may run on a publisher's thread.
        /// </summary>
        private readonly object sessionDataLockObj = new object();
        private readonly ILogger logger;
        private readonly ISessionStateFactory sessionStateFactory;
        private readonly ChipCallbacksCollection chipCallbacksCollection;
        private readonly ICommunicationErrorFiltration communicationErrorFiltration;

        /// <summary>
        /// The state every forwarded operation goes to. It is null before assignment, after a
        /// release, and while a different medium key is being assigned, so GetState throws in those
        /// windows.
        /// </summary>
        private ISessionState sessionState;
        /// <summary>
        /// Kept apart from sessionState so that a remote state can be created around it, and so it
        /// can be restored when the session moves from remote back to normal.
        /// </summary>
        private ISessionState normalSessionState;
        /// <summary>
        /// Holds the state built for a participant other than NORMAL. A Remote to Normal transfer
        /// takes its InnerSessionState back out, then releases and disposes it.
        /// </summary>
        private ISessionState remoteSessionState;

        /// <summary>
        /// Only the logger and the callback collection are optional. A null loggerProvider leaves
        /// logger null, and every log call uses ?. to allow for that. A supplied callback
        /// collection is shared as it is instead of a new empty one being made.
        /// </summary>
        public MediumSession(string sessionId, SessionData sessionData, ISessionStateFactory sessionStateFactory, ICommunicationErrorFiltration communicationErrorFiltration,
            ILoggerProvider loggerProvider, ChipCallbacksCollection chipCallbacksCollection = null)
        {
            // Whitespace-only ids are rejected too, though the exception type is
            // ArgumentNullException for both cases.
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            SessionId = sessionId;
            SessionData = sessionData ?? throw new ArgumentNullException(nameof(sessionData));
            this.sessionStateFactory = sessionStateFactory ?? throw new ArgumentNullException(nameof(sessionStateFactory));
            this.communicationErrorFiltration = communicationErrorFiltration ?? throw new ArgumentNullException(nameof(communicationErrorFiltration));
            // The logger is named after the runtime type, so a subclass would log under its own
            // name.
            logger = loggerProvider?.GetLogger(GetType().ToString());
            this.chipCallbacksCollection = chipCallbacksCollection ?? new ChipCallbacksCollection();
        }

        public string SessionId { get; }

        public SessionData SessionData { get; }

        /// <summary>
        /// The indexer assigns rather than adds, so a port that is already known has its details
        /// replaced, with no exception for the duplicate.
        /// </summary>
        public void AddOrUpdateInstrument(string port, InstrumentDetails instrument)
        {
            lock (sessionDataLockObj)
            {
                SessionData.DetectedInstruments[port] = instrument;
            }
        }

        /// <summary>
        /// Removing a port that is not present is a no-op for a dictionary, so this may be called
        /// more than once for the same port.
        /// </summary>
        public void RemoveInstrument(string port)
        {
            lock (sessionDataLockObj)
            {
                SessionData.DetectedInstruments.Remove(port);
            }
        }

        /// <summary>
        /// The filtration object keeps the filter and hands back a handle. The caller disposes that
        /// handle to lift the filter for that port.
        /// </summary>
        public IDisposable ApplyCommunicationErrorFilter(string port, CommunicationErrorFilters filter)
        {
            return communicationErrorFiltration.ApplyFilter(port, filter);
        }
        
        /// <summary>
        /// Not raised directly in this class. OnGattErrorOccurred passes it to
        /// communicationErrorFiltration.FireEvent.
        /// </summary>
        public event EventHandler<GattConnectionErrorEventArgs> GattConnectionError;
        
        /// <summary>
        /// The order of steps matters here. The new connection string is stored first. The old
        /// medium is released only when its key differs. The transition mode is then decided, the
        /// state is created or swapped, and it is initialized last. A ChipServiceException is
        /// turned into a TaskCanceledException after subscribers are told. Any other exception is
        /// logged and rethrown, so the reassigned callback is not raised.
        /// </summary>
        public async Task AssignMediumAsync(string newMediumConnectionString, ConcurrentDictionary<MediumKey, string> mediums, CancellationToken cancellationToken)
        {
            // Captured before the overwrite below. It later decides whether the old medium must be
            // released and whether the connection string changed at all.
            var currentMediumConnectionString = SessionData.MediumConnectionString;
            // This is written before any validation. If DetermineTransitionMode throws because
            // another session owns the medium, the stored string is reset below.
            SessionData.MediumConnectionString = newMediumConnectionString;

            // Two connection strings can yield equal keys. Ownership in the shared dictionary is
            // tracked by key, while the exact string only decides between Transfer and no
            // transition.
            MediumKey newMediumKey = new MediumKey(newMediumConnectionString);

            MediumKey currentMediumKey = null;
            if (currentMediumConnectionString != null)
            {
                currentMediumKey = new MediumKey(currentMediumConnectionString);

                // Example: the old and new strings give unequal keys. The old key is removed from
                // the dictionary, the old state is released and disposed, and sessionState becomes
                // null. A fresh state is then created for the new key.
                if (!newMediumKey.Equals(currentMediumKey))
                {
                    await ReleaseAssignedMediumAsync(mediums, currentMediumConnectionString).ConfigureAwait(false);
                    sessionState = null;
                }
            }

            SessionTransitionMode? transitionMode;
            try
            {
                transitionMode = DetermineTransitionMode(mediums, newMediumKey, newMediumConnectionString, currentMediumConnectionString);
            }
            catch (ArgumentException)
            {
                // The fallback depends on whether a state survived. If the old key differed,
                // sessionState is already null here, so the string is cleared. If the key was the
                // same, the earlier string is put back.
                SessionData.MediumConnectionString = sessionState == null ? null : currentMediumConnectionString;
                throw;
            }
            // A null mode means the new string equals the stored one. The current state is left as
            // it is and InitializeAsync is not called again.
            if (transitionMode.HasValue)
            {
                await TransitToNewSessionState(transitionMode, newMediumKey, currentMediumKey).ConfigureAwait(false);
            }
            else
            {   // no session state transition needed - actual transfer will be handled by session state itself
                // Normal(remote dialog)->Normal(hci) or RemoteSide1->RemoteSide1
                return;
            }

            try
            {
                // The state is initialized with the mode, so it can tell a first-time Normal setup
                // from a Transfer of an existing connection.
                await sessionState.InitializeAsync(newMediumConnectionString, newMediumKey, transitionMode.Value, cancellationToken).ConfigureAwait(false);
            }
            catch(ChipServiceException chipServiceException)
            {
                logger?.Warn($"An error occurred when trying to assign medium in {transitionMode} session transition mode to medium session: {SessionId}", chipServiceException);

                // Only these two Bluetooth errors release the medium entirely. That clears the
                // dictionary entry, the connection string and the state, so the next call starts
                // from scratch. Other chip errors leave the medium claimed.
                if (chipServiceException.CommunicationErrorId == ErrorId.NoBluetoothSupport || 
                    chipServiceException.CommunicationErrorId == ErrorId.BluetoothOff)
                {
                    await ReleaseMediumAsync(mediums).ConfigureAwait(false);
                }
                
                var errorId = chipServiceException.CommunicationErrorId.ToString();
                
                // LINQ Any() enumerates the dictionary to check that there is at least one
                // subscriber. The same guard is used by most event handlers below.
                if (chipCallbacksCollection.Any())
                {
                    // The port argument is empty because the failure concerns the medium as a
                    // whole, not one instrument.
                    RaiseCallbacks(c => c.CommunicationError(SessionId, string.Empty, errorId, chipServiceException.Message, chipServiceException.Recoverable), nameof(AssignMediumAsync));
                }
                else
                {
                    logger?.Debug(() => FormattableString.Invariant($"{nameof(ChipServiceException)} called for sessionId: {SessionId}, errorId:  {errorId}, but callbacks not raised due to no subscribers."));
                }
                
                // Callers see a cancellation. The original ChipServiceException, with its error id
                // and message, is kept as the inner exception.
                throw new TaskCanceledException("MediumSession->AssignMediumAsync failed!", chipServiceException);
            }
            catch (Exception exception)
            {
                logger?.Warn($"An error occurred when trying to assign medium in {transitionMode} session transition mode to medium session: {SessionId}", exception);
                throw;
            }
            
            // Subscribers hear about a reassignment only for Transfer and only after
            // a successful initialization.
            if (transitionMode == SessionTransitionMode.Transfer)
            {
                await RaiseMediumReassignedCallback(SessionId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The result is decided by trying to claim the key in the shared dictionary. Normal means
        /// this session had not claimed the key before. Null means the same string was assigned
        /// again. Transfer means the same key is now reached through a different string. A key held
        /// by another session raises ArgumentException.
        /// </summary>
        private SessionTransitionMode? DetermineTransitionMode(ConcurrentDictionary<MediumKey, string> mediums, MediumKey newMediumKey, string newMediumConnectionString, string previousMediumConnectionString)
        {
            // TryAdd is atomic, so when two sessions race for one key only one of them wins. The
            // loser then reads the winner's id below.
            if (mediums.TryAdd(newMediumKey, SessionId))
            {
                return SessionTransitionMode.Normal;
            }
            else if (mediums.TryGetValue(newMediumKey, out var sessionId))
            {
                // The key is already held. That is allowed only when this session holds it,
                // meaning the medium is being re-assigned, not taken from someone else.
                if (!SessionId.Equals(sessionId))
                {
                    throw new ArgumentException("A medium session with same medium already exists.", nameof(newMediumConnectionString));
                }
            }
            else if (!mediums.TryAdd(newMediumKey, SessionId))
            {
                throw new ArgumentException("A medium session with same medium already exists.", nameof(newMediumConnectionString));
            }

            // An ordinal string comparison. Two null strings count as equal.
            if (string.Equals(newMediumConnectionString, previousMediumConnectionString))
            {   // Normal(remote dialog)->Normal(hci)
                // RemoteSide1->RemoteSide1
                // no session transition required
                logger?.Debug(() => "There is no change in the mediumConnectionString. No transfer is required.");
                return null;
            }

            // new medium
            return SessionTransitionMode.Transfer;
        }

        /// <summary>
        /// Decides which state becomes current. For a Transfer where the participant changes, the
        /// existing normal and remote states are swapped. In every other case the factory builds a
        /// new state around the current normalSessionState.
        /// </summary>
        private async Task TransitToNewSessionState(SessionTransitionMode? transitionMode, MediumKey newMediumKey, MediumKey currentMediumKey)
        {
            // A null participant or NORMAL in any letter case counts as normal. Example: "Normal"
            // gives false and "Side1" gives true.
            bool isRemoteSession = newMediumKey.Participant != null && 
                                   !newMediumKey.Participant.Equals("NORMAL", StringComparison.InvariantCultureIgnoreCase);
            
            // The participants are compared as strings with !=, that is ordinal and
            // case-sensitive. So "normal" to "NORMAL" counts as a change here, even though both
            // are classed as normal above.
            if (transitionMode == SessionTransitionMode.Transfer && newMediumKey.Participant != currentMediumKey.Participant)
            {
                if (isRemoteSession)
                {   // Normal -> Remote
                    // The remote state is given the existing normal state, so it can hold on to it
                    // while the session is remote.
                    remoteSessionState = sessionStateFactory.Create(this, normalSessionState, newMediumKey.Participant);
                    sessionState = remoteSessionState; // remote session state transition to remote
                }
                else
                {   // Remote -> Normal
                    // Going back to normal reuses the state that was kept inside the remote one
                    // rather than building a new one. Connections owned by the normal state
                    // therefore carry over.
                    normalSessionState = remoteSessionState.InnerSessionState;
                    sessionState = normalSessionState; // normal session state transition to normal
                    
                    // Only a nested remote state is released and disposed, and only then is the
                    // reference dropped. A remote state of any other kind keeps its reference.
                    if (remoteSessionState is INestedSessionState nestedSessionState)
                    {
                        // The false argument is passed to the nested state's release. Its meaning
                        // is set by that state, not here.
                        await nestedSessionState.ReleaseAssignedMediumAsync(false).ConfigureAwait(false);
                        nestedSessionState.Dispose();
                        remoteSessionState = null;
                    }
                }
            }
            else
            {   
                // Covers a first assignment, a re-creation after a different key, and a Transfer
                // that keeps the same participant. The previous normal state is always passed to
                // the factory.
                sessionState = sessionStateFactory.Create(this, normalSessionState, newMediumKey.Participant);

                if (isRemoteSession)
                {
                    remoteSessionState = sessionState;
                }
                else
                {
                    normalSessionState = sessionState;
                }
            }
        }

        /// <summary>
        /// The finally block clears the stored string and the current state even if the release
        /// throws. The session then always ends up unassigned, and GetState will throw.
        /// </summary>
        public async Task ReleaseMediumAsync(ConcurrentDictionary<MediumKey, string> mediums)
        {
            try
            {
                var previousMediumConnectionString = SessionData.MediumConnectionString;
                await ReleaseAssignedMediumAsync(mediums, previousMediumConnectionString).ConfigureAwait(false);
            }
            finally
            {
                SessionData.MediumConnectionString = null;
                sessionState = null;
            }
        }

        /// <summary>
        /// Subscribers are stored as dictionary keys with null values. TryAdd makes a second
        /// Subscribe of the same instance a no-op.
        /// </summary>
        public void Subscribe(IChipCallbacks callbacks)
        {
            ArgumentNullException.ThrowIfNull(callbacks, nameof(callbacks));

            chipCallbacksCollection.TryAdd(callbacks, null);
            logger?.Debug(() => $"subscribers: {chipCallbacksCollection.Count}");
        }

        /// <summary>
        /// Unsubscribing an instance that is not present is ignored.
        /// </summary>
        public void Unsubscribe(IChipCallbacks callbacks)
        {
            ArgumentNullException.ThrowIfNull(callbacks, nameof(callbacks));

            chipCallbacksCollection.TryRemove(callbacks, out _);
            logger?.Debug(() => $"subscribers: {chipCallbacksCollection.Count}");
        }

        /// <summary>
        /// One handler serves all publisher types. PublisherStateChanged picks the conversion from
        /// the runtime type of the event arguments.
        /// </summary>
        public void AddPublisher<TStatusEventArgs>(INotifyStateChanged<TStatusEventArgs> publisher) where TStatusEventArgs : EventArgs
        {
            ArgumentNullException.ThrowIfNull(publisher, nameof(publisher));

            publisher.StateChanged += PublisherStateChanged;
        }
        
        /// <summary>
        /// Wires five separate events from one publisher. RemovePublisher must unhook the same five
        /// handlers to fully detach it.
        /// </summary>
        public void AddPublisher(IRemoteAssistanceHcpPublisher publisher)
        {
            publisher.ProgramChanged += OnProgramChanged;
            publisher.CommunicationStateChanged += OnCommunicationStateChanged;
            publisher.CommunicationError += OnCommunicationError;
            publisher.ConnectionStateChanged += OnConnectionStateChanged;
            publisher.EventReceived += EventReceived;
        }

        public void AddGattMediumPublisher(IGattMedium publisher)
        {
            ArgumentNullException.ThrowIfNull(publisher, nameof(publisher));

            // Unhooking a handler that was never attached does nothing. Removing first means
            // repeated calls leave exactly one subscription for each event, not several.
            RemoveGattMediumPublisher(publisher); // we must remove existing publisher to prevent adding it multiple times 
            publisher.CharacteristicValueChanged += CharacteristicValueChanged;
            publisher.GattErrorOccurred += OnGattErrorOccurred;
            publisher.BleStateChanged += OnBleStateChanged;
            publisher.BleBondingStateChanged += OnBleBondingStateChanged;
        }

        public void RemovePublisher(IRemoteAssistanceHcpPublisher publisher)
        {
            publisher.ProgramChanged -= OnProgramChanged;
            publisher.CommunicationStateChanged -= OnCommunicationStateChanged;
            publisher.CommunicationError -= OnCommunicationError;
            publisher.ConnectionStateChanged -= OnConnectionStateChanged;
            publisher.EventReceived -= EventReceived;
        }

        public void RemovePublisher<TStatusEventArgs>(INotifyStateChanged<TStatusEventArgs> publisher) where TStatusEventArgs : EventArgs
        {
            ArgumentNullException.ThrowIfNull(publisher, nameof(publisher));

            publisher.StateChanged -= PublisherStateChanged;
        }

        public void RemoveGattMediumPublisher(IGattMedium publisher)
        {
            ArgumentNullException.ThrowIfNull(publisher, nameof(publisher));

            publisher.CharacteristicValueChanged -= CharacteristicValueChanged;
            publisher.GattErrorOccurred -= OnGattErrorOccurred;
            publisher.BleStateChanged -= OnBleStateChanged;
            publisher.BleBondingStateChanged -= OnBleBondingStateChanged;
        }

        /// <summary>
        /// Shares the EventReceived handler with the remote assistance publisher, so events from
        /// both sources reach subscribers in the same form.
        /// </summary>
        public void AddEventPublisher(IAuroraChipController publisher)
        {
            ArgumentNullException.ThrowIfNull(publisher, nameof(publisher));

            publisher.DataReceivedEvent += EventReceived;
        }

        public void RemoveEventPublisher(IAuroraChipController publisher)
        {
            ArgumentNullException.ThrowIfNull(publisher, nameof(publisher));

            publisher.DataReceivedEvent -= EventReceived;
        }

        public void AddRemoteMediumPublisher(IRemoteMedium publisher)
        {
            ArgumentNullException.ThrowIfNull(publisher, nameof(publisher));

            publisher.RemoteMediumError += Publisher_RemoteMediumError;
        }

        public void RemoveRemoteMediumPublisher(IRemoteMedium publisher)
        {
            ArgumentNullException.ThrowIfNull(publisher, nameof(publisher));

            publisher.RemoteMediumError -= Publisher_RemoteMediumError;
        }

        /// <summary>
        /// Converts remote medium errors into chip communication errors. Only connection loss and
        /// Bluetooth off are forwarded. Other ids return before any callback is raised.
        /// </summary>
        private void Publisher_RemoteMediumError(object sender, RemoteMediumErrorEventArgs e)
        {
            logger?.Debug(() => $"RemoteMediumError: {e.ErrorId}");

            ErrorId errorId;
            var infoMessage = string.Empty;
            // The case labels use the MediumService enum, while the assignments use this
            // namespace's ErrorId, so the two enums are mapped by hand.
            switch (e.ErrorId)
            {
                case Syrora.MpHal.MediumService.ErrorId.RemoteMediumConnectionLost:
                    errorId = ErrorId.ConnectionLost;
                    infoMessage = "Remote medium '" + e.Name + "'. Error: Connection lost";
                    break;
                case MediumService.ErrorId.RemoteMediumBluetoothOff:
                    errorId = ErrorId.BluetoothOff;
                    infoMessage = "Remote medium '" + e.Name + "'. Error: Bluetooth is off";
                    break;
                default:
                    return;
            }

            // These errors are always reported as not recoverable, with an empty port. Unlike most
            // handlers, there is no Any() check, because raising to no subscribers just does
            // nothing.
            RaiseCallbacks(c => c.CommunicationError(SessionId, "", errorId.ToString(), infoMessage, false), nameof(Publisher_RemoteMediumError));
        }

        /// <summary>
        /// From here on, each operation is passed unchanged to the current session state. GetState
        /// turns a missing assignment into an InvalidOperationException before any work starts.
        /// </summary>
        public Task ConnectAsync(string port, string serialNumber, SessionType sessionType, ConnectionOptions connectOptions)
        {
            return GetState().ConnectAsync(port, serialNumber, sessionType, connectOptions);
        }

        public Task DisconnectAsync(string port, DisconnectOptions disconnectOptions)
        {
            return GetState().DisconnectAsync(port, disconnectOptions);
        }

        public Task CloseAsync(string port)
        {
            return GetState().CloseAsync(port);
        }

        public Task<MediumParameters> RetrieveMediumParameterAsync()
        {
            return GetState().RetrieveMediumParameterAsync();
        }

        public Task RemoveDetectedInstrumentAsync(string port)
        {
            return GetState().RemoveDetectedInstrumentAsync(port);
        }

        public Task AddOrUpdateDetectedInstrumentAsync(string port, InstrumentDetails instrument)
        {
            return GetState().AddOrUpdateDetectedInstrumentAsync(port, instrument);
        }

        public Task StartPortScanningAsync(
            IPortScanningCallback scanningCallback,
            PortScanMode scanMode,
            ScanningType scanningType,
            CancellationToken cancellationToken,
            string[] knownBlePorts = null)
        {
            // The cast picks the IInstrumentDiscovery member for the call. It throws
            // InvalidCastException if the current state does not implement that interface.
            return ((IInstrumentDiscovery)GetState()).StartPortScanningAsync(scanningCallback, scanMode, scanningType, cancellationToken, knownBlePorts);
        }
        
        public Task StopPortScanningAsync()
        {
            return GetState().StopPortScanningAsync();
        }

        public Task<ChipCommand[]> ExecuteChipCommandsAsync(string port, params ChipCommand[] chipCommands)
        {
            // Same interface cast as for scanning. The params array is passed on as a single
            // array, not expanded again.
            return ((IInstrumentOperations)GetState()).ExecuteChipCommandsAsync(port, chipCommands);
        }

        public Task<ChipCommand> ExecuteChipCommandAsync(string port, ChipCommand chipCommand)
        {
            return GetState().ExecuteChipCommandAsync(port, chipCommand);
        }

        public Task FlushDeviceDataAsync(string port, HIConfigurationPersistanceOption persistenceOption)
        {
            return GetState().FlushDeviceDataAsync(port, persistenceOption);
        }

        public bool HasStoredSettingsForInstrument(InstrumentDetails instrumentDetails,
            bool discardRuntimeMemoryMapVersionCheck = false)
        {
            // The only synchronous query that goes through the state. The optional flag is passed
            // as given.
            return ((IInstrumentSettingsRecovery)GetState()).HasStoredSettingsForInstrument(instrumentDetails, discardRuntimeMemoryMapVersionCheck);
        }

        public Task RestoreSettingsAsync(string port)
        {
            return GetState().RestoreSettingsAsync(port);
        }

        public Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync()
        {
            return GetState().GetMediumBondedDevicesAsync();
        }

        public BleReconnectionStrategy GetSupportedBleReconnectionStrategy()
        {
            return GetState().GetSupportedBleReconnectionStrategy();
        }

        public void StartBleReconnection(string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
        {
            GetState().StartBleReconnection(ports, bleReconnectionStrategy);
        }

        public void StopBleReconnection(string[] ports)
        {
            GetState().StopBleReconnection(ports);
        }

        public ConnectionState GetConnectionState(string port)
        {
            return GetState().GetConnectionState(port);
        }

        /// <summary>
        /// Has two modes. With no previous string, it removes every dictionary entry owned by this
        /// session and touches no state. Otherwise it removes just the previous key, then releases
        /// and disposes the current state.
        /// </summary>
        private async Task ReleaseAssignedMediumAsync(ConcurrentDictionary<MediumKey, string> mediums, string previousMediumConnectionString)
        {
            logger?.Debug(() => FormattableString.Invariant($"ReleaseAssignedMediumAsync called"));

            if (string.IsNullOrWhiteSpace(previousMediumConnectionString))
            {
                // Enumerating a ConcurrentDictionary while removing from it is allowed. Entries
                // another session adds meanwhile are not touched, because only values equal to
                // SessionId match.
                foreach (var medium in mediums.Where(m => m.Value == SessionId))
                {
                    mediums.TryRemove(medium.Key, out _);
                }

                return;
            }

            var previousMediumKey = new MediumKey(previousMediumConnectionString);
            // The key is freed before the state is released, so another session may claim the
            // medium while the release is still running.
            mediums.TryRemove(previousMediumKey, out _);

            // The continuation absorbs a fault. A failed release is logged and the await completes
            // normally, so disposal below still runs. This relies on sessionState being set
            // whenever a previous string is stored.
            await sessionState.ReleaseAssignedMediumAsync()
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        logger?.Warn("En error occurs then close and release the medium for medium session: " + SessionId, t.Exception?.Flatten());
                    }
                }, TaskScheduler.Default)
                .ConfigureAwait(false);

            (sessionState as IDisposable)?.Dispose();
        }

        /// <summary>
        /// The single gate for all forwarded operations. A session with no current state, whether
        /// never assigned or released, fails here.
        /// </summary>
        private ISessionState GetState()
        {
            ISessionState state = sessionState ?? throw new InvalidOperationException("The medium session need to be assigned to a medium and initialized.");
            return state;
        }

        /// <summary>
        /// Sends each state notification to a converter chosen by the runtime argument type. An
        /// argument type not listed throws inside the publisher's event call, so that publisher
        /// sees the exception.
        /// </summary>
        private void PublisherStateChanged<TStatusEventArgs>(object sender, TStatusEventArgs e) where TStatusEventArgs : EventArgs
        {
            switch (e)
            {
                case CommunicationQueueStateEventArgs communicationQueueStateEventArgs:
                    CommunicationQueueOnStateChanged(communicationQueueStateEventArgs);
                    break;
                case StateManagerEventArgs stateManagerEventArgs:
                    StateManagerStateChanged(stateManagerEventArgs);
                    break;
                // The discard pattern matches the type, and the is-test inside binds the variable.
                // Within this case it always succeeds.
                case ChipControllerProgramChangedEventArgs _:
                {
                    if (e is ChipControllerProgramChangedEventArgs chipControllerProgramChangedEventArgs)
                    {
                        ChipControllerProgramStateChanged(chipControllerProgramChangedEventArgs);
                    }

                    break;
                }
                case ChipControllerAudibleSettingsEventArgs _:
                {
                    if (e is ChipControllerAudibleSettingsEventArgs chipControllerAudibleSettingsEventArgs)
                    {
                        ChipControllerAudibleSettingsStateChanged(chipControllerAudibleSettingsEventArgs);
                    }

                    break;
                }
                case RemoteAssistanceFlushEventArgs _:
                {
                    if (e is RemoteAssistanceFlushEventArgs remoteAssistanceFlushEventArgs)
                    {
                        RemoteAssistanceFlushOnStateChanged(remoteAssistanceFlushEventArgs);
                    }

                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(e), "The event argument type is not recognized.");
            }
        }

        /// <summary>
        /// Passes remote assistance connection states on as they arrive. Without subscribers the
        /// event is only logged.
        /// </summary>
        private void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs eventArgs)
        {
            if (chipCallbacksCollection.Any())
            {
                RaiseCallbacks(c => c.ConnectionStateChanged(SessionId, eventArgs.Port, eventArgs.ConnectionState), nameof(OnConnectionStateChanged));
            }
            else
            {
                logger?.Debug(() =>
                    FormattableString.Invariant(
                        $"{nameof(OnConnectionStateChanged)} called for sessionId: {SessionId}, port: {eventArgs.Port}, state: {eventArgs.ConnectionState}, but callbacks not raised due to no subscribers."));
            }
        }

        /// <summary>
        /// Errors are not raised to IChipCallbacks here. They go through the filtration object as
        /// GattConnectionError, so port filters set with ApplyCommunicationErrorFilter apply.
        /// </summary>
        private void OnGattErrorOccurred(object sender, GattErrorEventArgs eventArgs)
        {
            communicationErrorFiltration.FireEvent(GattConnectionError, eventArgs);
            logger?.Debug(() => $"Gatt errorId: {eventArgs.ErrorId}, Gatt status: {eventArgs.GattStatusCode} - {eventArgs.GattErrorDescription}");
        }

        private void OnBleStateChanged(object sender, BleStateChangedEventArgs eventArgs)
        {
            // The enum value is computed only for the log message. Subscribers get the raw
            // Connected flag.
            var newState = eventArgs.Connected ? BleConnectionState.Connected : BleConnectionState.Disconnected;
            if (chipCallbacksCollection.Any())
            {
                RaiseCallbacks(c => c.BleConnectionStateChanged(SessionId, eventArgs.Port, eventArgs.Connected), nameof(OnBleStateChanged));
            }
            else
            {
                logger?.Warn(() =>
                    FormattableString.Invariant(
                        $"{nameof(OnBleStateChanged)} called for sessionId: {SessionId}, port: {eventArgs.Port}, New state: {newState}, but callbacks not raised due to no subscribers."), nameof(OnBleStateChanged));
            }
        }

        /// <summary>
        /// Bonding changes are forwarded only for ports this session has detected. Example: a bond
        /// event for a port that is not in DetectedInstruments is logged and dropped.
        /// </summary>
        private void OnBleBondingStateChanged(object sender, BleBondingStateChangedEventArgs eventArgs)
        {
            if (chipCallbacksCollection.Any())
            {
                bool portInSession;

                // Read under the same lock that add and remove use, since this handler can run
                // while instruments are being updated.
                lock (sessionDataLockObj)
                {
                    portInSession = SessionData.DetectedInstruments.ContainsKey(eventArgs.Port);
                }

                if (portInSession)
                {
                    RaiseCallbacks(c => c.BleBondingStateChanged(SessionId, eventArgs.Port, eventArgs.BondingState.ToChipBluetoothBond()), nameof(OnBleBondingStateChanged));
                }
                else
                {
                    logger?.Debug(() => "Port is NOT in this session, so BleBondingStateChanged is NOT raised.");
                }
            }
            else
            {
                logger?.Debug(() =>
                    FormattableString.Invariant($"{nameof(OnBleBondingStateChanged)} called for sessionId: {SessionId}, port: {eventArgs.Port}, New bonding state: {eventArgs.BondingState.ToChipBluetoothBond()}, but callbacks not raised due to no subscribers."));
            }
        }

        /// <summary>
        /// Passes the full error on, including the recoverable flag and any additional information,
        /// with no changes.
        /// </summary>
        private void OnCommunicationError(object sender, CommunicationErrorEventArgs eventArgs)
        {
            if (chipCallbacksCollection.Any())
            {
                RaiseCallbacks(
                    c => c.CommunicationError(SessionId, eventArgs.Port, eventArgs.ErrorId, eventArgs.InfoMessage, eventArgs.Recoverable, eventArgs.AdditionalErrorInformation),
                    nameof(OnCommunicationError));
            }
            else
            {
                logger?.Debug(() =>
                    FormattableString.Invariant(
                        $"{nameof(OnCommunicationError)} called for sessionId: {SessionId}, port: {eventArgs.Port}, errorId:  {eventArgs.ErrorId}, but callbacks not raised due to no subscribers."));
            }
        }

        private void OnCommunicationStateChanged(object sender, CommunicationStatesChangedEventArgs eventArgs)
        {
            if (chipCallbacksCollection.Any())
            {
                RaiseCallbacks(c => c.CommunicationStatesChanged(SessionId, eventArgs.Port, eventArgs.CommunicationStates), nameof(OnCommunicationStateChanged));
            }
            else
            {
                logger?.Debug(() =>
                    FormattableString.Invariant(
                        $"{nameof(OnCommunicationStateChanged)} calld for sessionId: {SessionId}, port: {eventArgs.Port}, state: {eventArgs.CommunicationStates}, but callbacks not raised due to no subscribers."));
            }
        }

        private void OnProgramChanged(object sender, ProgramChangedEventArgs eventArgs)
        {
            if (chipCallbacksCollection.Any())
            {
                RaiseCallbacks(c => c.ProgramChanged(SessionId, eventArgs.Port, eventArgs.Program), nameof(OnProgramChanged));
            }
            else
            {
                logger?.Debug(() =>
                    FormattableString.Invariant(
                        $"{nameof(OnProgramChanged)} called for sessionId: {SessionId}, port: {eventArgs.Port}, program: {eventArgs.Program}, but callbacks not raised due to no subscribers."));
            }
        }

        /// <summary>
        /// Chip controller program events are forwarded only when IsProgramChanged is true.
        /// Otherwise they are logged and nothing else happens.
        /// </summary>
        private void ChipControllerProgramStateChanged(ChipControllerProgramChangedEventArgs e)
        {
            logger?.Debug(() => $"medium session {SessionId}, port {e.Port}, program {e.Program}({e.IsProgramChanged})");

            if (e.IsProgramChanged)
            {
                if (chipCallbacksCollection.Any())
                {
                    RaiseCallbacks(c => c.ProgramChanged(SessionId, e.Port, e.Program), nameof(ChipControllerProgramStateChanged));
                }
                else
                {
                    logger?.Debug(() =>
                        FormattableString.Invariant(
                            $"{nameof(ChipControllerProgramStateChanged)} for sessionId: {SessionId}, port: {e.Port}, program: {e.Program}, but callbacks not raised due to no subscribers."));
                }
            }
        }

        private void ChipControllerAudibleSettingsStateChanged(ChipControllerAudibleSettingsEventArgs e)
        {
            // Audible settings progress is reported to subscribers as a communication state, using
            // the converted value.
            var changedCommunicationState = e.AudibleSettingsUpdateState.ToCommunicationStateFromAudibleSettingsState();
            logger?.Debug(() => $"medium session {SessionId}, port {e.Port}, state: {changedCommunicationState}");

            if (chipCallbacksCollection.Any())
            {
                RaiseCallbacks(c => c.CommunicationStatesChanged(SessionId, e.Port, changedCommunicationState), nameof(ChipControllerAudibleSettingsStateChanged));
            }
            else
            {
                logger?.Debug(() =>
                    FormattableString.Invariant(
                        $"{nameof(ChipControllerAudibleSettingsStateChanged)} called for sessionId: {SessionId}, port: {e.Port}, state: {changedCommunicationState}, but callbacks not raised due to no subscribers."));
            }
        }

        private void RemoteAssistanceFlushOnStateChanged(RemoteAssistanceFlushEventArgs e)
        {
            // Flush progress is likewise mapped to a communication state, so subscribers see it
            // together with queue states.
            var changedCommunicationState = e.FlushState.ToCommunicationStateFromFlushState();
            logger?.Debug(() => $"medium session {SessionId}, port {e.Port}, state: {changedCommunicationState}");

            if (chipCallbacksCollection.Any())
            {
                RaiseCallbacks(c => c.CommunicationStatesChanged(SessionId, e.Port, changedCommunicationState), nameof(RemoteAssistanceFlushOnStateChanged));
            }
            else
            {
                logger?.Debug(() =>
                    FormattableString.Invariant(
                        $"{nameof(RemoteAssistanceFlushOnStateChanged)} called for sessionId: {SessionId}, port: {e.Port}, state: {changedCommunicationState}, but callbacks not raised due to no subscribers."));
            }
        }

        /// <summary>
        /// Copies the event fields into a CharacteristicValue that is created once and shared by
        /// every subscriber for this event.
        /// </summary>
        private void CharacteristicValueChanged(object sender, CharacteristicValueChangedEventArgs e)
        {
            var characteristicValue = new CharacteristicValue
            {
                CharacteristicUid = e.CharacteristicUid,
                ServiceUid = e.ServiceUid,
                Value = e.Value
            };

            RaiseCallbacks(c => c.CharacteristicValueChanged(SessionId, e.Port, characteristicValue), nameof(CharacteristicValueChanged));
        }

        /// <summary>
        /// Raised without an Any() check. An empty subscriber set simply means the loop in
        /// RaiseCallbacks has nothing to invoke.
        /// </summary>
        private void EventReceived(object sender, EventDataReceivedEventArgs eventArgs)
        {
            RaiseCallbacks(c => c.EventReceived(SessionId, eventArgs.Port, eventArgs.ServiceId, eventArgs.EventId, eventArgs.SequenceNumber, eventArgs.Output), nameof(EventReceived));
        }

        private void CommunicationQueueOnStateChanged(CommunicationQueueStateEventArgs args)
        {
            // The queue's busy flag and its foreground and background changes are combined into
            // one communication state before forwarding.
            var changeToState = StateConverter.ToCommunicationStateFromQueueState(args.IsBusy, args.BackgroundOperationState, args.BackgroundQueueStateChanged, args.QueueStateChanged);
            if (chipCallbacksCollection.Any())
            {
                RaiseCallbacks(c => c.CommunicationStatesChanged(SessionId, args.Port, changeToState), nameof(CommunicationQueueOnStateChanged));
            }
            else
            {
                logger?.Debug(() =>
                    FormattableString.Invariant(
                        $"{nameof(CommunicationQueueOnStateChanged)} called for sessionId: {SessionId}, port: {args.Port}, state: {changeToState}, but callbacks not raised due to no subscribers."));
            }
        }

        /// <summary>
        /// A single event carries either an error or a connection change. HasError decides which
        /// callback is used, never both.
        /// </summary>
        private void StateManagerStateChanged(StateManagerEventArgs args)
        {
            if (args.HasError)
            {
                string gattStatus = string.Empty;
                // Only Bluetooth error details add GATT text, and only to the log line. The full
                // additional information object still goes to subscribers.
                if (args.AdditionalErrorInformation is BluetoothErrorInformation bluetoothErrorInformation)
                {
                    gattStatus = FormattableString.Invariant($"gatt status {bluetoothErrorInformation.GattStatus}, description {bluetoothErrorInformation.GattErrorDescription} ");
                }

                logger?.Debug(() => FormattableString.Invariant(
                    $"Error with id {args.ErrorId} returned to callback for medium session {SessionId}, port {args.Port}, message {args.ErrorMessage}, {gattStatus}"));

                if (chipCallbacksCollection.Any())
                {
                    RaiseCallbacks(c => c.CommunicationError(SessionId, args.Port, args.ErrorId, args.ErrorMessage, args.Recoverable, args.AdditionalErrorInformation),
                        nameof(StateManagerStateChanged));
                }
                else
                {
                    logger?.Debug(() =>
                        FormattableString.Invariant(
                            $"{nameof(StateManagerStateChanged)} called for {SessionId}, errorId: {args.ErrorId}, but callbacks not raised due to no subscribers."));
                }
            }
            else
            {
                // An explicit TransitionState takes priority. The converted NewState is used only
                // when that is null.
                var state = args.TransitionState ?? args.NewState.ToConnectionState();
                if (chipCallbacksCollection.Any())
                {
                    RaiseCallbacks(c => c.ConnectionStateChanged(SessionId, args.Port, state), nameof(StateManagerStateChanged));
                }
                else
                {
                    logger?.Debug(() =>
                        FormattableString.Invariant(
                            $"{nameof(StateManagerStateChanged)} called for sessionId: {SessionId}, port: {args.Port}, state: {state}, but callbacks not raised due to no subscribers."));
                }
            }
        }

        /// <summary>
        /// Invokes subscribers one by one on the calling thread. Keys is a snapshot, so subscribing
        /// or unsubscribing during the loop does not disturb it. An exception from one subscriber
        /// is logged and the rest are still called.
        /// </summary>
        private void RaiseCallbacks(Action<IChipCallbacks> actionToQueue, [CallerMemberName] string methodName = null)
        {
            foreach (var callbacksId in chipCallbacksCollection.Keys)
            {
                try
                {
                    actionToQueue.Invoke(callbacksId);
                }
                catch (Exception e)
                {
                    logger?.Warn($"An error occurred when raising the callbacks for method '{methodName}'.", e);
                }
            }
        }

        /// <summary>
        /// Unlike RaiseCallbacks, each subscriber's task is awaited in turn. A slow subscriber
        /// delays the ones after it, and a faulted one is logged and skipped.
        /// </summary>
        private async Task RaiseMediumReassignedCallback(string sessionId)
        {
            foreach (var callbacksId in chipCallbacksCollection.Keys)
            {
                try
                {
                    await callbacksId.MediumReassigned(sessionId).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    logger?.Warn($"An error occurred when raising the callbacks for medium reassigned event.", e);
                }
            }
        }

        /// <summary>
        /// A concurrent dictionary used as a set of subscribers. Only the keys are used, and the
        /// values stay null.
        /// </summary>
        internal class ChipCallbacksCollection : ConcurrentDictionary<IChipCallbacks, object>
        {
            public ChipCallbacksCollection() : base(new ChipCallbacksEqualityComparer())
            {
            }

            /// <summary>
            /// Equality is by reference, so two distinct subscriber objects that compare equal by
            /// value are still stored separately.
            /// </summary>
            private class ChipCallbacksEqualityComparer : IEqualityComparer<IChipCallbacks>
            {
                public bool Equals(IChipCallbacks x, IChipCallbacks y)
                {
                    return ReferenceEquals(x, y);
                }

                public int GetHashCode(IChipCallbacks obj)
                {
                    return obj.GetHashCode();
                }
            }
        }
    }
}
