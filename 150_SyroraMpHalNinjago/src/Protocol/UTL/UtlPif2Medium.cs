/*
 * Carries UTL PDUs over a PIF2 transport by sending each request as a firmware write followed by a
 * firmware read, and runs a background polling task that fetches data the other side has queued.
 * ConnectAsync runs a version exchange and a connect handshake, retrying once after a disconnect.
 * It then sizes read and write chunks from the negotiated MTU and starts Poll. SendAsync, Poll and
 * MediumAdaptationMtuAsync each take the single-slot pollLock before calling WriteRead, so their
 * exchanges never overlap. WriteRead refreshes the shared mediumAdaptationMtu and dataRemaining
 * from every reply. DisconnectAsync stops the polling task, and Dispose releases the lock, the
 * token source and the event.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Protocol.PIF2;

namespace Syrora.MpHal.Ninjago.Protocol.UTL {
    internal class UtlPif2Medium : IUtlMedium, IDisposable {
        #region Fields
        /// <summary>
        /// Upper bound SendWriteRead waits for one write/read pair before it throws
        /// InstrumentTimeout.
        /// </summary>
        private readonly TimeSpan writeReadFailSafeDuration = TimeSpan.FromSeconds(10);
        private readonly IPif2Protocol transportProtocol;
        /// <summary>
        /// Gets every PDU that WriteRead receives and every exception Poll catches; set by
        /// ConnectAsync and cleared by a successful DisconnectAsync.
        /// </summary>
        private IUtlPduReceiver<byte[]> utlPduReceiver;
        private readonly bool pollingEnabled;
        private readonly int defaultPollingMilliseconds;
        /// <summary>
        /// Current wait between polls. Zero makes the next poll run at once; Poll resets it to
        /// defaultPollInterval when no data moved recently.
        /// </summary>
        private TimeSpan pollInterval;
        /// <summary>
        /// Idle poll interval, starting at the constructor value and changed only through
        /// SetKeepAlivePeriodAsync.
        /// </summary>
        private TimeSpan defaultPollInterval;
        private readonly int writeOverhead;
        private readonly int maxReadSize;
        private int readSize;
        private readonly int maxWriteSize;
        private int writeSize;
        /// <summary>
        /// Stays zero until ConnectAsync completes, so before that any positive minimum passed to
        /// MediumAdaptationMtuAsync throws.
        /// </summary>
        private int negotiatedMtu;
        /// <summary>
        /// Bytes the peer reported as pending in its last put/get reply; the next WriteRead asks
        /// for at most readSize of them.
        /// </summary>
        private int dataRemaining;
        /// <summary>
        /// Single-slot lock that serialises put/get exchanges. Dispose sets it to null, so the null
        /// checks make later callers skip or stop.
        /// </summary>
        private SemaphoreSlim pollLock = new SemaphoreSlim(1, 1);
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private protected AutoResetEvent
            pollTriggerEvent = new AutoResetEvent(false); // Thread signal.
        private volatile bool runPolling = true;
        private Task pollingThread;
        /// <summary>
        /// Time of the last outgoing or incoming payload; Poll compares it with pollInterval to
        /// decide whether to poll again immediately.
        /// </summary>
        private DateTime lastDataSentOrReceived = DateTime.MinValue;
        /// <summary>
        /// Space the peer can take in one SendAsync. It starts at maxWriteSize, then after each
        /// reply it holds the peer's free adaptation buffer capped at writeSize.
        /// </summary>
        private volatile int mediumAdaptationMtu = 128;
        /// <summary>
        /// Set while a multi-fragment send is in progress, so Poll skips its cycles and cannot
        /// insert a poll between fragments.
        /// </summary>
        private volatile bool pausePolling;
        private bool disposed;
        private readonly ILogger logger;
        #endregion

        #region Properties
        /// <summary>
        /// Placeholder until ConnectAsync replaces it with the requested version numbers and
        /// decodes the peer's reply into it.
        /// </summary>
        public UtlVersion Version { get; private set; } = new UtlVersion(new byte[4]);
        #endregion

        #region Constructors
        /// <summary>
        /// Derives the chunk limits from the transport's maximum message sizes minus the PIF2
        /// framing. For example, with MaxOutgoingSize 100 and a write overhead of 10, writeOverhead
        /// is 5 + 10 + 2 + 1 = 18 and maxWriteSize is 82.
        /// </summary>
        public UtlPif2Medium(IPif2Protocol pif2Protocol, bool pollingEnabled = true, int pollIntervalMilliseconds = 500) {
            defaultPollingMilliseconds = pollIntervalMilliseconds;
            defaultPollInterval = TimeSpan.FromMilliseconds(pollIntervalMilliseconds);
            pollInterval = defaultPollInterval;
            transportProtocol = pif2Protocol ?? throw new ArgumentNullException(nameof(pif2Protocol));
            var espOverhead = 5 + new OperationPif2(Pif2MessageType.FirmwareRead).ProtocolOverheadRead;
            writeOverhead = 5 + new OperationPif2(Pif2MessageType.FirmwareWrite).ProtocolOverheadWrite + 2 + 1; // 2 bytes, padding for automatic length length calculations, 1 byte fail safe
            maxReadSize = transportProtocol.MaxIngoingSize - espOverhead;
            maxWriteSize = transportProtocol.MaxOutgoingSize - writeOverhead;
            // ConnectAsync requests this value, so the first connect asks for the largest write
            // the transport can carry.
            mediumAdaptationMtu = maxWriteSize;
            this.pollingEnabled = pollingEnabled;
            logger = LoggerProvider.Instance?.GetLogger<UtlPif2Medium>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the peer's current free adaptation space. When that is below minimum, it keeps
        /// running empty, non-draining put/get exchanges to refresh the value. When the lock is
        /// busy, the loop tests again without sending, and a WriteRead by the lock holder also
        /// updates mediumAdaptationMtu.
        /// </summary>
        public async Task<int> MediumAdaptationMtuAsync(int minimum = 0) {
            // A minimum above the negotiated MTU could never be met. For example, with negotiated
            // 200 and minimum 250 the method throws instead of looping.
            if (minimum > negotiatedMtu) {
                throw new ArgumentException(
                    $"Requesting an MTU ({minimum}) larger than negotiated MTU ({negotiatedMtu}) is invalid.");
            }

            while (mediumAdaptationMtu < minimum) {
                var acquired = false;
                try {
                    // A zero timeout only tries the lock. After Dispose, pollLock is null and the
                    // fallback yields false, so nothing is sent.
                    acquired = await (pollLock?.WaitAsync(TimeSpan.Zero) ?? Task.FromResult(false)).ConfigureAwait(false);
                    if (acquired) {
                        await WriteRead(new PutGetOperationUnifiedTransport(), false).ConfigureAwait(false);
                    }
                }
                finally {
                    if (acquired) {
                        pollLock?.Release();
                    }
                }
            }

            return mediumAdaptationMtu;
        }

        /// <summary>
        /// Runs the version exchange, then connect. If connect fails, it disconnects and connects
        /// once more. Returns false on any protocol-level failure and true once sizes are set and
        /// polling, if enabled, is running.
        /// </summary>
        public async Task<bool> ConnectAsync(IUtlPduReceiver<byte[]> utlPduReceiver, byte[] versionNumbers) {
            ArgumentNullException.ThrowIfNull(versionNumbers);
            if (versionNumbers.Length != 4) {
                throw new ArgumentOutOfRangeException(nameof(versionNumbers), "Length must be 4.");
            }

            this.utlPduReceiver = utlPduReceiver;

            var requestBuffer = new ByteBuffer(Math.Max(6, 4));

            var versionOperation = new VersionOperationUnifiedTransport("PIF2") {
                TransportVersionMajor = versionNumbers[0],
                TransportVersionMinor = versionNumbers[1],
                AdaptationVersionMajor = versionNumbers[2],
                AdaptationVersionMinor = versionNumbers[3],
            };
            versionOperation.AppendPayload(requestBuffer);
            logger?.Debug(() => $"Sending version: {versionOperation.OutgoingVersion()}.");

            // Every handshake step is one firmware write of the request followed by a firmware
            // read of exactly the length the operation expects back.
            var writeOperation = OperationPif2FirmwareWrite.Create(requestBuffer.ToArray());
            var readOperation = OperationPif2FirmwareRead.Create(versionOperation.ReadLength);
            var readBuffer = await SendWriteRead(writeOperation, readOperation).ConfigureAwait(false);
            var status = versionOperation.ExtractPayload(readBuffer);
            if (!status.IsSuccess) {
                logger?.Error(
                    $"Version operation failed, {status}. Unable to connect.");
                return false;
            }

            // Steps the buffer back four bytes so Version.Decode reads again the last four reply
            // bytes that ExtractPayload already consumed.
            readBuffer.Position -= 4;
            Version = new UtlVersion(versionNumbers);
            Version.Decode(readBuffer);
            if (!versionOperation.IsCompatible) {
                logger?.Warn(
                    () => $"Version check failed. Incompatible versions. Supported: {versionOperation.OutgoingVersion()}, HI:{versionOperation.IncomingVersion()}. Unable to connect.");
                return false;
            }

            logger?.Info(
                () => $"Compatible versions, Supported: {versionOperation.OutgoingVersion()}, HI:{versionOperation.IncomingVersion()}.");
            // The same request buffer is reused for each handshake step, so it is cleared before
            // each new payload is appended.
            requestBuffer.Clear();

            // Requests the current mediumAdaptationMtu, which equals maxWriteSize on a first
            // connect.
            var connectOperation = new ConnectOperationUnifiedTransport(mediumAdaptationMtu, "PIF2");
            connectOperation.AppendPayload(requestBuffer);
            logger?.Debug(() => $"Connecting, requesting Adaptation MTU: {mediumAdaptationMtu}.");

            writeOperation = OperationPif2FirmwareWrite.Create(requestBuffer.ToArray());
            readOperation = OperationPif2FirmwareRead.Create(connectOperation.ReadLength);
            readBuffer = await SendWriteRead(writeOperation, readOperation).ConfigureAwait(false);
            status = connectOperation.ExtractPayload(readBuffer);
            // The retry reuses the same connectOperation after a successful disconnect. A failed
            // disconnect or a second failed connect ends the attempt with false.
            if (!status.IsSuccess) {
                logger?.Warn(
                    $"Connect operation failed, {status}. Trying to disconnect and then connect.");

                requestBuffer.Clear();
                var disconnectOperation = new DisconnectOperationUnifiedTransport("PIF2");
                disconnectOperation.AppendPayload(requestBuffer);
                writeOperation =
                    OperationPif2FirmwareWrite.Create(requestBuffer.ToArray());
                readOperation = OperationPif2FirmwareRead.Create(disconnectOperation.ReadLength);
                readBuffer = await SendWriteRead(writeOperation, readOperation).ConfigureAwait(false);
                var disconnectStatus = disconnectOperation.ExtractPayload(readBuffer);
                if (disconnectStatus.IsSuccess) {
                    logger?.Debug(
                        () =>
                            $"Disconnected. Connecting, requesting Adaptation MTU: {mediumAdaptationMtu}.");
                    requestBuffer.Clear();
                    connectOperation.AppendPayload(requestBuffer);
                    writeOperation =
                        OperationPif2FirmwareWrite.Create(requestBuffer.ToArray());
                    readOperation = OperationPif2FirmwareRead.Create(connectOperation.ReadLength);
                    readBuffer = await SendWriteRead(writeOperation, readOperation).ConfigureAwait(false);
                    status = connectOperation.ExtractPayload(readBuffer);
                    if (!status.IsSuccess) {
                        logger?.Error($"Second connect operation failed, {status}.");
                        return false;
                    }
                }
                else {
                    logger?.Error($"Disconnect failed: {disconnectStatus}.");
                    return false;
                }
            }

            negotiatedMtu = connectOperation.NegotiatedMaximumTransferUnit;

            // Internally PIF2 must take the 5 bytes payload overhead, into account when allocating buffers (and cannot access guaranteed memory).
            if (negotiatedMtu < mediumAdaptationMtu) {
                // Example: with writeOverhead 18, requesting 82 and being granted 64 gives 64 - 18
                // = 46. A grant of 82 or more is kept unchanged.
                negotiatedMtu -= writeOverhead;
            }

            // Continuing the example, readSize and writeSize become min(limit, 46). The MTU then
            // caps every later read and write chunk.
            readSize = Math.Min(maxReadSize, negotiatedMtu);
            writeSize = Math.Min(maxWriteSize, negotiatedMtu);
            mediumAdaptationMtu = writeSize; // Default to max until updated by PutGetOperation

            
            logger?.Debug(
                () =>
                    $"Connected. Received Adaptation MTU: {connectOperation.NegotiatedMaximumTransferUnit}, using read size: {readSize} and write size: {writeSize}.");
            
            if (pollingEnabled) {
                runPolling = true;
                pausePolling = false;
                // LongRunning gives Poll its own thread, because it blocks on the event and waits
                // synchronously on each exchange.
                pollingThread = Task.Factory.StartNew(
                    Poll,
                    CancellationToken.None,
                    TaskCreationOptions.LongRunning,
                    TaskScheduler.Default);

                // Blocks the caller, checking every 10 ms for up to 10 s, until the polling task
                // reports Running.
                var sw = TimeSpan.FromSeconds(10);

                using (var cts = new CancellationTokenSource(sw)) {
                    while (pollingThread.Status != TaskStatus.Running && !cts.Token.IsCancellationRequested) {
                        Thread.Sleep(10);
                    }
                }

                // Anything other than Running after the wait, such as a task that already ended,
                // is treated as fatal.
                if (pollingThread.Status != TaskStatus.Running)
                    throw new NinjagoException(ErrorId.UtlClientError, recoverable: false, $"Failed starting polling task within {sw.TotalSeconds} sec. Current task state: {pollingThread.Status}.");

                logger?.Debug(() =>
                    $"Polling enabled. Polling interval: {pollInterval.TotalMilliseconds} ms.");
            }
            else {
                // Connect still succeeds without polling, but data the peer queues is then fetched
                // only during SendAsync and MediumAdaptationMtuAsync exchanges.
                logger?.Warn("Polling NOT enabled. UTL/PIF2 communication is not fully operational.");
            }

            return true; // return true indicating a successful connect
        }

        private void Poll() {
            // Carries the caller's logging port into a new scope for the polling thread.
            var existingScope = logger?.GetScope();
            using var loggingContext = logger?.SetScopedContext(new LoggingScope("UtlPif2Medium.Poll", existingScope?.Port));

            while (runPolling) {
                // Returns early when SendAsync, DisconnectAsync or Poll itself sets the event;
                // otherwise it returns after pollInterval.
                pollTriggerEvent.WaitOne(pollInterval);
                if (pausePolling) {
                    continue; // Skip the rest of the run
                }

                // Only tries the lock. If a send or MTU refresh holds it, this cycle is skipped
                // instead of queuing behind it.
                if ((pollLock?.WaitAsync(TimeSpan.Zero) ?? Task.FromResult(false)).GetAwaiter().GetResult()) {
                    try {
                        // isFinal true makes WriteRead keep exchanging until the peer reports no
                        // pending data.
                        WriteRead(new PutGetOperationUnifiedTransport(), true).GetAwaiter().GetResult();
                        // Compares against the current interval. With the default 500 ms and data
                        // 100 ms ago, the interval becomes Zero and the event is set. The next
                        // cycle then compares against Zero, which is false, and returns to the
                        // default.
                        if ((DateTime.Now - lastDataSentOrReceived) < pollInterval) {
                            pollInterval = TimeSpan.Zero;
                            pollTriggerEvent.Set();
                        }
                        else {
                            pollInterval = defaultPollInterval;
                        }
                    }
                    catch (Exception e) {
                        // Failures go to the receiver and the log, and the loop keeps running.
                        utlPduReceiver?.ErrorOccurred(e);
                        logger?.Error("UTL polling failed.", e);
                    }
                    finally {
                        pollLock?.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Sends one fragment. Non-final fragments pause polling until the final fragment, whose
        /// exchange also drains any data the peer has pending.
        /// </summary>
        public async Task SendAsync(byte[] data, bool isFinal) {
            ArgumentNullException.ThrowIfNull(data);
            // The fragment must fit the space the peer last reported; MediumAdaptationMtuAsync can
            // be used to wait for more.
            if (data.Length > mediumAdaptationMtu) {
                throw new ArgumentOutOfRangeException(
                    $"Data does not fit in adaptation buffer. Data size: {data.Length}, Adaptation size: {mediumAdaptationMtu}.");
            }

            // A null lock means the object was disposed, and the data is dropped without an
            // exchange.
            if (pollLock == null) return;
            try {
                // Unlike Poll, this waits for the lock; Dispose cancels the token to end the wait.
                await (pollLock?.WaitAsync(cancellationTokenSource.Token)).ConfigureAwait(false);
                if (!isFinal) {
                    pausePolling = true;
                }

                await WriteRead(new PutGetOperationUnifiedTransport() { Data = data }, isFinal).ConfigureAwait(false);
            }
            catch {
                // An exception unpauses polling so a failed multi-fragment send does not stop Poll
                // for good.
                pausePolling = false;
                throw;
            }
            finally {
                // After the final fragment, polling resumes at once with a zero interval so the
                // reply is fetched without waiting a full cycle.
                if (isFinal) {
                    pausePolling = false;
                    pollInterval = TimeSpan.Zero;
                    pollTriggerEvent.Set();
                }

                pollLock?.Release();
            }
        }

        /// <summary>
        /// Runs one put/get exchange, or repeats while isFinal and the peer still reports pending
        /// data. Each reply updates mediumAdaptationMtu, dataRemaining and the activity time, and
        /// any received payload goes to the receiver.
        /// </summary>
        private async Task WriteRead(PutGetOperationUnifiedTransport putGetOperationUnifiedTransport, bool isFinal) {
            do {
                // Handle multiple ISOFrames.
                if (putGetOperationUnifiedTransport.Data?.Length > 0) {
                    // Marks outgoing data so Poll treats the link as busy.
                    lastDataSentOrReceived = DateTime.Now;
                }

                // Make sure Adaptation can send all remaining data. The poll request is not split in ESP frames.
                putGetOperationUnifiedTransport.ReadLength = dataRemaining > 0 ? Math.Min(dataRemaining, readSize) : 0;

                // The read is sized with TotalReadLength, so the single firmware read covers the
                // whole reply.
                var requestBuffer = new ByteBuffer(putGetOperationUnifiedTransport.TotalPayloadLength);
                putGetOperationUnifiedTransport.AppendPayload(requestBuffer);
                var writeOperation = OperationPif2FirmwareWrite.Create(requestBuffer.ToArray());
                var readOperation =
                    OperationPif2FirmwareRead.Create(putGetOperationUnifiedTransport.TotalReadLength);
                var readBuffer = await SendWriteRead(writeOperation, readOperation).ConfigureAwait(false);
                putGetOperationUnifiedTransport.ExtractPayload(readBuffer);
                // Example: with writeSize 46 and 30 bytes free on the peer, SendAsync may send at
                // most 30 bytes next.
                mediumAdaptationMtu = Math.Min(writeSize, putGetOperationUnifiedTransport.AdaptationBufferFree);
                // Example: with 120 pending and readSize 50, the next pass requests 50 bytes, and
                // a draining call keeps looping until this reaches zero.
                dataRemaining = putGetOperationUnifiedTransport.DataAvailableForNextPutGet;
                // A payload present after extraction is what the peer sent back, and it goes
                // straight to the receiver.
                if (putGetOperationUnifiedTransport.Data != null) {
                    lastDataSentOrReceived = DateTime.Now;
                    utlPduReceiver?.PduReceived(putGetOperationUnifiedTransport.Data);
                }

                // Resets the operation between passes of the loop.
                putGetOperationUnifiedTransport.Clear();
            } while (isFinal && dataRemaining > 0);
        }

        /// <summary>
        /// No exchange is made; authentication always succeeds on this medium.
        /// </summary>
        public Task<bool> AuthenticateAsync() {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Clamps the keep-alive to the range up to the constructor's interval and stores it as the
        /// idle poll interval.
        /// </summary>
        public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod) {
            // InfiniteTimeSpan is -1 ms, so only values below that throw. -1 ms itself passes the
            // checks below and becomes the idle interval, which WaitOne treats as an infinite
            // wait.
            if (keepAlivePeriod < Timeout.InfiniteTimeSpan) {
                throw new ArgumentException($"Must not be lower than: {Timeout.InfiniteTimeSpan}, actual: {keepAlivePeriod}.", nameof(keepAlivePeriod));
            }

            var originalPollingInterval = TimeSpan.FromMilliseconds(defaultPollingMilliseconds);

            // Example with a constructor interval of 500 ms: 0 and 800 ms both become 500 ms,
            // while 200 ms is kept.
            if (keepAlivePeriod == TimeSpan.FromMilliseconds(0)) {
                logger?.Warn("Cannot turn off keep-alive for wired.");
                keepAlivePeriod = originalPollingInterval;
            }
            else if (keepAlivePeriod > originalPollingInterval) {
                logger?.Warn(
                    () => $"Cannot set wired keep-alive greater than: {originalPollingInterval}, actual: {keepAlivePeriod}.");
                keepAlivePeriod = originalPollingInterval;
            }

            // Only the idle value changes; Poll adopts it the next time it resets pollInterval.
            if (defaultPollInterval != keepAlivePeriod) {
                logger?.Info(
                    () => $"Changed keep-alive from: {defaultPollInterval}, to: {keepAlivePeriod}.");
                defaultPollInterval = keepAlivePeriod;
            }
            else {
                logger?.Info(
                    () => $"Keep-alive unchanged, already set to : {keepAlivePeriod}.");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends the write and read as one transport call and races it against the fail-safe delay.
        /// It returns the read data or throws a non-recoverable NinjagoException.
        /// </summary>
        private async Task<ByteBuffer> SendWriteRead(OperationPif2FirmwareWrite writeOperation,
            OperationPif2FirmwareRead readOperation) {
            var writeReadTask = transportProtocol.ExecuteAsync(new IOperationPif2[]
                { writeOperation, readOperation });

            var result = await Task.WhenAny(writeReadTask, Task.Delay(writeReadFailSafeDuration)).ConfigureAwait(false);
            if (result == writeReadTask) {
                var statusMessages = await writeReadTask.ConfigureAwait(false);
                var firmwareReadOperation =
                    statusMessages.OfType<OperationPif2FirmwareRead>().SingleOrDefault();
                // Success requires exactly one read operation in the results with a successful
                // result.
                if (firmwareReadOperation is { Result.Success: true }) {
                    return firmwareReadOperation.Data;
                }

                // With no read result, the write's own error is reported if it failed; otherwise
                // the reply is treated as a communication failure.
                if (firmwareReadOperation is null) {
                    if (writeOperation is { Result.Success: false })
                        throw new NinjagoException(writeOperation.Result.ErrorId,
                            recoverable: false,
                            $"WriteRead operation failed. ErrorId: '{writeOperation?.Result.ErrorId}', Message: '{writeOperation?.Result.Message}'.");

                    throw new NinjagoException(ErrorId.InstrumentCommunicationFailed, recoverable: false,
                        $"No read operation returned from the WriteRead operation.");
                }

                throw new NinjagoException(firmwareReadOperation.Result.ErrorId, recoverable: false,
                    $"WriteRead operation failed. ErrorId: '{firmwareReadOperation?.Result.ErrorId}', Message: '{firmwareReadOperation?.Result.Message}'.");
            }

            // Reached when the delay wins; the transport task is not awaited further.
            throw new NinjagoException(ErrorId.InstrumentTimeout, recoverable: false, "WriteReadTask did not complete within 10 sec.");
        }

        /// <summary>
        /// Sends a disconnect under the lock so no poll is in flight. Only on success does it stop
        /// the polling task and drop the receiver.
        /// </summary>
        public async Task<bool> DisconnectAsync() {
            ResponseStatus result;
            var requestBuffer = new ByteBuffer(2);
            var disconnectOperation = new DisconnectOperationUnifiedTransport("PIF2");
            disconnectOperation.AppendPayload(requestBuffer);
            var writeOperation = OperationPif2FirmwareWrite.Create(requestBuffer.ToArray());
            var readOperation = OperationPif2FirmwareRead.Create(disconnectOperation.ReadLength);
            logger?.Debug("Disconnecting.");

            // Without a lock after Dispose, it proceeds unlocked.
            await (pollLock?.WaitAsync(cancellationTokenSource.Token) ?? Task.CompletedTask).ConfigureAwait(false);
            try {
                var readBuffer = await SendWriteRead(writeOperation, readOperation).ConfigureAwait(false);
                result = disconnectOperation.ExtractPayload(readBuffer);

                if (result.IsSuccess) {
                    // Clearing runPolling and setting the event wakes Poll. Poll sees the pause,
                    // leaves its loop and lets the await below complete; it cannot take the lock
                    // held here.
                    runPolling = false;
                    pausePolling = true;
                    pollTriggerEvent.Set();
                    await (pollingThread ?? Task.CompletedTask).ConfigureAwait(false);
                    utlPduReceiver = null;
                    logger?.Debug(() => $"Disconnect done, {result}.");
                }
                else {
                    logger?.Error($"Disconnect failed, {result}.");
                }
            }
            finally {
                pollLock?.Release();
            }

            return result.IsSuccess;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops polling, waits up to 2 s for the lock and proceeds whether or not it was acquired.
        /// It then cancels pending lock waits and releases the lock, token source and event.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                if (disposing) {
                    runPolling = false;
                    try {
                        pollLock.WaitAsync(TimeSpan.FromSeconds(2)).Wait();
                    }
                    catch (AggregateException e) {
                        throw e.Flatten();
                    }

                    try {
                        // Cancellation ends any SendAsync or DisconnectAsync still waiting for the
                        // lock.
                        cancellationTokenSource.Cancel(throwOnFirstException: false);
                    }
                    catch (Exception) {
                    }

                    cancellationTokenSource.Dispose();
                    // Nulling the fields lets the null checks elsewhere see that the object is
                    // disposed.
                    cancellationTokenSource = null;
                    pollLock.Dispose();
                    pollLock = null;
                    pollTriggerEvent?.Dispose();
                    pollTriggerEvent = null;
                }
            }

            // Set on every path, so a second call does nothing.
            disposed = true;
        }
        #endregion
    }
}
