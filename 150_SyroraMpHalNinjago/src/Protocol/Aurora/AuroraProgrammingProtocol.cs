using System.Diagnostics;
using System.Globalization;
using System.Text;
using Syrora.MpHal.Ninjago.Logging;
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    ///     A hearing aid programmer class for Aurora Interface
    /// </summary>
    internal class AuroraProgrammingProtocol : ProgrammingProtocol
    {
        private readonly Func<IProgrammingProtocolState> programmingProtocolStateFunc;
        private readonly ISequenceScheduler sequenceScheduler;
        private readonly ITransportProtocol transportProtocol;
        private readonly ILogger? logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AuroraProgrammingProtocol" /> class.
        /// </summary>
        /// <param name="transportProtocol">The protocol that makes sure data is sent to and recieved from the HI</param>
        /// <param name="mediumService">A Medium service used to get package sizes</param>
        /// <param name="connectionId">An identifier for the communication medium ConnectionId</param>
        public AuroraProgrammingProtocol(ITransportProtocol transportProtocol, IMediumService mediumService, string connectionId)
        {
            this.transportProtocol = transportProtocol;
            programmingProtocolStateFunc = () => new ProgrammingProtocolState();

            var txPackageSize = GetPackageSize(mediumService, connectionId, "MaximumTxPacketSize");
            var rxPackageSize = GetPackageSize(mediumService, connectionId, "MaximumRxPacketSize");

            // The buffer sizes here are provisional. InitializeCommunicationParametersAsync
            // replaces them with values the instrument reports, so the scheduler can size requests
            // before that call is made.
            BufferManager = new BufferManager(1600, 1600, transportProtocol.OutgoingOverhead, transportProtocol.IngoingOverhead);
            // Only the medium packet limits are known at construction time. The firmware sizes
            // stay zero until InitializeCommunicationParametersAsync supplies them, and that later
            // call passes zero for the packet sizes.
            BufferManager.SetBufferSizes(0, 0, 0, 0, txPackageSize, rxPackageSize);
            sequenceScheduler = new SequenceScheduler(BufferManager);
            logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
        }

        public override ProgrammingProtocolVersions Version => ProgrammingProtocolVersions.Aurora;

        /// <summary>
        /// This bounds both the timeout retries of a Get sequence and the retries of a failed check
        /// for one sequence id. Once it has elapsed, execution stops and the operations get an
        /// error result.
        /// </summary>
        internal TimeSpan MaxWaitTime { get; set; } = TimeSpan.FromSeconds(20);

        public override Task<ICollection<ServiceInfo>> ServiceDiscoveryAsync()
        {
            throw new NotSupportedException("ServiceDiscoveryAsync is not supported in AuroraProgrammingProtocol");
        }

        public override async Task ReadAsync(PhysicalMemoryCollection physicalMemory, IHICommandEventFactory commandEventFactory,
            Func<int> getNextTransactionId)
        {
            await ReadAsync(physicalMemory, commandEventFactory, null, getNextTransactionId).ConfigureAwait(false);
        }

        public override async Task ReadAsync(PhysicalMemoryCollection physicalMemory, IHICommandEventFactory commandEventFactory,
            IEnumerable<EndUserSettings>? endUserSettings, Func<int> getNextTransactionId)
        {
            using var sensor = logger?.CreatePerformanceSensor("Ninjago", nameof(ReadAsync));
            if (endUserSettings != null)
            {
                logger?.Warn("Aurora does not support end user settings.", nameof(ReadAsync));
            }
            IOperationScheduler scheduler = new ReadOperationScheduler(physicalMemory, BufferManager, commandEventFactory);
            var operations = scheduler.GetOperations();
            OperationsLogger.LogOperationsStart(logger, null, operations);
            // Reads are never cancelled from this side. The first operation without success
            // becomes the thrown error, and later failures are not reported.
            var executedOperations = await ExecuteAsync(CancellationToken.None, operations).ConfigureAwait(false);
            OperationsLogger.LogOperationsEnd(logger, null, null, operations);
            var errorOperation = executedOperations.FirstOrDefault(r => !r.Result.Success);
            if (errorOperation is not null)
            {
                throw new NinjagoException(errorOperation.Result.ErrorId, false, $"Read failed: {errorOperation.Result.Message}");
            }
            var resultCollection = ResultExtractor.Extract(executedOperations);
            foreach (var block in resultCollection)
            {
                physicalMemory.AddBlock(block);
            }
        }

        public override async Task WriteAsync(PhysicalMemoryCollection physicalMemory, IHICommandEventFactory commandEventFactory,
            CancellationToken cancellationToken, Func<int> getNextTransactionId)
        {
            await WriteAsync(physicalMemory, commandEventFactory, cancellationToken, null, getNextTransactionId).ConfigureAwait(false);
        }

        public override async Task WriteAsync(PhysicalMemoryCollection physicalMemory, IHICommandEventFactory commandEventFactory,
            CancellationToken cancellationToken, IEnumerable<EndUserSettings?>? endUserSettings = null, Func<int>? getNextTransactionId = null)
        {
            using var sensor = logger?.CreatePerformanceSensor("Ninjago", nameof(WriteAsync));
            if (endUserSettings != null)
            {
                logger?.Warn("Aurora does not support end user settings.", nameof(WriteAsync));
            }
            IOperationScheduler scheduler = new WriteOperationScheduler(physicalMemory, BufferManager, commandEventFactory);
            // Cancellation is checked only after the scheduler has been built and before any
            // operation is sent. Once ExecuteAsync starts, cancellation only shows up through an
            // OperationCancelled result.
            cancellationToken.ThrowIfCancellationRequested();

            var operations = scheduler.GetOperations();

            OperationsLogger.LogOperationsStart(logger, null, operations);
            var executedOperations = await ExecuteAsync(cancellationToken, operations).ConfigureAwait(false);

            OperationsLogger.LogOperationsEnd(logger, null, null, operations);
            var errorOperation = executedOperations.FirstOrDefault(r => !r.Result.Success);
            if (errorOperation is not null)
            {
                // An OperationCancelled result is turned into OperationCanceledException only if
                // the token is really cancelled. Otherwise it is thrown as a NinjagoException like
                // any other failure.
                if (errorOperation.Result.ErrorId == ErrorId.OperationCancelled)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
                throw new NinjagoException(errorOperation.Result.ErrorId, false, $"Write failed: {errorOperation.Result.Message}");
            }
        }

        public override Task<Dictionary<string, int>> IdentifyAsync()
        {
            return transportProtocol.IdentifyAsync();
        }

        /// <summary>
        /// Resets the instrument through the link control of the PIF2 transport (the only transport that has one).
        /// </summary>
        public Task ControlAsync(PIF2.Pif2ControlType controlType)
        {
            return transportProtocol is Pif2TransportProtocol pif2
                ? pif2.ControlAsync(controlType)
                : throw new NotSupportedException($"The {transportProtocol.Name} transport has no link control.");
        }

        public override bool IsExtendedIdentificationAvailable(Dictionary<string, int> identification)
        {
            return transportProtocol.IsExtendedIdentificationAvailable(identification);
        }

        public override async Task InitializeAsync()
        {
            var clearSequence = new OperationSequence()
            {
                Id = 0,
                SequenceType = OperationSequenceType.ClearOperationQueue,
            };

            logger?.Debug($"{nameof(InitializeAsync)}, Clear Operation Queue");
            var responseSequences = await transportProtocol.ExecuteAsync(new[] { clearSequence }).ConfigureAwait(false);
            // This fails only if every response failed. With a single clear sequence, that means
            // its own failure.
            if (responseSequences.All(r => !r.Result.Success))
            {
                throw new NinjagoException("Failed to initialize communication: Could not clear operation queue");
            }
        }

        /// <inheritdoc />
        public override async Task InitializeCommunicationParametersAsync()
        {
            var targetParamsOperation = AuroraOperationFactory.CreateTargetParams();
            var targetParams = await ExecuteAsync<OperationTargetParams>(targetParamsOperation).ConfigureAwait(false);
            if (!targetParamsOperation.Result.Success)
            {
                throw new NinjagoException(ErrorId.InstrumentOperationFailed, true,
                    string.Format(CultureInfo.InvariantCulture, "Failed to get Target parameters from HI with error {0}", targetParamsOperation.Result.OperationStatusCode));
            }
            var getFSCrcScratchpadSizeOperation = AuroraOperationFactory.CreateGetFSCrcScratchpadSize();
            var getFSCrcScratchpadSize = await ExecuteAsync<OperationGetFSCrcScratchpadSize>(getFSCrcScratchpadSizeOperation).ConfigureAwait(false);
            if (!getFSCrcScratchpadSize.Result.Success)
            {
                throw new NinjagoException(ErrorId.InstrumentOperationFailed, true,
                    string.Format(CultureInfo.InvariantCulture, "Failed to get scratchpad size from HI with error {0}", getFSCrcScratchpadSizeOperation.Result.OperationStatusCode));
            }
            // The cyclic memory size from the instrument limits how many bytes can be outstanding
            // across pending sequences.
            var bufferSize = targetParams.CyclicMemorySize;
            var maxFwBufferSize = getFSCrcScratchpadSize.ScratchpadSize;

            // If HI does not report a scratchpad size we calculate it to half the operation queue size.
            if (maxFwBufferSize == 0)
            {
                // For example, an OpQueueScratchpadSize of 1200 gives a maxFwBufferSize of 600.
                maxFwBufferSize = targetParams.OpQueueScratchpadSize / 2;
            }

            // Here the firmware sizes are set and zero is passed for the packet sizes, the mirror
            // of the constructor call.
            BufferManager.SetBufferSizes(bufferSize, maxFwBufferSize, targetParams.TxSize, targetParams.RxSize, 0, 0);
        }

        /// <inheritdoc />
        public override async Task<T> ExecuteAsync<T>(IOperation operation)
        {
            var executedOperation = await ExecuteAsync(CancellationToken.None, operation).ConfigureAwait(false);
            // This expects exactly one operation. SingleOrDefault throws if more than one is
            // returned, and the cast throws if the type does not match T.
            return (T)executedOperation.SingleOrDefault();
        }

        protected override Task<IOperation[]> ExecuteWithRetry(IHICommandEventFactory commandEventFactory, CancellationToken cancellationToken, Func<int> getNextTransactionId, params IHICommand[] commands)
        {
            throw new NotSupportedException($"{nameof(ExecuteWithRetry)} is not supported in AuroraProgrammingProtocol");
        }

        /// <inheritdoc />
        public override async Task<IOperation[]> ExecuteAsync(CancellationToken cancellationToken, params IOperation[] operations)
        {
            return await ExecuteAsync(cancellationToken, null, operations).ConfigureAwait(false);
        }

        public override async Task<IOperation[]> ExecuteAsync(CancellationToken cancellationToken, Func<int>? _,
            params IOperation[] operations)
        {
            var programmingProtocolState = programmingProtocolStateFunc.Invoke();
            // Operations that do not implement IOperationAurora are never scheduled. They are
            // returned unchanged with whatever result they already had.
            IList<IOperationAurora> remainingOperations = new List<IOperationAurora>(operations.OfType<IOperationAurora>());
            // Each call starts with an empty buffer count, so accounting from a previous call must
            // not carry over.
            BufferManager.CyclicMemoryUsed = 0;
            IRequest request;
            // The scheduler returns an empty request once nothing is left to send, or once
            // execution has stopped. That empty request is the only way out of this loop.
            do
            {
                request = sequenceScheduler.Schedule(programmingProtocolState, remainingOperations);
                if (!request.IsEmpty)
                {
                    // The scheduler may attach a delay, for example to space out retries. It is
                    // awaited before the sequences are sent.
                    await DoExecuteAsync(request, programmingProtocolState).ConfigureAwait(false);
                }
            } while (!request.IsEmpty);

            return operations;
        }

        private async Task DoExecuteAsync(IRequest request, IProgrammingProtocolState state)
        {
            if (!request.Delay.IsCompleted)
            {
                if (logger?.IsDebugEnabled == true)
                {
                    var stopWatch = Stopwatch.StartNew();
                    await request.Delay.ConfigureAwait(false);
                    logger.Debug(() => $"Delayed request execution by {stopWatch.ElapsedMilliseconds} ms");
                }
                else
                {
                    await request.Delay.ConfigureAwait(false);
                }
            }
            var sequences = request.Sequences;
            logger?.Debug(() => LogSequences(sequences));
            var responseSequences = await transportProtocol.ExecuteAsync(sequences.ToArray()).ConfigureAwait(false);
            // Responses must be handled before the cleanup step. Handling sets StopExecution, and
            // the cleanup depends on it.
            HandleResponse(responseSequences, state);
            await CleanUpAfterHandleResponse(state).ConfigureAwait(false);
            logger?.Debug(() => $"Cyclic Memory Used size: {BufferManager.CyclicMemoryUsed}");
        }

        private void HandleResponse(IOperationSequence[] responseSequences, IProgrammingProtocolState state)
        {
            foreach (var response in responseSequences)
            {
                if (!response.Result.Success)
                {
                    var mediumStatusCode = MediumStatusCodeConverter.FromInt(response.Result.OperationStatusCode);
                    // A medium error means the link itself failed. Pending post sequences are
                    // dropped so that the cleanup step does not try to clear the operation queue
                    // for them.
                    if (mediumStatusCode == MediumStatusCode.MediumError)
                    {
                        // Medium error is fatal, drop the operations
                        state.PostSequences.Clear();
                    }
                    logger?.Error($" {response.SequenceType}{response.Id}, "
                               + $"Read size: {response.ContributeReadSize}, "
                               + $"Write size: {response.ContributeWriteSize}, "
                               + $"MaxIngoingDataSize: {BufferManager.MaxIngoingDataSize}, "
                               + $"MaxOutgoingDataSize: {BufferManager.MaxOutgoingDataSize}, "
                               + $"CyclicMemoryUsed: {BufferManager.CyclicMemoryUsed}, "
                               + $"Error: {response.Result.OperationStatusCode}");
                    // Any transport failure stops the whole execution. The failed result is copied
                    // to every operation in the sequence, and to the parent of each check
                    // operation, so the parent application is also marked as failed.
                    state.StopExecution = true;
                    foreach (var operation in response.Operations)
                    {
                        operation.Result = response.Result;
                        if (operation is ICheckOperationAurora checkOperation)
                        {
                            checkOperation.Parent.Result = response.Result;
                        }
                    }
                }
                else
                {
                    switch (response.Status.Response)
                    {
                        case SequenceResponse.Ack:
                            HandleSequenceResponseAcknowledge(state, response);
                            break;
                        case SequenceResponse.Timeout:
                            HandleSequenceResponseTimeout(state, response);
                            break;
                        case SequenceResponse.Undefined:
                        case SequenceResponse.Nack:
                            HandleSequenceResponseErrors(state, response);
                            break;
                        default:
                            // Any SequenceResponse value not handled above is treated as a
                            // protocol fault, not as a retryable condition.
                            throw new InvalidOperationException("The response is unknown.");
                    }
                }
            }
        }

        private async Task CleanUpAfterHandleResponse(IProgrammingProtocolState state)
        {
            if (state.StopExecution)
            {
                if (state.PostSequences.Any())
                {
                    // If the communications has been stopped, post sequences are still pending and they will never get a response.
                    // Updating their operation result to InstrumentStatusUnknownError, as the timeout or NACK could have been due to a loss of communication with the HI.
                    // A NACK is not to be considered a reliable indication of a valid operation status since the data stream might have been lost.
                    foreach (var postSequence in state.PostSequences)
                    {
                        // Only results still at -1, meaning no status was set yet, are
                        // overwritten. Results that were already set are kept.
                        if (postSequence.Result.OperationStatusCode == -1)
                        {
                            postSequence.Result.SetStatus(
                                -2,
                                LayerCode.SequenceLayer,
                                ErrorId.InstrumentSequenceLayerError);
                            postSequence.Result.Message = "Operations status is unknown due to an error in a previous operation.";
                        }
                    }
                    state.PostSequences.Clear();
                    // The pending check is dropped together with the post sequences it belongs to.
                    state.CheckApplicationStatus = null;

                    var clearSequence = new OperationSequence()
                    {
                        Id = 0,
                        SequenceType = OperationSequenceType.ClearOperationQueue,
                    };
                    // The clear sequence is tracked as a pending post, with SequenceType 0 and Id
                    // 0. The Get ack for it is recognised by HandleGetSequenceAcknowledge.
                    state.PostSequences.Add(clearSequence);

                    // Clear the operation queue so the first post sequence will result in ack and HI is in a defined state.
                    bool clearOperationQueueSuccess;
                    // A failure to clear the queue is only logged. The operation results have
                    // already been set, and an exception here would hide them.
                    try
                    {
                        var responseSequences = await transportProtocol.ExecuteAsync(new[] { clearSequence }).ConfigureAwait(false);
                        clearOperationQueueSuccess = responseSequences.Single().Result.Success;
                    }
                    catch (Exception)
                    {
                        clearOperationQueueSuccess = false;
                    }
                    logger?.Info(() => $"Clear operation queue success: {clearOperationQueueSuccess}");
                }
            }
        }

        private void HandleSequenceResponseAcknowledge(IProgrammingProtocolState state, IOperationSequence response)
        {
            logger?.Debug(() => $"Received Ack for {response.Status.SequenceType}");
            switch (response.Status.SequenceType)
            {
                case OperationSequenceType.Get:
                    HandleGetSequenceAcknowledge(response, state);
                    break;
                case OperationSequenceType.Error:
                    HandleErrorSequenceAcknowledge(response, state);
                    break;
                case OperationSequenceType.ClearOperationQueue:
                case OperationSequenceType.Post:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handle acknowledge from the HI of a PostSequence that contains the result of some operations
        /// The operation is removed from the operationSequence that is in Pending state
        /// CheckApplicationStatus is cleared
        /// Failed check is counted and testet for timeout
        /// </summary>
        /// <param name="response">The response.</param>
        /// <exception cref="NinjagoException">
        /// Received acknowledge for Post of Id {0} is not marked as pending
        /// </exception>
        private void HandleGetSequenceAcknowledge(IOperationSequence response, IProgrammingProtocolState state)
        {
            //The operationSequence is pending
            var targetPostSequence = state.PostSequences.SingleOrDefault(p => p.Id == response.Id);
            // The id check is redundant with the SingleOrDefault predicate. In practice this only
            // catches an ack with no matching pending post. A duplicate id makes SingleOrDefault
            // throw first.
            if (targetPostSequence == null || targetPostSequence.Id != response.Id)
            {
                throw new NinjagoException(ErrorId.InstrumentSequenceLayerError, false, string.Format(CultureInfo.InvariantCulture, "Received acknowledge for Post of Id {0} is not marked as pending", response.Id));
            }

            // The acknowledged post is the clear-queue sequence. Its ack means the instrument
            // queue is empty, so all cyclic memory is free.
            if (targetPostSequence.SequenceType == 0)
            {
                state.PostSequences.Remove(targetPostSequence);
                BufferManager.CyclicMemoryUsed = 0;
                return;
            }

            bool isFailedCheckMarked = false;
            foreach (var operation in targetPostSequence.Operations)
            {
                // Each operation reads one status byte, in order. Payload bytes follow only for
                // operations that succeeded, so the order of the operations must match the order
                // of the response bytes.
                var executionResult = operation.CheckOperationStatus(response.Data.GetByte());
                if (executionResult.Success && response.Data.Remaining > 0)
                {
                    // If the state is not success, the operation was removed from the HI operation queue before it could be executed
                    operation.ExtractPayload(response.Data);
                }
                operation.Result = executionResult;
                if (!executionResult.Success)
                {
                    // The operation resulted in a non success state, communication will be stopped
                    state.StopExecution = true;
                }
                // After a combined status, no more bytes are parsed. Any later operations in the
                // sequence inherit this result.
                if (operation.CombinedStatus)
                {
                    // The operation return a combined status for all operations in the post sequence
                    // The result of this operation is applied to all operations in the post sequence
                    foreach (var op in targetPostSequence.Operations)
                    {
                        op.Result = executionResult;
                    }

                    break;
                }

                // Verify runs only for checks whose status succeeded. A failed verify means retry,
                // not failure, until MaxWaitTime has passed.
                if (operation is ICheckOperationAurora checkOperation && executionResult.Success)
                {
                    isFailedCheckMarked |= !checkOperation.Verify();
                }
            }

            // This must be read before the Remove below. After the Remove, the lookup would find
            // nothing.
            var sequenceException = state.PostSequences.SingleOrDefault(s => s.Id == response.Id);
            var indexSequence = sequenceException?.Operations.FirstOrDefault();
            state.PostSequences.Remove(targetPostSequence);

            // When all non-complete sequences are removed from PostSequences space in buffers is free for new sequences
            // and the 'cyclicMemoryUsed' is therefore set to zero
            if (!state.PostSequences.Any())
            {
                BufferManager.CyclicMemoryUsed = 0;
            }

            // The first operation's CheckOperation is taken as the check for the whole sequence.
            if (indexSequence?.CheckOperation != null)
            {
                // Checks are always the last operation in a sequence and are the only way to determine if an Application is completed
                // Hence the Check operation is stored in the state to be executed in the next sequence
                state.CheckApplicationStatus = indexSequence.CheckOperation;
            }
            // if a check operation is marked as failed we throw an exception if the timout has elapsed
            if (isFailedCheckMarked)
            {
                HandleCheckOperationFailed(response, state, indexSequence as ICheckOperationAurora);
            }
            else
            {
                // Counters are keyed by sequence id. A successful check resets the failed check
                // count, and every ack resets the timeout count.
                state.ClearFailedCheckCount(response.Id);
            }
            state.ClearTimeoutCount(response.Id);
        }

        /// <summary>
        /// Handles acknowledge of an Error sequence: the HI could not parse the operations, communication is stopped.
        /// </summary>
        /// <param name="response">The response.</param>
        private void HandleErrorSequenceAcknowledge(IOperationSequence response, IProgrammingProtocolState state)
        {
            state.StopExecution = true;
            logger?.Error("Sequence Control failed to parse Operation");
            var executionResult = new ExecutionResult();
            executionResult.SetStatus(-2, LayerCode.SequenceLayer, ErrorId.InstrumentFirmwareError);
            executionResult.Message = "Instrument firmware error: Turn instrument off/on";
            foreach (var operation in response.Operations)
            {
                operation.Result = executionResult;
            }
        }

        /// <summary>
        /// Increments the failed check count of a post sequence.
        /// </summary>
        /// <param name="response">The post sequence.</param>
        private void HandleCheckOperationFailed(IOperationSequence response, IProgrammingProtocolState state, ICheckOperationAurora? checkOperation)
        {
            // A failed check is only flagged through ICheckOperationAurora, so the first operation
            // is expected to be a check operation.
            ArgumentNullException.ThrowIfNull(checkOperation, nameof(checkOperation));

            // Storing the check again makes the scheduler resend it in a later sequence.
            state.CheckApplicationStatus = checkOperation;
            state.IncreaseFailedCheckCount(response.Id);
            if (state.MaxFailedCheckTimeExceeded(response.Id, MaxWaitTime))
            {
                state.StopExecution = true;
                checkOperation.Parent.Result.SetStatus((int)response.Status.Response, LayerCode.SequenceLayer, ErrorId.InstrumentOperationFailed);
                checkOperation.Result.SetStatus((int)response.Status.Response, LayerCode.SequenceLayer, ErrorId.InstrumentOperationFailed);
            }
            // the failed check is due to
            //      the check failed due to temporal conditions (LogicJob falis, The Mode write is delayed, )
            //      the check is not implemented (some lock operations)
            //      the check in the HI is aborted
            // The operation can be retried later
        }

        /// <summary>
        /// Handles a Timeout response  by incrementing Timeout count - if maximum is reached and the sequence
        /// sequence is a Get the communication is terminated.
        ///
        /// If the sequence is a post a exception is thrown. In May 2018 timeout was only used for
        /// GET sequences and it is unclear if HI firmware is flawed to use timeout for anything
        /// else. The Exception will trigger a MpHalFailure, but maybe we should do the same as for Nack.
        /// </summary>
        /// <param name="response"></param>
        private void HandleSequenceResponseTimeout(IProgrammingProtocolState state, IOperationSequence response)
        {
            // Only Get sequences time out in the normal way. A timeout on any other sequence type
            // is treated as a fatal firmware error and thrown immediately.
            if (response.Status.SequenceType == OperationSequenceType.Error)
            {
                logger?.Error("Sequence Control failed to parse Operation");
                throw new NinjagoException(ErrorId.InstrumentFirmwareError, false, $"Instrument firmware error: Turn instrument off/on");
            }
            if (response.Status.SequenceType != OperationSequenceType.Get)
            {
                logger?.Error($"Firmware Error, received Timeout for Post sequence");
                throw new NinjagoException(ErrorId.InstrumentFirmwareError, false, $"Instrument firmware error: Turn instrument off/on");
            }
            logger?.Debug(() => $"Get Sequence {response.Id} Timeout");
            // Until MaxWaitTime has passed, a timeout only adds to the count. The Get is retried,
            // and its operations keep no error result.
            state.IncreaseSequenceTimeoutCount(response.Id);
            if (state.MaxSequenceTimeoutTimeExceeded(response.Id, MaxWaitTime))
            {
                state.StopExecution = true;
                response.Result.SetStatus((int)response.Status.Response, LayerCode.SequenceLayer, ErrorId.InstrumentTimeout);
                foreach (var operation in response.Operations)
                {
                    operation.Result = response.Result;
                }
            }
        }

        /// <summary>
        /// Handles the Sequence response errors (excluding Ack and timeout response).
        /// </summary>
        /// <param name="response">The response from command sequence.</param>
        private void HandleSequenceResponseErrors(IProgrammingProtocolState state, IOperationSequence response)
        {
            logger?.Error("Received sequence response with " + response.Status.Response + " for sequence " + response.Id);
            // Both Nack and Undefined are fatal for this execution. The response code is stored as
            // the status code.
            response.Result.SetStatus((int)response.Status.Response, LayerCode.SequenceLayer, ErrorId.InstrumentSequenceLayerError);
            foreach (var operation in response.Operations)
            {
                operation.Result = response.Result;
            }
            state.StopExecution = true;
        }

        private static string LogSequences(IEnumerable<IOperationSequence> sequences)
        {
            var sb = new StringBuilder();
            foreach (var sequence in sequences)
            {
                // Any sequence type other than Get, including Error and ClearOperationQueue, is
                // labelled Post in the log.
                string opTypeAsString = sequence.SequenceType == OperationSequenceType.Get ? "Get" : "Post";
                sb.Append(opTypeAsString + sequence.Id + " ");
            }
            return sb.ToString();
        }

        private static int GetPackageSize(IMediumService mediumService, string connectionId, string name)
        {
            try
            {
                // This blocks synchronously on the async call. Flatten unwraps nested
                // AggregateExceptions, but what is thrown is still an AggregateException.
                return mediumService.GetMediumPropertiesAsync(connectionId).Result[name].ValueTyped<int>();
            }
            catch (AggregateException ex)
            {
                throw ex.Flatten();
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool isDisposing)
        {
            // Nothing to do
        }
    }
}
