/*
 * Acts as the HCP side of a remote-assistance session: discovery, connection and chip-command
 * calls become HalFunctionPackages sent over a cloud connection built around a remote-assistance
 * transport, instead of touching a local medium. InitializeAsync must run first, because it
 * creates the transport, publisher and cloud connection and registers them with the medium
 * session; ReleaseAssignedMediumAsync undoes that wiring. Configuration chip commands are not sent
 * at once: they are queued per port and answered immediately with a blank command, and
 * FlushDeviceDataAsync later sends only the last queued one, reporting Pending, Started, Completed
 * or Failed through StateChanged. Per-port semaphores guard the queues and flush states, and a
 * failed port send clears that port's queue.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService
{
    internal class RemoteAssistanceHcpSessionState : ISessionState, IInstrumentDiscovery, IInstrumentTransitions, IInstrumentOperations, IInstrumentSettingsRecovery, IBondedDevices, IBleReconnectionStrategy, IDisposable, INotifyStateChanged<RemoteAssistanceFlushEventArgs>
    {
        private readonly IRemoteAssistanceTransportFactory remoteAssistanceTransportFactory;
        private readonly IRemoteAssistanceHcpPublisherFactory remoteAssistanceHcpPublisherFactory;
        private readonly IRemoteAssistanceHcpPortScanningCallback remoteAssistanceHcpPortScanningCallback;
        private readonly ICloudConnectionFactory cloudConnectionFactory;
        /// <summary>
        /// Maps each port to a channel id drawn from RemoteAssistanceParameters.ChannelIds;
        /// port-specific sends obtain a channel first, and DisconnectAsync and CloseAsync release
        /// it afterwards.
        /// </summary>
        private readonly ChannelSelector channelSelector;
        private readonly IMediumSession mediumSession;
        /// <summary>
        /// Passed to CloseConnectionAsync when the medium is released; defaults to 5000.
        /// </summary>
        private readonly int clearChannelsTimeout;
        
        /// <summary>
        /// One SemaphoreSlim(1) per port, created lazily by GetOrAdd; it serializes access to that
        /// port's plain List in commandQueue and its entry in flushStates.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> queueLocks = new ConcurrentDictionary<string, SemaphoreSlim>();
        /// <summary>
        /// Configuration commands waiting to be flushed, per port; lists are only read or changed
        /// while holding the port's entry in queueLocks.
        /// </summary>
        private readonly ConcurrentDictionary<string, IList<ChipCommand>> commandQueue = new ConcurrentDictionary<string, IList<ChipCommand>>();
        /// <summary>
        /// Per-port flush progress: absent means nothing pending, Pending after the first enqueue,
        /// Started while a flush runs; removed when a flush finds an empty queue or the queue is
        /// cancelled.
        /// </summary>
        private readonly ConcurrentDictionary<string, FlushState> flushStates = new ConcurrentDictionary<string, FlushState>();
        
        /// <summary>
        /// These four are assigned by InitializeAsync and used by nearly every other method;
        /// transport and hcpPublisher are set back to null on release, cloudConnection is kept.
        /// </summary>
        private string remoteAssistanceId;
        private IRemoteAssistanceTransport transport;
        private IRemoteAssistanceHcpPublisher hcpPublisher;
        private ICloudConnection cloudConnection;
        private readonly ILogger logger;

        public ISessionState InnerSessionState { get; }

        /// <summary>
        /// Starts with an empty handler, so raising it works even with no subscribers.
        /// </summary>
        public event EventHandler<RemoteAssistanceFlushEventArgs> StateChanged = (_, __) => { };

        internal RemoteAssistanceHcpSessionState(
            IRemoteAssistanceTransportFactory remoteAssistanceTransportFactory,
            IRemoteAssistanceHcpPublisherFactory remoteAssistanceHcpPublisherFactory,
            IRemoteAssistanceHcpPortScanningCallback remoteAssistanceHcpPortScanningCallback,
            ICloudConnectionFactory cloudConnectionFactory,
            IMediumSession mediumSession,
            ILoggerProvider loggerProvider = null,
            int clearChannelsTimeout = 5000)
        {
            this.remoteAssistanceTransportFactory = remoteAssistanceTransportFactory ?? throw new ArgumentNullException(nameof(remoteAssistanceTransportFactory));
            this.remoteAssistanceHcpPublisherFactory = remoteAssistanceHcpPublisherFactory ?? throw new ArgumentNullException(nameof(remoteAssistanceHcpPublisherFactory));
            this.remoteAssistanceHcpPortScanningCallback = remoteAssistanceHcpPortScanningCallback ?? throw new ArgumentNullException(nameof(remoteAssistanceHcpPortScanningCallback));
            this.cloudConnectionFactory = cloudConnectionFactory ?? throw new ArgumentNullException(nameof(cloudConnectionFactory));
            channelSelector = new ChannelSelector(RemoteAssistanceParameters.ChannelIds);
            this.mediumSession = mediumSession ?? throw new ArgumentNullException(nameof(mediumSession));
            this.clearChannelsTimeout = clearChannelsTimeout;
            // Null when no provider is given; every use goes through the null-conditional
            // operator.
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
        }

        public Task InitializeAsync(string mediumConnectionString, MediumKey mediumKey, SessionTransitionMode transitionMode, CancellationToken cancellationToken)
        {
            // Transfer mode is rejected before any transport or publisher is created.
            if (SessionTransitionMode.Transfer.Equals(transitionMode))
            {
                throw new ArgumentException("Transfer is not handled by RemoteAssistanceHcpSessionState.", nameof(transitionMode));
            }
            
            remoteAssistanceId = mediumKey.RemoteAssistanceId;
            // The transport is opened for this remote-assistance id in the Hcp participant role,
            // and the cloud connection is built on top of it.
            transport = remoteAssistanceTransportFactory.Create(remoteAssistanceId, ParticipantMode.Hcp);
            hcpPublisher = remoteAssistanceHcpPublisherFactory.Create();
            cloudConnection = cloudConnectionFactory.Create(transport);

            // Both the HCP publisher and this object are registered; ReleaseAssignedMediumAsync
            // removes both in the same way.
            mediumSession.AddPublisher(hcpPublisher);
            mediumSession.AddPublisher(this);
            // Incoming packages are routed to the HCP publisher for as long as the session is
            // initialized.
            transport.ReceivePackageAsync += hcpPublisher.ReceivePackageAsync;
            transport.CommunicationError += RemoteTransportOnCommunicationError;
            return Task.CompletedTask;
        }

        public void AbortInitialize()
        {
            
        }
        
        public async Task ReleaseAssignedMediumAsync()
        {
            // The cloud connection is closed before the handlers are detached and the transport is
            // disposed.
            await cloudConnection.CloseConnectionAsync(clearChannelsTimeout).ConfigureAwait(false);
            
            transport.ReceivePackageAsync -= hcpPublisher.ReceivePackageAsync;
            transport.CommunicationError -= RemoteTransportOnCommunicationError;
            mediumSession.RemovePublisher(hcpPublisher);
            mediumSession.RemovePublisher(this);

            (transport as IDisposable)?.Dispose();
            transport = null;
            hcpPublisher = null;
        }

        public async Task<MediumParameters> RetrieveMediumParameterAsync()
        {
            var halFunctionPackage = CreateBasePackage();
            halFunctionPackage.Name = nameof(RetrieveMediumParameterAsync);
            // Port-less calls use the fixed channel "HALDetectMaster"; Single throws unless the
            // response carries exactly one MediumParametersFunctionArgument.
            var response = await cloudConnection.SendAsync(halFunctionPackage, "HALDetectMaster").ConfigureAwait(false);
            return response.Package.Arguments
                .OfType<MediumParametersFunctionArgument>()
                .Select(fa => fa.Value)
                .Single();
        }

        public Task RemoveDetectedInstrumentAsync(string port)
        {
            var halFunctionPackage = CreateBasePackage(port);
            halFunctionPackage.Name = nameof(RemoveDetectedInstrumentAsync);
            // The send is started but not awaited, so the local instrument list is updated at once
            // and the returned task still reports the send's outcome.
            var task = cloudConnection.SendAsync(halFunctionPackage, "HALDetectSlave");
            mediumSession.RemoveInstrument(port);
            return task;
        }

        public Task AddOrUpdateDetectedInstrumentAsync(string port, InstrumentDetails instrument)
        {
            var halFunctionPackage = CreateBasePackage(port);
            halFunctionPackage.Name = nameof(AddOrUpdateDetectedInstrumentAsync);
            halFunctionPackage.Arguments = new FunctionArgument[] { new InstrumentDetailsFunctionArgument() { Value = instrument } };
            var task = cloudConnection.SendAsync(halFunctionPackage, "HALDetectSlave");
            mediumSession.AddOrUpdateInstrument(port, instrument);
            return task;
        }

        public async Task StartPortScanningAsync(IPortScanningCallback scanningCallback, PortScanMode scanMode, ScanningType scanningType, CancellationToken cancellationToken, string[] knownBlePorts = null)
        {
            // The callback is attached and hooked to the transport before the request goes out, so
            // results that arrive right after it are caught.
            remoteAssistanceHcpPortScanningCallback.Attach(scanningCallback);
            transport.ReceivePackageAsync += remoteAssistanceHcpPortScanningCallback.ReceivePackageAsync;
            var halFunctionPackage = CreateBasePackage();
            halFunctionPackage.Name = nameof(StartPortScanningAsync);
            halFunctionPackage.Arguments = new FunctionArgument[]
            {
                new PortScanModeFunctionArgument() { Value = scanMode },
                new ScanningTypeFunctionArgument() { Value = scanningType }
            };
            bool failed = false;
            try
            {
                await cloudConnection.SendAsync(halFunctionPackage, "HALDetectMaster").ConfigureAwait(false);
            }
            catch (Exception)
            {
                failed = true;
                throw;
            }
            finally
            {
                // The callback stays attached only after a successful send with a real scanning
                // type; a failure or ScanningType.None detaches it here, otherwise
                // StopPortScanningAsync does.
                if (failed || scanningType == ScanningType.None)
                {
                    remoteAssistanceHcpPortScanningCallback.Detach();
                    transport.ReceivePackageAsync -= remoteAssistanceHcpPortScanningCallback.ReceivePackageAsync;
                }
            }
        }

        public async Task StopPortScanningAsync()
        {
            var halFunctionPackage = CreateBasePackage();
            halFunctionPackage.Name = nameof(StopPortScanningAsync);
            try
            {
                await cloudConnection.SendAsync(halFunctionPackage, "HALDetectSlave").ConfigureAwait(false);
            }
            finally
            {
                // Checked first because a failed or None-type start has already detached the
                // callback.
                if (remoteAssistanceHcpPortScanningCallback.IsAttached)
                {
                    remoteAssistanceHcpPortScanningCallback.Detach();
                    transport.ReceivePackageAsync -= remoteAssistanceHcpPortScanningCallback.ReceivePackageAsync;
                }
            }
        }

        public async Task ConnectAsync(string port, string serialNumber, SessionType sessionType, ConnectionOptions connectOptions)
        {
            var halFunctionPackage = CreateBasePackage(port);
            halFunctionPackage.Name = nameof(ConnectAsync);
            halFunctionPackage.Arguments = new FunctionArgument[]
            {
                new StringFunctionArgument() { Value = serialNumber },
                new SessionTypeFunctionArgument() { Value = sessionType },
                new ConnectionOptionsFunctionArgument() { Value = connectOptions }
            };
            
            var sessionData = mediumSession.SessionData;

            // The port must be among the detected instruments; otherwise nothing is sent and no
            // channel is obtained.
            if (!sessionData.DetectedInstruments.TryGetValue(port, out _))
            {
                throw new ChipServiceException("No instrument detected: " + port);
            }

            var channelId = channelSelector.ObtainChannelId(port);

            await SendAsync(halFunctionPackage, channelId).ConfigureAwait(false);

            // Any configuration commands still queued for the port are dropped once the connect
            // has been sent.
            await CancelAndClearFlushQueue(port).ConfigureAwait(false);
        }

        public async Task DisconnectAsync(string port, DisconnectOptions disconnectOptions)
        {
            var halFunctionPackage = CreateBasePackage(port);
            halFunctionPackage.Name = nameof(DisconnectAsync);
            halFunctionPackage.Arguments = new FunctionArgument[]
            {
                new DisconnectOptionsFunctionArgument() { Value = disconnectOptions }
            };
            var channelId = channelSelector.ObtainChannelId(port);

            var response = await SendAsync(halFunctionPackage, channelId).ConfigureAwait(false);

            // The queue is cleared while the port still holds its channel; the channel is released
            // only after that.
            await CancelAndClearFlushQueue(port).ConfigureAwait(false);

            channelSelector.ReleaseChannelId(port);

            //This is mocking min. 1) In case of a connection timeout, or 2) Sent is first is the last connection state received.
            if (response.ResponseStatus == CloudResponseStatus.NotSent)
            {
                hcpPublisher.RaiseConnectionStateChanged(port, ConnectionState.Unused);
            }
        }

        public async Task CloseAsync(string port)
        {
            var halFunctionPackage = CreateBasePackage(port);
            halFunctionPackage.Name = nameof(CloseAsync);

            var channelId = channelSelector.ObtainChannelId(port);
            var response = await SendAsync(halFunctionPackage, channelId).ConfigureAwait(false);
            channelSelector.ReleaseChannelId(port);

            //This is mocking min. 1) In case of a connection timeout, or 2) Sent is first is the last connection state received.
            if (response.ResponseStatus == CloudResponseStatus.NotSent)
            {
                hcpPublisher.RaiseConnectionStateChanged(port, ConnectionState.Unused);
            }
        }
        
        public ConnectionState GetConnectionState(string port)
        {
            // Connection state is not tracked in this mode, so this always throws.
            throw new InvalidOperationException($"The method {nameof(GetConnectionState)} is not available in HCP mode.");
        }

        public async Task<ChipCommand[]> ExecuteChipCommandsAsync(string port, params ChipCommand[] chipCommands)
        {
            // Configuration commands short-circuit the cloud call: for [config] the result is a
            // one-element array with a blank HIConfigurationChipCommand, while a config command
            // mixed with others makes Single in TryEnqueuingCommand throw.
            if (TryEnqueuingCommand(port, out var commandTask, chipCommands))
            {
                var result = await commandTask.ConfigureAwait(false);
                return new[] { result };
            }

            var halFunctionPackage = CreateBasePackage(port);
            halFunctionPackage.Name = nameof(ExecuteChipCommandsAsync);
            halFunctionPackage.Arguments = chipCommands
                .Select(cc => new ChipCommandFunctionArgument() { Value = cc })
                .Cast<FunctionArgument>()
                .ToArray();
            var channelId = channelSelector.ObtainChannelId(port);
            var response = await SendAsync(halFunctionPackage, channelId).ConfigureAwait(false);
            // Returns every ChipCommandFunctionArgument value of the response in its order.
            return response.Package.Arguments
                .OfType<ChipCommandFunctionArgument>()
                .Select(fa => fa.Value)
                .ToArray();
        }

        public async Task<ChipCommand> ExecuteChipCommandAsync(string port, ChipCommand chipCommand)
        {
            if (TryEnqueuingCommand(port, out var commandTask, chipCommand))
            {
                var result = await commandTask.ConfigureAwait(false);
                return result;
            }
            
            var halFunctionPackage = CreateBasePackage(port);
            halFunctionPackage.Name = nameof(ExecuteChipCommandAsync);
            halFunctionPackage.Arguments = new FunctionArgument[]
            {
                new ChipCommandFunctionArgument() { Value = chipCommand },
            };
            var channelId = channelSelector.ObtainChannelId(port);
            var response = await SendAsync(halFunctionPackage, channelId).ConfigureAwait(false);
            // Single throws unless the response holds exactly one ChipCommandFunctionArgument.
            return response.Package.Arguments
                .OfType<ChipCommandFunctionArgument>()
                .Select(fa => fa.Value)
                .Single();
        }

        public async Task FlushDeviceDataAsync(string port, HIConfigurationPersistanceOption persistenceOption)
        {
            var raiseEvent = false;
            var flushCommands = new List<ChipCommand>();
            // The queue is copied and cleared under the port lock, so commands enqueued during the
            // send wait for the next flush.
            var queueLock = queueLocks.GetOrAdd(port, _ => new SemaphoreSlim(1));

            await queueLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (this.commandQueue.TryGetValue(port, out var commandQueue))
                {
                    flushCommands.AddRange(commandQueue);
                    commandQueue.Clear();
                    
                    if (flushCommands.Any())
                    {
                        // An event is raised when the state is new or was Pending; if another
                        // flush already set Started, the state is kept and no second Started event
                        // is raised.
                        flushStates.AddOrUpdate(port, (_) => { raiseEvent = true; return FlushState.Started; }, (_, oldState) =>
                        {
                            if (oldState == FlushState.Started) return oldState;
                            
                            raiseEvent = true;
                            return FlushState.Started;
                        });
                    }
                    else
                    {
                        // An empty queue ends the flush with the state removed, nothing sent and
                        // no event.
                        flushStates.TryRemove(port, out _);
                        return;
                    }
                }
                else
                {
                    // A port that never queued a configuration command has nothing to flush.
                    return;
                }
            }
            finally
            {
                queueLock.Release();
            }

            // Only the last queued command is sent; earlier ones were already answered with blanks
            // and are dropped here.
            var command = flushCommands[flushCommands.Count - 1] as HIConfigurationChipCommand;

            // Falls back to Guid.Empty when the last command is not a configuration command.
            var fittingId = command?.HiidData.GetFittingId() ?? Guid.Empty;

            if (raiseEvent)
            {
                RaiseFlushStateChanged(port, FlushState.Started, fittingId);
            }
            
            try
            {
                if (command != null)
                {
                    command.PersistanceOption = persistenceOption;
                }
                
                var halFunctionPackage = CreateBasePackage(port);
                // Named as a single chip command, so the remote side handles the flush like an
                // ExecuteChipCommandAsync call.
                halFunctionPackage.Name = nameof(ExecuteChipCommandAsync);
                halFunctionPackage.Arguments = new FunctionArgument[]
                {
                    new ChipCommandFunctionArgument() { Value = command },
                };
                var channelId = channelSelector.ObtainChannelId(port);
                 // Goes straight to the cloud connection, so failure handling is the catch below,
                 // which also raises Failed.
                 _ = await cloudConnection.SendAsync(halFunctionPackage, channelId).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // On failure the port's queue and flush state are cleared before Failed is raised
                // and the exception rethrown.
                await CancelAndClearFlushQueue(port).ConfigureAwait(false);
                RaiseFlushStateChanged(port, FlushState.Failed, fittingId);
                throw;
            }
            
            // Completed is raised after every successful send, even when Started was not raised by
            // this call.
            RaiseFlushStateChanged(port, FlushState.Completed, fittingId);
        }
        
        public bool HasStoredSettingsForInstrument(InstrumentDetails instrumentDetails, bool discardRuntimeMemoryMapVersionCheck = false)
        {
            // This operation has arguments that are incompatible with the Cloud calls
            return false;
        }

        public Task RestoreSettingsAsync(string port)
        {
            // Settings restore is not supported here and always throws.
            throw new InvalidOperationException($"The method is not available in the HCP mode.");
        }
        
        /// <summary>
        /// Wraps port sends: any exception clears the port's queue and flush state, then is
        /// rethrown unchanged.
        /// </summary>
        private async Task<CloudResponse> SendAsync(HalFunctionPackage halFunctionPackage, string channelId)
        {
            try
            {
                return await cloudConnection.SendAsync(halFunctionPackage, channelId).ConfigureAwait(false);
            }
            catch (Exception)
            {
                await CancelAndClearFlushQueue(halFunctionPackage.Port).ConfigureAwait(false);
                throw;
            }
        }
        
        /// <summary>
        /// Swallows ObjectDisposedException because Dispose may already have disposed the port's
        /// semaphore; the queue then stays as it was.
        /// </summary>
        private async Task CancelAndClearFlushQueue(string port)
        {
            try
            {
                var queueLock = queueLocks.GetOrAdd(port, _ => new SemaphoreSlim(1));

                await queueLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    if (this.commandQueue.TryGetValue(port, out var commandQueue))
                    {
                        commandQueue.Clear();
                    }

                    flushStates.TryRemove(port, out _);
                }
                finally
                {
                    queueLock.Release();
                }
            }
            catch (ObjectDisposedException)
            {
                //Possibly disposed
            }
        }

        private void RaiseFlushStateChanged(string port, FlushState flushState, Guid fittingId)
        {
            // Event args carry the state, port and fitting id; handlers run synchronously on the
            // caller's thread.
            StateChanged?.Invoke(this, new RemoteAssistanceFlushEventArgs(flushState, port, fittingId));
        }

        private void RemoteTransportOnCommunicationError(object sender, CommunicationErrorEventArgs communicationError)
        {
            // hcpPublisher is null after release, so errors that arrive later are dropped.
            hcpPublisher?.RaiseCommunicationError(communicationError.Port, communicationError.ErrorId, communicationError.InfoMessage,
                communicationError.Recoverable);

        }
        
        /// <summary>
        /// Returns true and a completed task holding a blank command when any command is a
        /// configuration command; otherwise returns false with a null task and the caller sends
        /// normally.
        /// </summary>
        private bool TryEnqueuingCommand(string port, out Task<ChipCommand> commandTask, params ChipCommand[] chipCommands)
        {
            // In HCP mode, HIConfigurationChipCommands are queued and send without waiting for reply, then a completed response is returned to the user.
            if (chipCommands.Any(c => c is HIConfigurationChipCommand))
            {
                var raiseEvent = false;
                // Single throws if more than one command was passed alongside the configuration
                // command.
                var command = (HIConfigurationChipCommand)chipCommands.Single();
                var queueLock = queueLocks.GetOrAdd(port, _ => new SemaphoreSlim(1));

                // Blocking Wait, since this method is synchronous; it holds the calling thread
                // until the port lock is free.
                queueLock.Wait();
                try
                {
                    var commandQueue = this.commandQueue.GetOrAdd(port, _ => new List<ChipCommand>());
                    // Checked before Add: first enqueue creates Pending and raises it; second
                    // enqueue finds elements, keeps the state and raises nothing; after a flush
                    // empties the queue, the next enqueue sets Pending again and raises it.
                    var hasElements = commandQueue.Any();
                    
                    commandQueue.Add(command);

                    flushStates.AddOrUpdate(port, (_) => { raiseEvent = true; return FlushState.Pending; }, (_, fs) =>
                    {
                        if (hasElements) return fs;
                        raiseEvent = true;
                        return FlushState.Pending;
                    });
                    
                    // Callers receive this blank command instead of a device reply.
                    commandTask = Task.FromResult<ChipCommand>(new HIConfigurationChipCommand());
                }
                finally
                {
                    queueLock.Release();
                }
                
                if (raiseEvent)
                {
                    // Raised after the lock is released, so handlers cannot block other queue
                    // operations on this port.
                    RaiseFlushStateChanged(port, FlushState.Pending, command.HiidData.GetFittingId());
                }
                
                return true;
            }

            commandTask = null;
            return false;
        }

        /// <summary>
        /// Copies the current log scope's trigger and trace id into the package, with trace id 0
        /// when there is no logger or scope.
        /// </summary>
        private HalFunctionPackage CreateBasePackage(string port = null)
        {
            var scope = logger?.GetScope();
            var halFunctionPackage = new HalFunctionPackage
            {
                Trigger = scope?.Trigger,
                RemoteTraceId = scope?.TraceId ?? 0,
                Port = port
            };

            if (port != null)
            {
                halFunctionPackage.Port = port;
            }

            return halFunctionPackage;
        }

        /// <inheritdoc/>
        public Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync()
        {
            // Bonded devices and BLE reconnection have no remote-assistance form; these four
            // methods always throw.
            throw new InvalidOperationException("The method is not available in a remote assistance session.");
        }

        /// <inheritdoc/>
        public BleReconnectionStrategy GetSupportedBleReconnectionStrategy()
        {
            throw new InvalidOperationException("The method is not available in a remote assistance session.");
        }

        /// <inheritdoc/>
        public void StartBleReconnection(string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
        {
            throw new InvalidOperationException("The method is not available in a remote assistance session.");
        }

        /// <inheritdoc/>
        public void StopBleReconnection(string[] ports)
        {
            throw new InvalidOperationException("The method is not available in a remote assistance session.");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                logger?.Debug("Disposing RemoteAssistanceHcpSessionState");
                
                // Only the per-port semaphores are disposed, each in its own try so one failure
                // does not stop the rest; the transport and cloud connection are left to
                // ReleaseAssignedMediumAsync.
                foreach (var queueLock in queueLocks.Values)
                {
                    try
                    {
                        queueLock.Dispose();
                    }
                    catch
                    {
                        // Suppressed
                    }
                }
            }
        }
    }
}
