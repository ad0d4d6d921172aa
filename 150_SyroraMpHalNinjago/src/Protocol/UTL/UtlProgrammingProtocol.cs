/*
 * Runs programming operations against a device through a UTL message client. Before each batch it
 * connects, runs service discovery (cached after the first success) and authenticates, with
 * discovery and authentication running concurrently. It can add metadata commands to the batch,
 * then schedules each operation into a UTL message, sends the whole batch in one call, and matches
 * responses back in queue order. Reads and writes go through a retry loop that rebuilds the
 * operations with a new transaction id while the device answers status 214. Unsolicited UTL events
 * are resolved through the shared serviceDiscovery table, sequence-checked per (service id,
 * handle, event id), decoded and re-raised as EventDataReceived.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Syrora.MpHal.LoggingInterface;
    using Syrora.MpHal.MediumService;
    using ErrorId = Syrora.MpHal.Ninjago.ErrorId;
    using Syrora.MpHal.MetaxRuntimeModel;
    using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
    using Syrora.MpHal.MetaxRuntimeModel.Physical;
    using Syrora.MpHal.Ninjago.Logging;
    using Syrora.MpHal.Ninjago.Logical;
    using Syrora.MpHal.Ninjago.Protocol.Aurora;
    using Syrora.MpHal.Ninjago.Protocol.PIF2;
    using Syrora.MpHal.Ninjago.Protocol.SWD;

    /// <summary>
    /// A programming protocol utilizing the UTL protocol over BLE.
    /// </summary>
    internal class UtlProgrammingProtocol : ProgrammingProtocol {
        /// <summary>
        /// <para>UTL specific execution result detail: Already have an active SoPi programming transaction for chip.</para>
        /// <para>The CommandServer has become owner of the chip, due to a programming transaction, and the requester
        /// does not have that ownership of the chip.</para>
        /// </summary>
        private const int SopiTransTransactionAlreadyActiveStatusCode = 214;

        /// <summary>
        /// Maximum total time in seconds spent retrying the service discovery.
        /// </summary>
        private const int MaximumTotalDiscoverySeconds = 15;

        /// <summary />
        private readonly IUtlMetadataHandlerSwitch metadataHandlerSwitch;

        /// <summary />
        private readonly IUtlMessageClient messageClient;

        /// <summary />
        private readonly IUtlMessageScheduler messageScheduler;

        /// <summary />
        private readonly IMediumService mediumService;

        /// <summary />
        private readonly IHICommandEventFactoryProvider commandEventFactoryProvider;

        /// <summary />
        private readonly UtlMetadataHandler utlMetadataHandler;

        /// <summary />
        private readonly string transportProtocol;

        /// <summary />
        private readonly string connectionId;

        /// <summary />
        private readonly string port;

        /// <summary />
        private readonly ILogger logger;
        /// <summary>
        /// Incremented once per DoExecuteAsync call, including nested calls made for discovery and
        /// input-metadata reads, and used only as a log prefix; it is not synchronized.
        /// </summary>
        private int executionCounter;
        /// <summary>
        /// Set by Dispose so a second Dispose call does not dispose the message client again.
        /// </summary>
        private bool disposed;

        /// <summary />
        private IDictionary<int, ServiceInfo> serviceDiscovery = new Dictionary<int, ServiceInfo>();

        /// <summary />
        private ConcurrentDictionary<ValueTuple<int, byte, byte>, byte> eventSequenceNumbers;

        /// <summary />
        private readonly TimeSpan MaxDiscoveryBackoffTime = TimeSpan.FromSeconds(1);

        /// <summary />
        public UtlProgrammingProtocol(
            IUtlMessageClient utlMessageClient,
            IMediumService mediumService,
            IHICommandEventFactoryProvider commandEventFactoryProvider,
            IUtlMetadataHandlerSwitch metadataHandlerSwitch,
            string connectionId,
            string port,
            string transportProtocol) {
            this.metadataHandlerSwitch = metadataHandlerSwitch;
            // The logger may be null when no LoggerProvider instance exists; every use in this
            // class goes through ?. so a missing logger only disables logging.
            this.logger = LoggerProvider.Instance?.GetLogger(this.GetType().FullName);
            // Keys are (service id, service handle, event id) and values are the last sequence
            // number seen; InitializeAsync replaces this dictionary again.
            this.eventSequenceNumbers = new ConcurrentDictionary<(int, byte, byte), byte>();
            this.messageClient = utlMessageClient;
            // Default scheduler; the internal constructor chains here first and then overwrites it
            // when a scheduler is injected.
            this.messageScheduler = new UtlMessageScheduler(this.logger);
            this.mediumService = mediumService;
            this.commandEventFactoryProvider = commandEventFactoryProvider;
            this.utlMetadataHandler = new UtlMetadataHandler(commandEventFactoryProvider);
            this.connectionId = connectionId;
            this.port = port;
            this.transportProtocol = transportProtocol;
            // A null client is accepted at construction; only then is the event handler not
            // attached, and CloseAsync and IsConnected tolerate the null.
            if(this.messageClient != null) {
                this.messageClient.EventDataReceived += this.MessageClientOnUtlEventReceived;
            }
        }

        /// <summary>
        /// Chains to the public constructor, so a default UtlMessageScheduler is created first and
        /// then replaced by the injected one if one is given.
        /// </summary>
        internal UtlProgrammingProtocol(
            IUtlMessageClient utlMessageClient,
            IMediumService mediumService,
            IHICommandEventFactoryProvider commandEventFactoryProvider,
            IUtlMetadataHandlerSwitch metadataHandlerSwitch,
            string connectionId,
            string port,
            string transportProtocol,
            IUtlMessageScheduler messageScheduler = null) : this(utlMessageClient, mediumService,
            commandEventFactoryProvider, metadataHandlerSwitch,
            connectionId, port, transportProtocol) {
            this.messageScheduler = messageScheduler ?? new UtlMessageScheduler(this.logger);
        }

        /// <summary />
        public override event EventHandler<EventDataReceivedEventArgs> EventDataReceived;

        /// <summary />
        public override IBufferManager BufferManager => throw new NotSupportedException("BufferManager is not supported for UTL");

        /// <summary />
        public override ProgrammingProtocolVersions Version => ProgrammingProtocolVersions.Utl;

        /// <summary />
        private bool IsConnected => this.messageClient?.IsConnected ?? false;

        /// <summary />
        public override Task<Dictionary<string, int>> IdentifyAsync() {


            // The transport is chosen by exact, case-sensitive string comparison. For BLE a fixed
            // identification dictionary is returned without contacting the device.
            if(this.transportProtocol == "BLE") {
                return Task.FromResult(new Dictionary<string, int> {
                    {"FittingProtocolVersion", 128}
                });
            }
            else if(this.transportProtocol == "PIF2") {
                // PIF2 and SWD identification is delegated to a new protocol object built on the
                // same medium service, connection id and port.
                var pif2Protocol = new Pif2Protocol(mediumService, connectionId, port);
                return pif2Protocol.IdentifyAsync();
            }
            else if(this.transportProtocol == "SWD") {
                var swdProtocol = new SwdProtocol(mediumService, connectionId, port);
                return swdProtocol.IdentifyAsync();
            }

            // Any other transport value, including null, ends in this exception.
            throw new NinjagoException(ErrorId.Undefined, false, "Transport protocol is not defined " + this.transportProtocol);
        }

        /// <summary />
        public override async Task<ICollection<ServiceInfo>> ServiceDiscoveryAsync() {
            // Discovery is cached once the stored dictionary is non-empty. An empty discovery
            // result is stored but not treated as cached, so the next call would contact the
            // device again.
            if(this.serviceDiscovery.Any()) {
                return this.serviceDiscovery.Values;
            }

            // The discovery request needs an open connection; a failed connect throws here before
            // any request is built.
            await this.EnsureConnectionAsync().ConfigureAwait(false);

            var services = await this.DoServiceDiscoveryAsync().ConfigureAwait(false);

            // Stored before InitializeServiceContracts and logging so that both see the new table,
            // and so later scheduling and event handling can map service ids to handles.
            this.serviceDiscovery = services;

            // The factory provider receives each discovered service as a (uint id, version) pair.
            this.commandEventFactoryProvider.InitializeServiceContracts(
                this.serviceDiscovery.Values.Select(s => ((uint) s.Id, s.Version)).ToArray());
            this.LogServicesFound(this.serviceDiscovery);
            return this.serviceDiscovery.Values;
        }

        public override Task CloseAsync() {
            // With no message client there is nothing to disconnect, so a completed task is
            // returned.
            return this.messageClient?.DisconnectAsync() ?? Task.CompletedTask;
        }

        public override Task SetKeepAlivePeriod(TimeSpan keepAlivePeriod) {
            // Delegates directly to the message client, which must be non-null here.
            return this.messageClient.SetKeepAlivePeriodAsync(keepAlivePeriod);
        }

        /// <summary />
        public override async Task ReadAsync(PhysicalMemoryCollection physicalMemory, IHICommandEventFactory commandEventFactory, Func<int> getNextTransactionId) {
            // Passes null end-user settings, so every returned operation goes through
            // ResultExtractor.
            await this.ReadAsync(physicalMemory, commandEventFactory, null, getNextTransactionId).ConfigureAwait(false);
        }

        public override async Task ReadAsync(PhysicalMemoryCollection physicalMemory, IHICommandEventFactory commandEventFactory, IEnumerable<EndUserSettings> endUserSettings, Func<int> getNextTransactionId) {
            // The performance sensor is disposed when the using block ends; a null logger gives
            // using(null), which C# allows.
            using(this.logger?.CreatePerformanceSensor("Ninjago", "ReadAsync")) {
                // Reads use CancellationToken.None, so they cannot be cancelled by the caller;
                // errors surface as exceptions from SopiTransactionRetry.
                var operations = await this.SopiTransactionRetry(CancellationToken.None, physicalMemory,
                    commandEventFactory, endUserSettings, getNextTransactionId, isRead: true).ConfigureAwait(false);

                PhysicalMemoryCollection physicalMemories;

                // Without end-user settings every operation is turned into memory blocks.
                if(endUserSettings == null) {
                    physicalMemories = ResultExtractor.Extract(operations);
                }
                else {
                    // Operations whose parent command is end_user_settings.get_eus_nvram carry
                    // settings data rather than memory and are handled separately from the memory
                    // results.
                    var eusCommands = operations.OfType<UtlOperation>().Where((op) => op.ParentHiCommand.Name == "end_user_settings.get_eus_nvram");
                    var eusParentCommands = eusCommands.Select((op) => op.ParentHiCommand);

                    foreach(var command in eusParentCommands) {
                        var scope = command.GetInputEnumValue("scope");
                        var id = Convert.ToInt32(command.Input["id"]);
                        // Scope and id inputs select the one matching EndUserSettings entry;
                        // Single throws if none or more than one entry matches. The as-cast yields
                        // null when eus_data is not a read-only string/object dictionary.
                        endUserSettings.Single((eus) => eus.Id == id && eus.Scope == scope).Values = command.Output["eus_data"] as IReadOnlyDictionary<string, object>;
                    }

                    // Only the non-settings operations are extracted into memory blocks.
                    physicalMemories = ResultExtractor.Extract(operations.Except(eusCommands));
                }

                foreach(var physicalMemoryBlock in physicalMemories) {
                    // The extracted blocks are added to the caller's collection, so the same
                    // object describes the request and receives the read data.
                    physicalMemory.AddBlock(physicalMemoryBlock);
                }
            }
        }

        /// <summary />
        public override async Task WriteAsync(PhysicalMemoryCollection physicalMemory, IHICommandEventFactory commandEventFactory, CancellationToken cancellationToken, Func<int> getNextTransactionId) {
            // Passes null end-user settings to the full overload.
            await this.WriteAsync(physicalMemory, commandEventFactory, cancellationToken, null, getNextTransactionId).ConfigureAwait(false);
        }

        public override async Task WriteAsync(PhysicalMemoryCollection physicalMemory, IHICommandEventFactory commandEventFactory, CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings, Func<int> getNextTransactionId) {
            using(this.logger?.CreatePerformanceSensor("Ninjago", "WriteAsync")) {
                // The returned operations are discarded; any failed operation has already been
                // turned into an exception inside SopiTransactionRetry.
                await this.SopiTransactionRetry(cancellationToken, physicalMemory, commandEventFactory, endUserSettings, getNextTransactionId, isRead: false).ConfigureAwait(false);
            }
        }

        /// <summary />
        private async Task<IDictionary<int, ServiceInfo>> DoServiceDiscoveryAsync() {
            // A single discovery operation is reused across attempts; each execution overwrites
            // its Result and Services.
            var discovery = new ServiceDiscoveryUtlOperation();

            // Back-off starts at 1 ms and doubles after each sleep: 1, 2, 4 ... 512 ms, then the
            // next value 1024 ms is clamped to 1000 ms, so later retries sleep 1 s each.
            var exponentialThreadSleep = TimeSpan.FromMilliseconds(1);
            DateTime startTime = DateTime.Now;
            bool performDiscovery;
            do {
                // Calls DoExecuteAsync directly instead of ExecuteAsync, because ExecuteAsync runs
                // PrepareExecuteAsync, which calls ServiceDiscoveryAsync and would lead back here.
                await this.DoExecuteAsync(CancellationToken.None, null, null, discovery).ConfigureAwait(false);
                if(discovery.Result.Success) {
                    return discovery.Services;
                }

                // Only ServiceUnavailable or PartialContent lead to another attempt; any other
                // failure leaves the loop and throws below.
                performDiscovery = this.ShouldRetryDiscovery(discovery);

                if(performDiscovery) {
                    // Checked before sleeping. The elapsed wall time since the first attempt,
                    // including time spent waiting for responses, throws InstrumentTimeout once it
                    // reaches 15 seconds.
                    this.HandleWaitedTooLong(discovery, startTime);

                    exponentialThreadSleep = await this.TruncatedExponentialBackoffDelay(exponentialThreadSleep).ConfigureAwait(false);
                    if(exponentialThreadSleep >= this.MaxDiscoveryBackoffTime) {
                        exponentialThreadSleep = this.MaxDiscoveryBackoffTime;
                    }
                }
            }
            while(performDiscovery);

            // Reached only when the last response was a failure that is not retried.
            throw new NinjagoException(ErrorId.InstrumentCommunicationLost, true, $"Failed to perform UTL service discovery. Last response: {discovery.Result}");
        }

        private bool ShouldRetryDiscovery(ServiceDiscoveryUtlOperation discovery) {
            var retry = discovery.Result.IsError(ServerErrorDetail.ServiceUnavailable);
            retry |= discovery.Result.IsError(SuccessDetail.PartialContent);
            return retry;
        }

        /// <summary>
        /// Sleeps for the given time and returns twice that value; clamping is left to the caller.
        /// Discovery clamps it to 1 s, while ExecuteWithRetry bounds it by a total budget instead.
        /// </summary>
        private async Task<TimeSpan> TruncatedExponentialBackoffDelay(TimeSpan currentBackoffTime) {
            this.logger?.Debug(() => $"Delaying {currentBackoffTime.TotalMilliseconds}ms before another attempt");
            await Task.Delay(currentBackoffTime).ConfigureAwait(false);

            // Double the backoff time
            currentBackoffTime = currentBackoffTime + currentBackoffTime;
            return currentBackoffTime;
        }

        private void HandleWaitedTooLong(ServiceDiscoveryUtlOperation discovery, DateTime startTime) {
            // DateTime.Now is wall-clock time, so a change of the system clock during discovery
            // shifts this measurement.
            var totalDiscoveryRetryTime = (DateTime.Now - startTime).TotalSeconds;
            if(totalDiscoveryRetryTime >= MaximumTotalDiscoverySeconds) {
                this.logger?.Warn(() => $"ServiceDiscovery's exponential back-off slept for a total of: {totalDiscoveryRetryTime} seconds, exceeding {MaximumTotalDiscoverySeconds} seconds.");
                throw new NinjagoException(ErrorId.InstrumentTimeout, true,
                    $"UTL Service Discovery did not complete withing the configured timeout. Last response: {discovery.Result}");
            }
        }

        private void LogServicesFound(IDictionary<int, ServiceInfo> services) {
            // D3 pads the key and id to three digits, e.g. 7 becomes 007.
            var serviceToString = new Func<KeyValuePair<int, ServiceInfo>, string>(service
                => $"Key: {service.Key:D3}, Id: {service.Value.Id:D3} HandleId: {service.Value.Handle}, Version: {service.Value.Version}, Status: {service.Value.Status}");
            this.logger?.Debug(() => $"Services found: {services.Count}\r\n{string.Join(Environment.NewLine, services.Select(serviceToString))}.");
        }

        /// <summary />
        public override bool IsExtendedIdentificationAvailable(Dictionary<string, int> identification) {
            // UTL never reports extended identification, whatever the identification dictionary
            // contains.
            return false;
        }

        /// <summary />
        public override async Task<T> ExecuteAsync<T>(IOperation operation) {
            // Runs with CancellationToken.None. SingleOrDefault throws if the call returns more
            // than one operation, and the cast to T throws when the operation is of another type.
            var operations = await this.ExecuteAsync(CancellationToken.None, operation).ConfigureAwait(false);
            return (T) operations.SingleOrDefault();
        }

        /// <summary />
        private async Task EnsureConnectionAsync() {
            // A connection is attempted only when the client reports it is not connected; a false
            // result throws InstrumentCommunicationLost.
            if(!this.IsConnected) {
                var connected = await this.messageClient.ConnectAsync().ConfigureAwait(false);
                if(!connected) {
                    throw new NinjagoException(ErrorId.InstrumentCommunicationLost, true, "Failed to establish an UTL connection.");
                }
            }
        }

        /// <summary />
        public override async Task<IOperation[]> ExecuteAsync(CancellationToken cancellationToken, params IOperation[] operations) {
            // Passes null as the transaction id source, so if the commands need uncached input
            // metadata, ReadUncachedMetadataForInputParameters fails for lack of a transaction id.
            return await this.ExecuteAsync(cancellationToken, null, operations).ConfigureAwait(false);
        }

        protected override async Task<IOperation[]> ExecuteWithRetry(IHICommandEventFactory commandEventFactory,
            CancellationToken cancellationToken, Func<int> getNextTransactionId, params IHICommand[] commands) {
            // Retry budget worked through: after failed attempts the running sum is 50, 150, 350,
            // 750, 1550 and 3150 ms, with sleeps of 50 to 1600 ms. The seventh failure adds 3200
            // ms, reaching 6350 ms, which exceeds the 3500 ms budget and throws, so at most seven
            // attempts are made.
            int attemptCount = 0;
            var maxTotalRetryBackoffTime = TimeSpan.FromMilliseconds(3500);
            TimeSpan currentRetryBackoffTime = TimeSpan.FromMilliseconds(50);
            TimeSpan sumOfCurrentRetryBackoffTime = TimeSpan.Zero;
            IOperation[] operations = null;
            while(true) {
                attemptCount++;
                // On each retry every start_transaction and commit_transaction command gets a
                // fresh id. The commands are changed in place, so the caller's commands keep the
                // last id used.
                if(attemptCount > 1) {
                    int newTransactionId = getNextTransactionId();
                    foreach(var command in commands) {
                        if(command.Name == "session.start_transaction" ||
                            command.Name == "session.commit_transaction") {
                            command.SetInput("id", newTransactionId);
                        }
                    }
                }

                // Operations are rebuilt from the commands on every attempt, so results from a
                // rejected attempt are not carried into the next one.
                var operationsToSend = new List<IOperation>();
                foreach(var command in commands) {
                    if(command.Name == "subscription_service.subscribe" ||
                        command.Name == "subscription_service.unsubscribe") {
                        // Subscribe and unsubscribe commands are converted into handle-based
                        // subscription operations, which needs the discovery table.
                        operationsToSend.Add(this.HandleEventSubscription(command));
                    }
                    else {
                        operationsToSend.Add(CustomCommandFactory.Create<IOperation>(command));
                    }
                }

                operations = operationsToSend.ToArray();
                if(attemptCount > 1) {
                    // Retries prepend an open_transaction_pipeline operation unless the commands
                    // already contain one.
                    if(operations.All((op) => op.Name != "session.open_transaction_pipeline")) {
                        operations = PrependOpenTransactionPipelineCommand(commandEventFactory, operations);
                    }
                }

                // Runs without an operation collection; results are written into the operation
                // objects.
                operations = await ExecuteAsync(cancellationToken, getNextTransactionId, operations).ConfigureAwait(false);

                // Only status 214 on a start_transaction operation causes a retry; any other
                // failure is returned to the caller as part of the operations.
                var alreadyActiveTransactionError = operations.FirstOrDefault(op =>
                    op.Name == "session.start_transaction" &&
                    op.Result?.OperationStatusCode == SopiTransTransactionAlreadyActiveStatusCode);
                if(alreadyActiveTransactionError == null) {
                    break;
                }

                this.logger?.Warn(
                    $"SOPI_TRANS_TRANSACTION_ALREADY_ACTIVE received from HI - attempt {attemptCount} failed", nameof(ExecuteWithRetry));

                sumOfCurrentRetryBackoffTime = sumOfCurrentRetryBackoffTime + currentRetryBackoffTime;
                // The check runs before sleeping, so the sleep that would push the total past the
                // budget is never taken.
                if(sumOfCurrentRetryBackoffTime >= maxTotalRetryBackoffTime) {
                    this.logger?.Error($"{nameof(maxTotalRetryBackoffTime)}={maxTotalRetryBackoffTime.TotalMilliseconds}ms for command execution retry has been reached. {nameof(ExecuteWithRetry)} failed", nameof(ExecuteWithRetry));
                    throw new NinjagoException(ErrorId.TransactionRejected, false,
                        $"{nameof(ExecuteWithRetry)} failed");
                }
                currentRetryBackoffTime = await this.TruncatedExponentialBackoffDelay(currentRetryBackoffTime).ConfigureAwait(false);
            }

            // Logged only when at least one retry was needed.
            if(attemptCount > 1) {
                this.logger?.Debug(() => $"{nameof(ExecuteWithRetry)} succeeded after {attemptCount} attempt");
            }

            return operations;
        }

        public override async Task<IOperation[]> ExecuteAsync(CancellationToken cancellationToken,
            Func<int> getNextTransactionId, params IOperation[] operations) {
            // Returns the caller's array. Operations added internally during execution, such as
            // loose metadata operations, are not part of it.
            await this.ExecuteAsync(cancellationToken, null, getNextTransactionId, operations).ConfigureAwait(false);
            return operations;
        }

        private async Task<IOperation[]> ExecuteAsync(CancellationToken cancellationToken,
            OperationCollection operationCollection, Func<int> getNextTransactionId, params IOperation[] operations) {
            // Every batch first ensures a connection, discovery and authentication.
            await this.PrepareExecuteAsync().ConfigureAwait(false);
            await this.DoExecuteAsync(cancellationToken, operationCollection, getNextTransactionId, operations).ConfigureAwait(false);
            return operations;
        }

        private async Task PrepareExecuteAsync() {
            await this.EnsureConnectionAsync().ConfigureAwait(false);

            // Both tasks start before either is awaited, so authentication runs while discovery
            // (if not cached) is in progress.
            var discoveryTask = this.ServiceDiscoveryAsync();
            var authenticateTask = this.AuthenticateAsync();

            await Task.WhenAll(discoveryTask, authenticateTask).ConfigureAwait(false);
        }

        private Task AuthenticateAsync() {
            return this.messageClient.AuthenticateAsync();
        }

        private async Task DoExecuteAsync(CancellationToken cancellationToken, OperationCollection operationCollection, Func<int> getNextTransactionId, params IOperation[] operations) {
            // Nested calls, for example for input metadata, also increment the counter and get
            // their own prefix.
            this.executionCounter++;
            using(this.logger?.AddPrefix($"ExecCount={this.executionCounter} ")) {
                // Pairs each operation with its request in send order; responses are matched
                // against the head of this queue, and whatever is left afterwards got no matching
                // response.
                var remainingRequests = new Queue<(IOperation, UtlMessage request)>();
                var requests = new List<UtlMessage>();
                var commandsForOutputMetadata = new List<IHICommand>();
                List<IHICommand> utlCommands = new List<IHICommand>();

                // When metadata is handled here, commands are enriched with metadata before
                // sending and their outputs are post-processed afterwards.
                var isMetadataHandlingInternal = this.metadataHandlerSwitch.IsMetadataHandlingInternal();
                if(isMetadataHandlingInternal) {
                    // Setting the loose operations to be sent should microcode metadata handling occur
                    var looseMetadataOperations = new List<IOperation>();
                    // Collects the parent commands of all UTL operations, queues output-metadata
                    // reads into the collection or the loose list, and may run a nested batch to
                    // read input metadata before this batch is built.
                    utlCommands = await this.CollectAndPrepareUtlMetadata(cancellationToken, operationCollection, operations,
                        commandsForOutputMetadata, looseMetadataOperations, getNextTransactionId).ConfigureAwait(false);

                    // The loose operations are inserted into the list of all operations...
                    operations = this.InsertLooseMetadataOperations(operations, looseMetadataOperations);
                    // ...and sorted before the HI performs scheduling of operations
                    operations = this.MoveSpecificRamCommandsToCommandTransaction(operations, operationCollection);
                }

                // Collection operations are placed ahead of the directly passed operations in the
                // send order.
                var operationsToBeSent = new List<IOperation>();
                if(operationCollection != null) {
                    operationsToBeSent.AddRange(operationCollection.GetOperationList());
                }
                operationsToBeSent.AddRange(operations);

                OperationsLogger.LogOperationsStart(this.logger, this.port, operationsToBeSent.ToArray());

                // Scheduling stops at the first operation for which the scheduler returns no
                // message; that operation and all later ones get no request and no result here.
                this.ScheduleMessages(operationsToBeSent, remainingRequests, requests);

                // With nothing scheduled the method returns early, skipping end-of-batch logging
                // and error handling, and every operation keeps a null result.
                if(!requests.Any()) {
                    return;
                }

                // All requests go out in one SendReceiveAsync call; the response list may be
                // shorter than the request list.
                var responses = await this.messageClient.SendReceiveAsync(cancellationToken, requests.ToArray()).ConfigureAwait(false);
                // Must run before the metadata and error handling below, because they depend on
                // the results and on the requests left in the queue.
                this.ProcessResponses(responses, remainingRequests);

                // Metadata is cached and outputs decoded only when no start_transaction operation
                // reported status 214; other failures do not block this step.
                if(isMetadataHandlingInternal && TransactionSucceeded(operations)) {
                    try {
                        this.utlMetadataHandler.AddMetadataToCache(commandsForOutputMetadata);
                        this.utlMetadataHandler.HandleOutputParametersWithMetadata(utlCommands);
                    } catch(Exception e) {
                        // Errors from metadata handling are logged and rewrapped as
                        // NinjagoException with the original message and inner exception.
                        this.logger?.Error(e.Message, e, nameof(DoExecuteAsync));
                        throw new NinjagoException(e.Message, e);
                    }
                }

                OperationsLogger.LogOperationsEnd(this.logger, this.port, (this.serviceDiscovery, this.commandEventFactoryProvider), operationsToBeSent.ToArray());
                
                // Runs after end logging, so operations without responses appear in the log before
                // they receive their error results.
                await this.HandleRequestErrors(cancellationToken, remainingRequests, requests).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only status 214 on start_transaction counts as failure here; any other result counts as
        /// success.
        /// </summary>
        private bool TransactionSucceeded(IOperation[] operations) {
            if(operations.FirstOrDefault(op => op.Name == "session.start_transaction" &&
                op.Result?.OperationStatusCode == SopiTransTransactionAlreadyActiveStatusCode) != null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Example: [open, start(type 5), A] with loose [M1, M2, M1] gives [open, start, M1, M2,
        /// A], because duplicates by name keep only their first entry. An empty loose list returns
        /// an unchanged copy.
        /// </summary>
        internal IOperation[] InsertLooseMetadataOperations(IOperation[] operations, List<IOperation> looseMetadataOperations) {
            List<IOperation> newOperationList = new List<IOperation>(operations);
            if(looseMetadataOperations.Count > 0) {
                // Gets the first instance of the operation (this will be chosen both in ZC and IC)
                looseMetadataOperations = looseMetadataOperations.GroupBy((o) => o.Name).Select((c) => c.First()).ToList();
                // The match needs a UTL operation whose parent command is start_transaction with
                // exactly two inputs, one of them transaction_type equal to 5. The (int) cast
                // throws if that input is not a boxed int. With no match, FirstOrDefault yields a
                // null operation, which leads to the exception below.
                var (firstTransaction, index) = newOperationList.Select((operation, index) => (operation, index))
                    .FirstOrDefault(pair => pair.operation is UtlOperation utlOperation &&
                        utlOperation.ParentHiCommand.Name.Equals("session.start_transaction") &&
                        utlOperation.ParentHiCommand.Input.Count == 2 &&
                        utlOperation.ParentHiCommand.Input.ContainsKey("transaction_type") &&
                        (int) utlOperation.ParentHiCommand.Input["transaction_type"] == 5);
                if(firstTransaction != null) {
                    newOperationList.InsertRange(index + 1, looseMetadataOperations);
                    looseMetadataOperations.Clear();
                }
                else {
                    throw new InvalidOperationException("List must contain a transaction start of type command");
                }
            }

            return newOperationList.ToArray();
        }

        private IUtlOperation HandleEventSubscription(IHICommand command) {
            // event_info is a flat list of (service id, event id) pairs. For example, [12, 3, 20,
            // 1] becomes the bytes [handle of 12, 3, handle of 20, 1]. An odd-length array indexes
            // past its end on the last pair.
            var eventsInfo = (int[]) command.Input["event_info"];
            var eventInfoBuffer = new ByteBuffer();
            for(int i = 0; i < eventsInfo.Length; i += 2) {
                if(this.serviceDiscovery.TryGetValue(eventsInfo[i], out var svc)) {
                    // Unavailable services and ids missing from discovery both throw, so
                    // subscriptions need discovery to have run first.
                    if(!svc.IsAvailable) {
                        throw new NinjagoException($"Service id: {svc.Id}, handle: {svc.Handle} unavailable, status: {svc.Status}.");
                    }

                    eventInfoBuffer.AddByte(svc.Handle);
                    eventInfoBuffer.AddByte(eventsInfo[i + 1]);
                }
                else {
                    throw new NinjagoException(
                        $"Unable to find service id: {eventsInfo[i]} in ServiceDiscovery id's: {string.Join(", ", this.serviceDiscovery.Keys)}.");
                }
            }

            // The command must implement IInternalHICommand; otherwise the cast throws
            // InvalidCastException.
            return new UtlEventSubscriptionOperation(command.Name, ((IInternalHICommand) command).OperationCode, eventInfoBuffer.ToArray());
        }

        /// <summary>
        /// This needed because ram commands for get_all_patch_info is designed to be run in an "end user settings" transaction
        /// </summary>
        private IOperation[] MoveSpecificRamCommandsToCommandTransaction(IOperation[] operations, OperationCollection operationCollection) {
            // Without a collection the operations are left as they are.
            if(operationCollection == null) {
                return operations;
            }

            var setRamCommands = operations.Where(o => o.Name.Equals("end_user_settings.set_eus_ram"));
            // The set_eus_ram operations are added to the collection's COMMAND group and then
            // removed from the loose array, so each is sent only once.
            operationCollection.AddOperation("COMMAND", setRamCommands);

            return operations.Where(o => !o.Name.Equals("end_user_settings.set_eus_ram")).ToArray();
        }

        private async Task HandleRequestErrors(CancellationToken cancellationToken, Queue<(IOperation Operation, UtlMessage error)> remainingRequests, List<UtlMessage> requests) {
            // Disconnects only when some requests got no response and the batch was not cancelled;
            // the next batch reconnects through EnsureConnectionAsync.
            if(remainingRequests.Any() && !cancellationToken.IsCancellationRequested) {
                this.logger?.Warn(() => $"Unexpected {remainingRequests.Count} of {requests.Count} request(s) did not get a response, disconnecting.");
                // Ensure we're in a clean state before we allow another command through
                await this.messageClient.DisconnectAsync().ConfigureAwait(false);
            }

            // Requests that has not been sent, should either be rescheduled, or created as an error result
            var found = false;
            // Only the first unsent message in queue order resets the scheduler's message counter
            // from that message's identifier; later unsent messages do not change it.
            foreach(var remainingRequest in remainingRequests) {
                var (operation, utlMessage) = remainingRequest;
                if(!utlMessage.IsSent && !found) {
                    this.messageScheduler.ResetMessageCounter(utlMessage.Identifier - 2);
                    found = true;
                }

                // Result choice per leftover request: unsent and cancelled gives
                // OperationCancelled, otherwise the message's own ErrorId if set, otherwise
                // InstrumentCommunicationLost. A sent request without a response never becomes
                // OperationCancelled.
                if(cancellationToken.IsCancellationRequested && !utlMessage.IsSent) {
                    operation.Result = new UtlExecutionResult(LayerCode.RemoteFunction, ErrorId.OperationCancelled,
                        $"The operation was cancelled: {utlMessage}.");
                }
                else if(utlMessage.ErrorId != null) {
                    operation.Result = new UtlExecutionResult(LayerCode.RemoteFunction, utlMessage.ErrorId.Value,
                        $"Failed getting a UTL response to UTL message request: {utlMessage}. IsSent: {utlMessage.IsSent}, Cancelled: {cancellationToken.IsCancellationRequested}, Error: {utlMessage.ErrorId.Value}");
                }
                else {
                    operation.Result = new UtlExecutionResult(LayerCode.RemoteFunction, ErrorId.InstrumentCommunicationLost,
                        $"Failed getting a UTL response to UTL message request: {utlMessage}. IsSent: {utlMessage.IsSent}, Cancelled: {cancellationToken.IsCancellationRequested}");
                }
            }
        }

        private void ProcessResponses(IList<UtlMessage> responses, Queue<(IOperation, UtlMessage)> remainingRequests) {
            // Zip responses and requests together, and decode the message content
            foreach(var response in responses) {
                // Stops at the first mismatch. Example: requests 5, 6 and 7 with responses 5 and 7
                // decode only 5; 7 does not match 6 at the head, so 6 and 7 stay queued and
                // receive error results.
                if(!this.ResponseMatchesRequest(remainingRequests, response)) {
                    return;
                }

                var operation = (IUtlOperation) remainingRequests.Dequeue().Item1;
                // The response code becomes the result status, and Decode fills the operation's
                // outputs from the response content.
                operation.Result = new UtlExecutionResult((byte) response.Code);
                operation.Decode(response.Content, this.logger, operation.Name);
            }
        }

        private async Task<List<IHICommand>> CollectAndPrepareUtlMetadata(CancellationToken cancellationToken,
            OperationCollection operationCollection, IOperation[] operations,
            List<IHICommand> outputMetadataCommands, List<IOperation> looseMetadataOperations,
            Func<int> getNextTransactionId) {
            var utlCommands = new List<IHICommand>();

            // Only UtlOperation instances have a parent HI command; other operations, such as
            // subscriptions, are skipped.
            foreach(var operation in operations.OfType<UtlOperation>()) {
                utlCommands.Add(operation.ParentHiCommand);
                try {
                    // The handler returns commands only for output metadata that is not yet
                    // cached; null or empty means nothing to read.
                    var commandsForOutputMetadata = this.utlMetadataHandler.CreateCommandsForUncachedOutputMetadata(operation);
                    if(commandsForOutputMetadata != null && commandsForOutputMetadata.Any()) {
                        outputMetadataCommands.AddRange(commandsForOutputMetadata);
                        outputMetadataCommands = outputMetadataCommands.GroupBy((o) => o.Name).Select((c) => c.First()).ToList();
                        var additionalOperations = commandsForOutputMetadata.Select(CustomCommandFactory.Create<IOperation>);
                        if(operationCollection != null) {
                            // Metadata reads go into the collection's COMMAND group with
                            // insertAtStart set; without a collection they are queued as loose
                            // operations for InsertLooseMetadataOperations.
                            operationCollection.AddOperation("COMMAND", additionalOperations, insertAtStart: true);
                        }
                        else {
                            looseMetadataOperations.AddRange(additionalOperations);
                        }
                    }
                }
                catch(Exception e) {
                    // Any failure is logged and rewrapped as NinjagoException keeping the message
                    // and the inner exception.
                    this.logger?.Error(e.Message, e, nameof(CollectAndPrepareUtlMetadata));
                    throw new NinjagoException(e.Message, e);
                }
            }

            // fetch the input metadata if needed, and populate the usable metadata cache
            await this.ReadUncachedMetadataForInputParameters(cancellationToken, getNextTransactionId, utlCommands).ConfigureAwait(false);
            return utlCommands;
        }

        private void ScheduleMessages(IEnumerable<IOperation> operations, Queue<(IOperation Operation, UtlMessage request)> remainingRequests, List<UtlMessage> requests) {
            foreach(var operation in operations) {
                this.logger?.Debug(() => "Scheduling operation: " + operation.Name);
                // The scheduler gets the discovery table to resolve service handles; a null
                // message ends scheduling for this and all following operations.
                var utlMessage = this.messageScheduler.Schedule(operation, this.serviceDiscovery);
                if(utlMessage == null) {
                    break;
                }

                remainingRequests.Enqueue((operation, utlMessage));
                requests.Add(utlMessage);
            }
        }

        private async Task ReadUncachedMetadataForInputParameters(CancellationToken cancellationToken, Func<int> getNextTransactionId, IEnumerable<IHICommand> chipCommands) {
            try {
                // Only metadata not yet in the cache produces read commands.
                var uncachedInputMetadataCommands = this.utlMetadataHandler.CreateCommandsForUncachedInputMetadata(chipCommands);

                if(uncachedInputMetadataCommands.Any()) {
                    // Reading input metadata needs its own transaction; callers that pass no id
                    // source fail here, and the exception is rewrapped below.
                    if(getNextTransactionId == null) {
                        throw new ArgumentNullException("Cannot create a transaction for reading metadata for the input parameters of the commands ["
                            + string.Join(",", uncachedInputMetadataCommands.Select((c) => c.Name)) + "] when no next transaction ID is provided");
                    }

                    // The reads run as a separate nested batch before the outer batch is sent,
                    // through DoExecuteAsync without a new prepare step.
                    var collection = new OperationCollection(getNextTransactionId, this.commandEventFactoryProvider);
                    collection.AddOperation("COMMAND", uncachedInputMetadataCommands.Select(CustomCommandFactory.Create<IOperation>));

                    await this.DoExecuteAsync(cancellationToken, null, null, collection.GetOperationList().ToArray()).ConfigureAwait(false);
                    this.utlMetadataHandler.AddMetadataToCache(uncachedInputMetadataCommands);
                }

                // Runs even when no metadata had to be read, applying the cached metadata to the
                // commands' inputs.
                this.utlMetadataHandler.HandleInputParametersWithMetadata(chipCommands);
            }
            catch(Exception e) {
                this.logger?.Error(e.Message, e, nameof(ReadUncachedMetadataForInputParameters));
                throw new NinjagoException(e.Message, e);
            }
        }

        /// <summary />
        private bool ResponseMatchesRequest(Queue<(IOperation, UtlMessage)> remainingRequests, UtlMessage response) {
            // A response that arrives after all requests were matched is logged and rejected.
            if(!remainingRequests.Any()) {
                this.logger?.Error($"Failed matching UTL response : {response} to a request. No more requests.", nameof(this.ResponseMatchesRequest));
                return false;
            }

            var request = remainingRequests.Peek();
            // A response matches only if both its identifier and its service handle equal those of
            // the oldest pending request.
            if(request.Item2.Identifier == response.Identifier && request.Item2.ServiceHandle == response.ServiceHandle) {
                return true;
            }

            this.logger?.Error($"Failed matching UTL response: {response} to the expected request: {request}",
                nameof(this.ResponseMatchesRequest));
            return false;
        }

        /// <summary>
        /// Signal event to subscribers, add new sequence number for a given chip event if it is >= then stored.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageClientOnUtlEventReceived(object sender, UtlEventReceivedEventArgs e) {
            // SingleOrDefault throws if two discovered services share a handle. Events arriving
            // before discovery find an empty table and are dropped with a warning.
            var serviceInfo = this.serviceDiscovery.Values.SingleOrDefault(s => s.Handle == e.ServiceHandle);
            if(serviceInfo == null) {
                var serviceHandles = string.Join(", ", this.serviceDiscovery.Values.Select((v) => v.Handle));
                this.logger?.Warn(
                    $"No service handle found for event service handle id: {e.ServiceHandle}. Available Service handles: {serviceHandles}.",
                    nameof(MessageClientOnUtlEventReceived));
                return;
            }

            // The first event for a key is stored as is. Later ones are compared with the last
            // value plus one, wrapped to a byte, so 255 is followed by 0. A gap is only logged,
            // and the newest number is stored even if it is lower.
            this.eventSequenceNumbers.AddOrUpdate((serviceInfo.Id, e.ServiceHandle, e.EventId), e.SequenceNumber,
                (key, lastSequenceNumber) => {
                    if(e.SequenceNumber != (byte) (lastSequenceNumber + 1)) {
                        this.logger?.Warn(
                            $"One or more events missed. Last event sn: {lastSequenceNumber}, current event sn: {e.SequenceNumber} for (ServiceId:0x{key.Item1:X8}, ServiceHandle:{key.Item2}, EventId:{key.Item3}).",
                            nameof(MessageClientOnUtlEventReceived));
                    }
                    return e.SequenceNumber;
                });

            // Events are looked up by (event id, service id); with no match the default pair gives
            // a null Value.
            var chipEvent = this.commandEventFactoryProvider.Events?.FirstOrDefault(x => x.Key.Item1 == e.EventId && x.Key.Item2 == serviceInfo.Id).Value;
            if(chipEvent is null) {
                var existingEvents = string.Join(", ", this.commandEventFactoryProvider.Events.Values.Select(v => $"{{name:{v.Name}, id:{v.EventCode}}}"));
                this.logger?.Warn($"Event not found with id: {e.EventId}. Available events: {existingEvents}.", nameof(MessageClientOnUtlEventReceived));
                return;
            }

            try {
                // Decode errors and exceptions thrown by subscribers are both caught and logged,
                // so neither reaches the message client's event source.
                var eventArgs = new EventDataReceivedEventArgs(serviceInfo.Id, e.EventId, e.SequenceNumber, chipEvent.DecodeOutput(e.Data));
                this.EventDataReceived?.Invoke(this, eventArgs);
            }
            catch(Exception ex) {
                this.logger?.Error($"Unable to decode event:{{name:{chipEvent.Name}, id:{chipEvent.EventCode}}}.", ex,
                    nameof(MessageClientOnUtlEventReceived));
            }
        }

        private async Task<IOperation[]> SopiTransactionRetry(CancellationToken cancellationToken,
            PhysicalMemoryCollection physicalMemory, IHICommandEventFactory commandEventFactory,
            IEnumerable<EndUserSettings> endUserSettings, Func<int> getNextTransactionId, bool isRead) {
            IOperation[] result = null;

            // The collection is created once and reused by every attempt.
            var collection = new OperationCollection(getNextTransactionId, commandEventFactory);
            // The first attempt uses this id; each retry takes a new one below.
            int transactionId = getNextTransactionId();
            int attempt = 1;

            // At most three attempts are made.
            while(attempt < 4) {
                // Cancellation is checked before each attempt and throws
                // OperationCanceledException.
                cancellationToken.ThrowIfCancellationRequested();

                // Operations are regenerated each attempt so they carry the current transaction id
                // and have no stale results.
                var scheduler = new UtlOperationScheduler(physicalMemory, commandEventFactory, endUserSettings, transactionId, isRead);
                var operations = scheduler.GetOperations();

                if(attempt != 1) {
                    // Retries prepend open_transaction_pipeline ahead of the scheduled operations.
                    operations = PrependOpenTransactionPipelineCommand(commandEventFactory, operations);
                }

                result = await this.ExecuteAsync(cancellationToken, collection, getNextTransactionId,
                    operations).ConfigureAwait(false);

                var alreadyActiveTransactionError = result.FirstOrDefault(op =>
                    op.Name == "session.start_transaction" &&
                    op.Result?.OperationStatusCode == SopiTransTransactionAlreadyActiveStatusCode);
                if(alreadyActiveTransactionError == null) {
                    break;
                }

                transactionId = getNextTransactionId();
                attempt++;
            }

            // After the last failed attempt, the already-active error itself becomes firstError,
            // so it surfaces as a NinjagoException.
            // Operations that were never scheduled carry no result and are reported as errors.
            foreach(var unsent in result?.Where(r => r.Result == null) ?? Enumerable.Empty<IOperation>()) {
                unsent.Result = new UtlExecutionResult(LayerCode.RemoteFunction, ErrorId.InstrumentCommunicationLost,
                    $"The operation was not sent: {unsent.Name}.");
            }

            // Picks the first failed operation in array order; HandleError always throws, so this
            // method returns only when every operation succeeded.
            var firstError = result?.FirstOrDefault(r => !r.Result.Success);
            if(firstError != null) {
                await this.HandleError(commandEventFactory, result, transactionId, firstError, cancellationToken).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Builds a new array with the pipeline operation first, e.g. [A, B] becomes [open, A, B];
        /// the input array is not changed.
        /// </summary>
        private static IOperation[] PrependOpenTransactionPipelineCommand(IHICommandEventFactory commandEventFactory, IOperation[] operations) {
            var newOperations = new IOperation[operations.Length + 1];
            var openTransactionPipelineCommand = commandEventFactory.CreateCommand("session.open_transaction_pipeline");
            newOperations[0] = CustomCommandFactory.Create<IUtlOperation>(openTransactionPipelineCommand);
            Array.Copy(operations, 0, newOperations, 1, operations.Length);
            operations = newOperations;
            return operations;
        }

        private async Task HandleError(IHICommandEventFactory commandEventFactory, IOperation[] result,
            int transactionId, IOperation firstError, CancellationToken cancellationToken) {
            // For a cancelled operation, a cancel request is sent only if the first operation
            // succeeded; the Version check always holds in this class. If the token itself is not
            // cancelled, the method continues to the NinjagoException below.
            if(firstError.Result.ErrorId == ErrorId.OperationCancelled) {
                // Operation cancelled, trying to cancel the transaction
                if(result[0].Result.Success &&
                    this.Version == ProgrammingProtocolVersions.Utl) {
                    // Transaction id was aquired successfully and utl version used
                    await this.ExecuteCancelTransactionAsync(commandEventFactory, transactionId).ConfigureAwait(false);
                }

                cancellationToken.ThrowIfCancellationRequested();
            }

            throw new NinjagoException(firstError.Result.ErrorId, false,
                $"Write failed: {firstError.Result.Message}");
        }

        private async Task ExecuteCancelTransactionAsync(IHICommandEventFactory commandEventFactory,
            int transactionId) {
            // The cancel request uses the transaction id of the last attempt.
            var cancelTransaction = commandEventFactory.CreateCommand("session.cancel_transaction");
            cancelTransaction.SetInput("id", transactionId);
            try {
                var cancelTransConversion = CustomCommandFactory.Create<IUtlOperation>(cancelTransaction);
                // Sent with CancellationToken.None so the already-cancelled token does not stop
                // the cancel request itself.
                await this.ExecuteAsync(CancellationToken.None, cancelTransConversion).ConfigureAwait(false);
            }
            catch(NinjagoException ex) {
                // A failed cancel is only logged, so the original cancellation or error is still
                // what the caller sees.
                this.logger?.Warn(
                    "The write was cancelled by the requester and cancel transaction report error.", ex,
                    nameof(this.ExecuteCancelTransactionAsync));
            }
        }

        /// <summary />
        public override Task InitializeAsync() {
            // Replacing the dictionary resets sequence tracking, so gaps across a
            // re-initialization are not reported.
            this.eventSequenceNumbers = new ConcurrentDictionary<(int ServiceId, byte ServiceHandle, byte EventId), byte>();
            return Task.CompletedTask;
        }

        /// <summary />
        public override Task InitializeCommunicationParametersAsync() {
            // UTL has no communication parameters to set up, so this completes at once.
            return Task.CompletedTask;
        }

        /// <summary />
        protected override void Dispose(bool disposing) {
            // Client cleanup runs only on the first Dispose with disposing set and a client
            // present; the flag is set in every case.
            if(!this.disposed && disposing && this.messageClient != null) {
                this.messageClient.Dispose();
                this.messageClient.EventDataReceived -= this.MessageClientOnUtlEventReceived;
                this.eventSequenceNumbers = null;
            }

            this.disposed = true;
        }
    }
}
