/*
 * Carries UTL adaptation traffic over SWD by turning each command into one or more SWD write-read
 * exchanges. ConnectAsync runs a version exchange, then a connect exchange that sets the read and
 * write sizes from the negotiated MTU, and then starts a long-running poll loop. The poll loop,
 * SendAsync and DisconnectAsync share pollLock, so only one put/get or disconnect exchange runs at
 * a time. pausePolling lets a multi-part send keep polls out until its final part, after which
 * polling restarts at once. Received data flows from WriteRead to the registered PDU receiver, and
 * dataRemaining carries the device's pending-data count from one put/get to the next.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Protocol.SWD;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;
/// <summary>
/// This medium shall be called from the UTL stack and convert
/// UTL operations into WriteRead commands using the underlying
/// SWD protocol.
/// All operations are initiated by calling the SendAsync operation.<br/>
/// In addition, a polling thread will continously execute DIO requests for the host to read out new
/// data, if available. This is needed to implement a PUSH wall-clock synchronous data flow.<br/>
/// Putting this polling thread on this level enables differeniation between
/// the SWD and the Unified protocol.
/// </summary>
/// <remarks>
/// IMPORTANT: Due to a fact that we can let HI buffer two DIO messages the polling interval can be up to the ConnectionInterval*2
/// </remarks>
internal class UtlSwdMedium : IUtlMedium
{
    /// <summary>
    /// Upper bound for one SWD write-read; SendWriteRead throws a timeout error when an exchange
    /// runs longer.
    /// </summary>
    private readonly TimeSpan writeReadFailSafeDuration = TimeSpan.FromSeconds(2);
    /// <summary>
    /// Set by ConnectAsync and cleared after a successful DisconnectAsync; received PDUs and poll
    /// errors are passed here.
    /// </summary>
    private IUtlPduReceiver<byte[]> utlPduReceiver;
    private readonly ILogger logger;
    private readonly ISwdProtocol transportProtocol;
    private readonly bool pollingEnabled;
    private readonly int defaultPollingMilliseconds;
    /// <summary>
    /// The current wait between polls. Poll drops it to zero to poll again at once after recent
    /// traffic, and SendAsync sets it to zero after a final part.
    /// </summary>
    private TimeSpan pollInterval;
    private readonly TimeSpan defaultPollInterval;
    private Task pollingThread;
    /// <summary>
    /// While true, the poll loop wakes but skips its exchange. SendAsync sets it for non-final
    /// parts, and SendWriteRead sets it for the span of each exchange. It is volatile because the
    /// poll thread reads it while other threads write it.
    /// </summary>
    private volatile bool pausePolling;
    /// <summary>
    /// The read and write limits are the SWD protocol's ingoing and outgoing sizes less fixed
    /// command overheads: 5 bytes for reads and 2 for writes.
    /// </summary>
    private readonly int maxReadSize;
    private readonly int writeOverhead;
    private readonly int maxWriteSize;
    /// <summary>
    /// Set by ConnectCommand to the smaller of the limit above and the negotiated MTU.
    /// </summary>
    private int readSize;
    private int writeSize;
    private int negotiatedMtu;
    /// <summary>
    /// Bytes the device reported as still pending after the last put/get; the next put/get asks for
    /// up to readSize of them.
    /// </summary>
    private int dataRemaining;
    /// <summary>
    /// Serialises exchanges between callers and the poll loop. Dispose nulls it, and SendAsync then
    /// returns without sending.
    /// </summary>
    private SemaphoreSlim pollLock = new SemaphoreSlim(1, 1);
    private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
    /// <summary>
    /// Wakes the poll loop before pollInterval runs out; being auto-reset, each Set releases a
    /// single wait.
    /// </summary>
    private readonly AutoResetEvent pollTriggerEvent = new AutoResetEvent(false);
    private volatile bool runPolling = true;
    private bool disposed;
    /// <summary>
    /// Set whenever a put/get sends or receives data; Poll compares the time since then with
    /// pollInterval.
    /// </summary>
    private DateTime lastDataSentOrReceived = DateTime.MinValue;
    /// <summary>
    /// Largest payload SendAsync accepts. It is requested as-is in the connect exchange and
    /// afterwards follows the device's free adaptation buffer reported by each put/get.
    /// </summary>
    private int mediumAdaptationMtu = 2048;

    /// <summary>
    /// VersionCommand replaces this with the sent numbers and decodes the device's numbers into it.
    /// </summary>
    public UtlVersion Version { get; private set; } = new UtlVersion(new byte[]{ 0, 0, 0, 0 });
    /// <summary>
    /// Example: MaxIngoingSize 64 and MaxOutgoingSize 64 give maxReadSize 59 and maxWriteSize 62,
    /// and 62 also becomes the starting adaptation MTU.
    /// </summary>
    public UtlSwdMedium(ISwdProtocol swdProtocol, bool pollingEnabled = true, int pollIntervalMilliseconds = 500)
    {
        defaultPollingMilliseconds = pollIntervalMilliseconds;
        defaultPollInterval = TimeSpan.FromMilliseconds(pollIntervalMilliseconds);
        pollInterval = defaultPollInterval;
        transportProtocol = swdProtocol ?? throw new ArgumentNullException(nameof(swdProtocol));
        this.pollingEnabled = pollingEnabled;
        int transportCmdOverhead = 5;
        writeOverhead = 2;
        maxReadSize = transportProtocol.MaxIngoingSize - transportCmdOverhead;
        maxWriteSize = transportProtocol.MaxOutgoingSize - writeOverhead;
        mediumAdaptationMtu = maxWriteSize;

        logger = LoggerProvider.Instance?.GetLogger<UtlSwdMedium>();
    }

    public Task<bool> AuthenticateAsync()
    {
        return Task.FromResult(true); // No authentication in the adapatation layer.
    }

    /// <summary>
    /// Runs the version exchange, then connect. If connect fails, it sends one disconnect and
    /// retries connect once, returning false if either of these fails. With polling disabled, the
    /// connect exchange runs in loopback mode.
    /// </summary>
    public async Task<bool> ConnectAsync(IUtlPduReceiver<byte[]> utlPduReceiver, byte[] versionNumbers)
    {
        ArgumentNullException.ThrowIfNull(versionNumbers);
        // VersionCommand reads the four bytes in this order: transport major and minor, then
        // adaptation major and minor.
        if (versionNumbers.Length != 4)
        {
            throw new ArgumentOutOfRangeException(nameof(versionNumbers), "Length must be 4.");
        }

        this.utlPduReceiver = utlPduReceiver;
        bool isVersionAccepted = await VersionCommand(versionNumbers).ConfigureAwait(false);
        if (!isVersionAccepted)
        {
            return false;
        }

        bool isLoopBackConnection = false;
        if (!pollingEnabled)
        {
            logger?.Warn("UTL SWD AL connection is set to loopback mode because polling is disabled.");
            isLoopBackConnection = true;
        }

        var isConnected = await ConnectCommand(isLoopBackConnection).ConfigureAwait(false);

        if (!isConnected)
        {
            // Something went wrong, try to Disconnect() first then connect again
            logger?.Warn("Connect operation failed. Trying to disconnect and then connect.");
            bool isDisconnected = await DisconnectCommand().ConfigureAwait(false);

            if (isDisconnected)
            {
                logger?.Debug(() => $"Disconnected. Connecting, requesting Adaptation MTU: {mediumAdaptationMtu}.");
                isConnected = await ConnectCommand(isLoopBackConnection).ConfigureAwait(false);

                if (!isConnected)
                {
                    logger?.Error("Second connect operation failed.");
                    return false;
                }
            }
            else
            {
                logger?.Error("Disconnect failed.");
                return false;
            }
        }

        // polling may have been disabled for SWD HIL tests
        if (pollingEnabled)
        {
            // DisconnectAsync and Dispose may have left these flags cleared or set, so a reconnect
            // resets them before starting a new loop.
            runPolling = true;
            pausePolling = false;
            // LongRunning gives Poll a thread of its own, since it blocks on the event and on
            // synchronous waits.
            pollingThread = Task.Factory.StartNew(Poll, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            TimeSpan maxWait = TimeSpan.FromSeconds(10);
            // Sleep small bits of time until the polling task is running or a timeout occurs.
            using (CancellationTokenSource waitCts = new CancellationTokenSource(maxWait))
            {
                // Blocks the calling thread in 10 ms steps until the task reaches Running, the
                // medium is cancelled, or 10 seconds pass.
                while (pollingThread?.Status != TaskStatus.Running && !cancellationTokenSource.Token.IsCancellationRequested
                       && !waitCts.Token.IsCancellationRequested)
                {
                    Thread.Sleep(10);
                }
            }

            TaskStatus pollTaskStatus = pollingThread.Status;
            if (pollTaskStatus != TaskStatus.Running)
            {
                // A task that has already finished or faulted also lands here, as does one that is
                // still waiting to start.
                throw new NinjagoException(ErrorId.UtlClientError, false, $"Failed starting polling task within {maxWait.TotalSeconds} sec. Current task state: {pollTaskStatus}.");
            }
            logger?.Debug(() => $"Polling enabled. Polling interval: {pollInterval.TotalMilliseconds} ms.");
        }
        else
        {
            logger?.Warn("Polling NOT enabled. UTL/SWD communication is not fully operational.");
        }

        return true;
    }

    public async Task<bool> DisconnectAsync()
    {
        // Sends the disconnect command under pollLock so that it cannot interleave with a poll. On
        // success it stops the poll loop, waits for it to end, and then clears the receiver.
        DisconnectOperationUnifiedTransport disconnectOperation = new DisconnectOperationUnifiedTransport("SWD");
        ResponseStatus response;
        ByteBuffer request = new ByteBuffer(2);

        disconnectOperation.AppendPayload(request);

        logger?.Debug("Disconnecting.");
        // If pollLock is null, the ?. skips the wait entirely, including reading the token source.
        await (pollLock?.WaitAsync(cancellationTokenSource.Token) ?? Task.CompletedTask).ConfigureAwait(false);
        try
        {
            ByteBuffer readBuffer = await SendWriteRead(request.ToArray(), disconnectOperation.ReadLength).ConfigureAwait(false);
            response = disconnectOperation.ExtractPayload(readBuffer);

            if (response.IsSuccess)
            {
                // runPolling ends the loop, pausePolling blocks a last exchange, and Set wakes a
                // loop blocked on the event. Poll only tries pollLock without waiting, so awaiting
                // it here while holding the lock does not deadlock.
                runPolling = false;
                pausePolling = true;
                pollTriggerEvent.Set();
                await (pollingThread ?? Task.CompletedTask).ConfigureAwait(false);
                utlPduReceiver = null;
                logger?.Debug(() => $"Disconnect done, {response}.");
            }
            else
            {
                logger?.Error($"Disconnect failed, {response}.");
            }
        } finally
        {
            pollLock?.Release();
        }

        return response.IsSuccess;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Clears the loop flag, waits up to two seconds for pollLock, cancels callers waiting with the
    /// medium token, then disposes and nulls the lock and the token source.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposed & disposing)
        {
            runPolling = false;
            try
            {
                pollLock.WaitAsync(TimeSpan.FromSeconds(2)).Wait();
            } catch (AggregateException ae)
            {
                // Flatten rethrows the inner failures as a single AggregateException with no
                // nesting.
                throw ae.Flatten();
            }

            try
            {
                cancellationTokenSource.Cancel(false);
            } catch (Exception)
            {
                // This exception can occur because the cancellationTokenSource has already been disposed
            }

            cancellationTokenSource.Dispose();
            cancellationTokenSource = null;
            pollLock.Dispose();
            pollLock = null;
            pollTriggerEvent?.Dispose();
        }

        disposed = true;
    }

    /// <summary>
    /// Returns the current adaptation MTU, and throws rather than waits when asked for more. With
    /// an MTU of 62, a minimum of 100 throws.
    /// </summary>
    public Task<int> MediumAdaptationMtuAsync(int minimum = 0)
    {
        if (minimum > mediumAdaptationMtu)
        {
            throw new ArgumentException($"Requesting an MTU ({minimum}) larger than negotiated MTU ({mediumAdaptationMtu}) is invalid.");
        }

        return Task.FromResult(mediumAdaptationMtu);
    }

    /// <summary>
    /// Sends one adaptation payload as a put/get under pollLock. A non-final part pauses polling so
    /// that no poll runs between the parts of a message. The final part resumes polling with a zero
    /// interval and wakes the loop, even when the send throws, so replies are read at once.
    /// </summary>
    public async Task SendAsync(byte[] data, bool isFinal)
    {
        ArgumentNullException.ThrowIfNull(data);
        if (data.Length > mediumAdaptationMtu)
        {
            throw new ArgumentOutOfRangeException(
                $"Data does not fit in adaptation buffer. Data size: {data.Length}, Adaptation size: {mediumAdaptationMtu}.");
        }

        // A null lock means the medium has been disposed; the data is then dropped without an
        // error.
        if (pollLock == null)
        {
            return;
        }

        try
        {
            await (pollLock?.WaitAsync(cancellationTokenSource.Token)).ConfigureAwait(false);
            if (!isFinal)
            {
                pausePolling = true; // Stop polling
            }
            // With isFinal set, WriteRead keeps issuing put/gets until the device reports no
            // pending data.
            await WriteRead(new PutGetOperationUnifiedTransport { Data = data }, isFinal).ConfigureAwait(false);
        }
        finally
        {
            if (isFinal)
            {
                pausePolling = false; // resume polling
                pollInterval = TimeSpan.Zero; // Set zero time to start polling again immediately
                pollTriggerEvent.Set();
            }
            pollLock?.Release();
        }
    }

    public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Runs one SWD write-read with a two-second limit, pausing polling for its span. It throws a
    /// timeout error when the limit passes and a communication error when no read buffer comes
    /// back.
    /// </summary>
    private async Task<ByteBuffer> SendWriteRead(byte[] requestBuffer, int readLength)
    {
        bool wasPollingRunning = false;
        // Only the call that set the pause clears it, so a pause held by SendAsync across a
        // multi-part send survives each exchange.
        if (!pausePolling)
        {
            pausePolling = true;
            wasPollingRunning = true;
        }

        Task<ByteBuffer> writeReadTask = transportProtocol.WriteReadAsync(requestBuffer, readLength);
        Task completion = await Task.WhenAny(writeReadTask, Task.Delay(writeReadFailSafeDuration)).ConfigureAwait(false);


        if (wasPollingRunning)
        {
            pausePolling = false;
        }

        if (completion == writeReadTask)
        {
            ByteBuffer readBuffer = await writeReadTask.ConfigureAwait(false);
            if (readBuffer != null)
            {
                return readBuffer;
            }

            throw new NinjagoException(ErrorId.InstrumentCommunicationFailed, false,
                    "No read operation returned from the WriteRead operation.");
        }


        throw new NinjagoException(ErrorId.InstrumentTimeout, false,
            $"WriteReadTask did not complete within {writeReadFailSafeDuration} sec.");
    }

    /// <summary>
    /// Runs on the dedicated thread and waits for the trigger event or pollInterval. Unless polling
    /// is paused, it tries pollLock without waiting and sends an empty put/get to collect pending
    /// data. A taken lock means another exchange is running, so that round is skipped.
    /// </summary>
    private void Poll()
    {
        LoggingScope ls = logger?.GetScope();
        using (logger?.SetScopedContext(new LoggingScope("UtlSwdMedium.Poll", ls?.Port)))
        {
            while (runPolling)
            {
                pollTriggerEvent.WaitOne(pollInterval);

                if (!pausePolling)
                {
                    bool isPollSlotOpen = pollLock?.WaitAsync(TimeSpan.Zero).GetAwaiter().GetResult() ?? false;
                    if (isPollSlotOpen)
                    {
                        try
                        {
                            WriteRead(new PutGetOperationUnifiedTransport(), true).GetAwaiter().GetResult();
                            // With a 500 ms default, a poll that moved data sets the interval to
                            // zero and signals the event, so the next poll runs at once. That next
                            // poll compares the elapsed time against zero, which is never larger,
                            // so it restores 500 ms.
                            if (DateTime.Now - lastDataSentOrReceived < pollInterval)
                            {
                                pollInterval = TimeSpan.Zero; // Set zero time to start polling again immediately
                                pollTriggerEvent.Set();
                            }
                            else
                            {
                                pollInterval = defaultPollInterval; // Set default polling interval
                            }
                        } catch (Exception e)
                        {
                            // Errors go to the receiver and to the log, and the loop keeps
                            // running.
                            utlPduReceiver?.ErrorOccurred(e);
                            logger?.Error("UTL polling failed.", e);
                        } finally
                        {
                            pollLock?.Release();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Performs put/get exchanges. Each one asks for up to readSize of the data the device last
    /// reported as pending and sends any outgoing data. It then hands received data to the receiver
    /// and updates the adaptation MTU and the pending count. With isFinal set it repeats until
    /// nothing is pending; otherwise it stops after one exchange.
    /// </summary>
    private async Task WriteRead(PutGetOperationUnifiedTransport putGetOperationUnifiedTransport, bool isFinal)
    {
        do
        {
            if (putGetOperationUnifiedTransport.Data?.Length > 0)
            {
                lastDataSentOrReceived = DateTime.Now;
            }

            // Example: with readSize 59 and dataRemaining 100 this asks for 59. If the reply then
            // reports 41 pending, the next pass asks for 41.
            putGetOperationUnifiedTransport.ReadLength = dataRemaining > 0 ? Math.Min(dataRemaining, readSize) : 0;

            ByteBuffer requestBuffer = new ByteBuffer(putGetOperationUnifiedTransport.TotalPayloadLength);

            putGetOperationUnifiedTransport.AppendPayload(requestBuffer);

            ByteBuffer readBuffer = await SendWriteRead(requestBuffer.ToArray(),
                    putGetOperationUnifiedTransport.TotalReadLength).ConfigureAwait(false);

            putGetOperationUnifiedTransport.ExtractPayload(readBuffer);
            // The device's free adaptation buffer limits the next payload, but never to more than
            // writeSize.
            mediumAdaptationMtu = Math.Min(writeSize, putGetOperationUnifiedTransport.AdaptationBufferFree);
            dataRemaining = putGetOperationUnifiedTransport.DataAvailableForNextPutGet;

            if (putGetOperationUnifiedTransport.Data != null)
            {
                lastDataSentOrReceived = DateTime.Now;
                utlPduReceiver?.PduReceived(putGetOperationUnifiedTransport.Data);
            }

            // The operation object is reset because the same instance is reused by the next pass
            // of the loop.
            putGetOperationUnifiedTransport.Clear();
        } while (isFinal && dataRemaining > 0);
    }

    /// <summary>
    /// The disconnect exchange used during the connect retry. Unlike DisconnectAsync, it neither
    /// takes pollLock nor stops polling.
    /// </summary>
    private async Task<bool> DisconnectCommand()
    {
        DisconnectOperationUnifiedTransport disconnectOperation = new DisconnectOperationUnifiedTransport("SWD");
        ByteBuffer request = new ByteBuffer(2);
        disconnectOperation.AppendPayload(request);
        ByteBuffer response = await SendWriteRead(request.ToArray(), disconnectOperation.ReadLength).ConfigureAwait(false);
        ResponseStatus status = disconnectOperation.ExtractPayload(response);
        if (!status.IsSuccess)
        {
            logger?.Error($"Disconnect operation failed, {status}. Unable to disconnect.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Requests the current adaptation MTU, then sets the read and write sizes from the MTU the
    /// device grants. In loopback mode, a fixed byte sequence is written in place of the encoded
    /// request.
    /// </summary>
    private async Task<bool> ConnectCommand(bool loopbackMode = false)
    {
        ByteBuffer request = new ByteBuffer(4);
        ConnectOperationUnifiedTransport connectOperation =
            new ConnectOperationUnifiedTransport(mediumAdaptationMtu, "SWD");

        connectOperation.AppendPayload(request);
        logger?.Debug(() => $"Connecting, requesting Adaptation MTU: {mediumAdaptationMtu}.");

        ByteBuffer response;
        if (loopbackMode)
        {
            byte[] loopbackResponse = { 0x41, 0x02, 0x08, 0x00 };
            response = await SendWriteRead(loopbackResponse, connectOperation.ReadLength)
                .ConfigureAwait(false);
        }
        else
        {
            response = await SendWriteRead(request.ToArray(), connectOperation.ReadLength)
                .ConfigureAwait(false);
        }

        ResponseStatus status = connectOperation.ExtractPayload(response);

        if (!status.IsSuccess)
        {
            logger?.Error($"Connect operation failed, {status}. Unable to connect.");
            return false;
        }

        negotiatedMtu = connectOperation.NegotiatedMaximumTransferUnit;
        // When the device grants less than was requested, the write overhead is subtracted. With
        // 62 requested and 40 granted, the result is 38, and both sizes become 38. A grant of 62
        // stays as it is and yields read 59 and write 62.
        if (negotiatedMtu < mediumAdaptationMtu)
        {
            negotiatedMtu -= writeOverhead;
        }
        readSize = Math.Min(maxReadSize, negotiatedMtu);
        writeSize = Math.Min(maxWriteSize, negotiatedMtu);
        //UTL will call MediumAdaptationMtuAsync before the first packet, and at that time we need to give a correct mediumAdaptationMtu
        mediumAdaptationMtu = writeSize;
        logger?.Debug(() => $"Connected. Received Adaptation MTU: {connectOperation.NegotiatedMaximumTransferUnit}, using read size: {readSize} and write size: {writeSize}.");

        return true;
    }

    /// <summary>
    /// Sends the four version numbers, rebuilds Version from them and decodes the device's numbers
    /// into it. It returns false on a failed status or an incompatible answer.
    /// </summary>
    private async Task<bool> VersionCommand(byte[] versionNumbers)
    {
        VersionOperationUnifiedTransport versionOperation =
            new VersionOperationUnifiedTransport("SWD")
            {
                TransportVersionMajor = versionNumbers[0],
                TransportVersionMinor = versionNumbers[1],
                AdaptationVersionMajor = versionNumbers[2],
                AdaptationVersionMinor = versionNumbers[3]
            };
        ByteBuffer request = new ByteBuffer(6);

        versionOperation.AppendPayload(request);
        logger?.Debug(() => "Sending version: " + $"{versionOperation.OutgoingVersion()}" + ".");
        ByteBuffer response = await SendWriteRead(request.ToArray(), versionOperation.ReadLength).ConfigureAwait(false);
        ResponseStatus status = versionOperation.ExtractPayload(response);
        if (!status.IsSuccess)
        {
            logger?.Error($"Version operation failed, {status}. Unable to connect.");
            return false;
        }

        // Steps back four bytes so that Decode rereads the last four bytes of the reply as the
        // device's version.
        response.Position -= 4;
        Version = new UtlVersion(versionNumbers);
        Version.Decode(response);
        // Compatibility here is decided by the operation's own check, not by Version.IsCompatible.
        if (!versionOperation.IsCompatible)
        {
            logger?.Warn(
                () =>
                    $"Version check failed. Incompatible versions. Supported: {versionOperation.OutgoingVersion()}, " +
                    $"HI:{versionOperation.IncomingVersion()}. Unable to connect.");
            return false;
        }

        logger?.Info(() => $"Compatible versions, Supported: {versionOperation.OutgoingVersion()}, " +
                           $"HI:{versionOperation.IncomingVersion()}.");

        return true;
    }
}
