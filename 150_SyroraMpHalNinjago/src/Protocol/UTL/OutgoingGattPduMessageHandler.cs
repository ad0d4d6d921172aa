/*
 * Writes data and control PDUs for one UTL channel to that channel's input characteristic, keeps
 * the client and server credit counts in the credit store, and sends keep-alive messages on a
 * timer. Every write goes through SendAsync while holding writeDataLock, a one-slot semaphore, so
 * sequence numbers from the adaptation sequencer are taken and written one message at a time. Each
 * send counts itself in jobActive, and the public sends also link the caller's token with an
 * internal one. Dispose cancels the internal token, waits for jobActive to reach zero, then
 * disposes the lock and timer. The keep-alive timer stays off until SetKeepAlivePeriodAsync gets a
 * non-zero period, and each write resets its countdown.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using System.Timers;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Class for handling the sending of messages
/// </summary>
internal sealed class OutgoingGattPduMessageHandler : IDisposable
{
    /// <summary>
    /// Passed as the second argument of CreateDataRequest by the give-credit, discard-credit and
    /// keep-alive messages, where data PDUs pass a returned-credit count. It is also the bound
    /// checked in SetKeepAlivePeriodAsync.
    /// </summary>
    private const int GalControlPdu = 0xF;

    private readonly int activeChannel;
    private readonly IUtlServiceConfigurationProvider configurationProvider;
    private readonly IBluetoothLECreditStore bleCreditStore;
    private readonly IGattAdaptationSequencer gattAdaptationSequencer;
    private readonly ICharacteristicWriter characteristicWriter;
    private readonly TimeSpan supervisionTimeout;

    private readonly ILogger logger = LoggerProvider.Instance?.GetLogger<OutgoingGattPduMessageHandler>();

    /// <summary>
    /// Cancelled only by Dispose. The public sends link it with the caller's token, so disposal
    /// ends their waits for credits or the lock.
    /// </summary>
    private readonly CancellationTokenSource internalTokenSource = new CancellationTokenSource();

    private readonly CancellationToken internalToken;

    private System.Timers.Timer keepAliveTimer = new() {AutoReset = true};

    /// <summary>
    /// int.MaxValue milliseconds is the largest interval the timer accepts and stands for
    /// keep-alive being off. SendAsync copies this value into the timer on each write.
    /// </summary>
    private TimeSpan keepAlivePeriod = TimeSpan.FromMilliseconds(int.MaxValue);

    /// <summary>
    /// Counts consecutive keep-alive failures. SendAsync resets it after any write that completes,
    /// and the timer stops when it reaches 5.
    /// </summary>
    private int numberOfFailedKeepAliveMessages;

    /// <summary>
    /// Holds one slot, so at most one PDU is built and written at a time. Dispose disposes it and
    /// sets it to null.
    /// </summary>
    private SemaphoreSlim writeDataLock = new SemaphoreSlim(1);

    private bool disposed;
    private readonly object disposeLock = new object();
    /// <summary>
    /// Number of sends in progress. It is raised before any wait and lowered in finally, and
    /// Dispose polls it to know when the sends have finished.
    /// </summary>
    private long jobActive;

    public OutgoingGattPduMessageHandler(int activeChannel,
        IUtlServiceConfigurationProvider configurationProvider,
        IBluetoothLECreditStore bleCreditStore,
        IGattAdaptationSequencer gattAdaptationSequencer,
        ICharacteristicWriter characteristicWriter,
        TimeSpan supervisionTimeout)
	{
        this.activeChannel = activeChannel;
        this.configurationProvider = configurationProvider;
        this.bleCreditStore = bleCreditStore;
        this.gattAdaptationSequencer = gattAdaptationSequencer;
        this.characteristicWriter = characteristicWriter;
        this.supervisionTimeout = supervisionTimeout;
        keepAliveTimer.Elapsed += KeepAliveTimer_Elapsed;
		this.internalToken = internalTokenSource.Token;
	}

    /// <summary>
    /// Sends a give credit message as empty data pdu with 0 as data length
    /// And also returns any credits that have not been used until this point.
    /// </summary>
    /// <returns>A task handling the send operation of the give credit message</returns>
    public async Task SendGiveCreditAsync(CancellationToken cancellationToken)
    {
        using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(internalToken, cancellationToken))
        {
            var writeDataLockedByThis = false;
            try
            {
                Interlocked.Increment(ref jobActive);
                // Waits at most supervisionTimeout. On a false result the method throws without
                // releasing, since writeDataLockedByThis is still false.
                var haveEntered = await writeDataLock
                    .WaitAsync(supervisionTimeout, linkedCts.Token)
                    .ConfigureAwait(false);
                if (!haveEntered)
                {
                    throw new NinjagoException(
                        $"Attempt to write message failed: The semaphore {nameof(writeDataLock)} was not released within {supervisionTimeout.TotalMilliseconds} ms.");
                }

                writeDataLockedByThis = true;

                // Returns every client credit consumed so far, topping the store back up to the
                // maximum once the send completes. Example: max 10, available 4 gives 6 returned.
                var creditsToReturn = configurationProvider.MaxClientCredits - bleCreditStore.AvailableClientCredits;
                // The first byte is 0x01, then the count as a single byte. The cast keeps only the
                // low 8 bits of the difference.
                var controlPayload = new byte[] {0x01, (byte) creditsToReturn};

                var gattAdaptationData = UtlGattAdaptationPart.CreateDataRequest(
                    gattAdaptationSequencer.GetAndIncrement(),
                    GalControlPdu,
                    controlPayload);

                logger?.Debug(
                    () =>
                        $@"Writing data on input characteristic for channel {activeChannel}. Request Data -> 0x{BitConverter.ToString(gattAdaptationData).Replace(@"-", @", 0x")}");
                await SendAsync(gattAdaptationData).ConfigureAwait(false);
                // Credits are added back only after the write completes; if SendAsync throws, the
                // store keeps its old count.
                bleCreditStore.AddAvailableClientCredits(creditsToReturn);
            }
            finally
            {
                if (writeDataLockedByThis)
                {
                    TryReleaseWriteDataLock();
                }

                Interlocked.Decrement(ref jobActive);
            }
        }
    }

    public async Task DiscardCreditsAsync(byte creditsToSpend, CancellationToken cancellationToken)
    {
        using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(internalToken, cancellationToken))
        {
            var writeDataLockedByThis = false;
            try
            {
                Interlocked.Increment(ref jobActive);
                logger?.Debug(
                    () =>
                        $@"Received notification with request to discard credits. Current credits: {bleCreditStore.AvailableServerCredits}");
                // Credits are discarded in the store before the lock is taken, so the change
                // stands even if the lock wait then times out or is cancelled. The byte sent is
                // the count the store reports as discarded, not creditsToSpend.
                var discardedCredits = await bleCreditStore.DiscardCredits(creditsToSpend).ConfigureAwait(false);
                var controlPayload = new byte[] {0x02, discardedCredits};

                var haveEntered = await writeDataLock
                    .WaitAsync(supervisionTimeout, linkedCts.Token)
                    .ConfigureAwait(false);
                if (!haveEntered)
                {
                    throw new NinjagoException(
                        $"Attempt to write message failed: The semaphore {nameof(writeDataLock)} was not released within {supervisionTimeout.TotalMilliseconds} ms.");
                }

                writeDataLockedByThis = true;

                var gattAdaptationData = UtlGattAdaptationPart.CreateDataRequest(
                    gattAdaptationSequencer.GetAndIncrement(),
                    GalControlPdu,
                    controlPayload);

                logger?.Debug(
                    () =>
                        $@"Writing data on input characteristic for channel {activeChannel}. Request Data -> 0x{BitConverter.ToString(gattAdaptationData).Replace(@"-", @", 0x")}");
                await SendAsync(gattAdaptationData).ConfigureAwait(false);
            }
            finally
            {
                if (writeDataLockedByThis)
                {
                    TryReleaseWriteDataLock();
                }

                Interlocked.Decrement(ref jobActive);
            }
        }
    }

    /// <summary>
    /// Writes the message to the input GATT characteristics directly
    /// </summary>
    /// <param name="data">Message to be written to the input characteristic</param>
    public async Task SendDataPduAsync(byte[] data, CancellationToken cancellationToken)
    {
        using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(internalToken, cancellationToken))
        {
            var writeDataLockedByThis = false;
            try
            {
                Interlocked.Increment(ref jobActive);
                // Waits for a server credit before taking the lock, up to RetrieveCreditTimeout. A
                // sender blocked on credits therefore holds no lock, and keep-alive or credit
                // messages can still go out in the meantime.
                await bleCreditStore
                    .DecrementServerCredits(configurationProvider.RetrieveCreditTimeout, linkedCts.Token)
                    .ConfigureAwait(false);

                var haveEntered = await writeDataLock.WaitAsync(supervisionTimeout, linkedCts.Token)
                    .ConfigureAwait(false);
                if (!haveEntered)
                {
                    throw new NinjagoException(
                        $"Attempt to write message failed: The semaphore {nameof(writeDataLock)} was not released within {supervisionTimeout.TotalMilliseconds} ms.");
                }

                writeDataLockedByThis = true;

                // Cancellation that arrives just after the lock is entered ends the call without
                // writing and without an exception.
                if (linkedCts.Token.IsCancellationRequested)
                {
                    return;
                }

                // Control messages pass GalControlPdu (15) in the same argument, and the cap keeps
                // the returned count at 14 or less. Example: max 20 and available 3 give 17, which
                // is capped to 14; after the write, AddAvailableClientCredits(14) brings the
                // available count to 17.
                const int maxCreditsPossibleToReturn = 14;
                var creditsToReturn = Math.Min(maxCreditsPossibleToReturn,
                    configurationProvider.MaxClientCredits - bleCreditStore.AvailableClientCredits);
                var gattAdaptationData =
                    UtlGattAdaptationPart.CreateDataRequest(gattAdaptationSequencer.GetAndIncrement(),
                        (uint)creditsToReturn,
                        data);
                logger?.Debug(
                    () =>
                        $@"Writing data on input characteristic for channel {activeChannel}. Request Data -> 0x{BitConverter.ToString(gattAdaptationData).Replace(@"-", @", 0x")}");
                await SendAsync(gattAdaptationData)
                    .ConfigureAwait(false);
                bleCreditStore.AddAvailableClientCredits(creditsToReturn);
            }
            catch (Exception exception) when (exception is TaskCanceledException or TimeoutException)
            {
                // Callers see a timeout or task cancellation as a NinjagoException that carries
                // the original as its inner exception.
                throw new NinjagoException($"Timeout error occurred during {nameof(SendDataPduAsync)} method",
                    exception);
            }
            finally
            {
                if (writeDataLockedByThis)
                {
                    TryReleaseWriteDataLock();
                }

                Interlocked.Decrement(ref jobActive);
            }
        }
    }

    /// <summary>
    /// Set the how often to send TLV_KEEP_ALIVE message (currently no requirement for minimum time between messages),
    /// and start the keep alive timer
    /// </summary>
    public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
    {
        // After Dispose the timer is null, and this check keeps the method from using it; the call
        // then only logs.
        if (!disposed)
        {
            // A zero period turns keep-alive off. Periods of 15 ms or less, negative ones
            // included, throw. Any longer period starts the timer.
            if (keepAlivePeriod.Equals(TimeSpan.Zero))
            {
                //Do not wish to send kee_alive
                this.keepAlivePeriod = TimeSpan.FromMilliseconds(int.MaxValue);
                keepAliveTimer.Stop();
            }
            else if (keepAlivePeriod.TotalMilliseconds > GalControlPdu)
            {
                this.keepAlivePeriod = keepAlivePeriod;
                keepAliveTimer.Start();
            }
            else
            {
                //Invalid input
                throw new InvalidOperationException(
                    $"The keep alive period should be larger than 15 ms. {nameof(keepAlivePeriod)}: {keepAlivePeriod.TotalMilliseconds}");
            }

            // Set after Start, which restarts the countdown with the chosen period. For a zero
            // period it stores int.MaxValue while the timer stays stopped.
            keepAliveTimer.Interval = this.keepAlivePeriod.TotalMilliseconds;
        }
        else
        {
            logger?.Warn("Stop sending keep alive messages, reason disposed");
        }

        return Task.CompletedTask;
    }

    private async Task SendAsync(byte[] gattAdaptationData)
    {
        if (!disposed)
        {
            // Setting the interval restarts the countdown of a running timer. A keep-alive
            // therefore goes out only after a full keepAlivePeriod with no other write on this
            // channel.
            keepAliveTimer.Interval = keepAlivePeriod.TotalMilliseconds;
            await characteristicWriter.WriteGattCharacteristicWithoutResponseAsync(@"BA50125D-0806-42AB-8BF1-22E0B954A8FA",
                    UtlServiceCharacteristic.Inputs[activeChannel],
                    gattAdaptationData)
                .ConfigureAwait(false);
            // Any completed write shows the link works, so the keep-alive failure count starts
            // over.
            numberOfFailedKeepAliveMessages = 0;
        }
        else
        {
            logger?.Warn(
                $"Failed to send data 0x{BitConverter.ToString(gattAdaptationData).Replace(@"-", @", 0x")} on channel {activeChannel}, reason disposed.");
        }
    }

    /// <summary>
    /// An async void handler has no caller to observe an exception, so all failures are caught and
    /// logged here. Five in a row stop the timer. Only SetKeepAlivePeriodAsync with a non-zero
    /// period starts it again.
    /// </summary>
    private async void KeepAliveTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        using (logger?.SetScopedContext(new LoggingScope(@"KeepAliveTimer_Elapsed", logger?.GetScope()?.Port)))
        {
            try
            {
                await SendKeepAliveAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                numberOfFailedKeepAliveMessages++;
                if (numberOfFailedKeepAliveMessages == 5)
                {
                    keepAliveTimer?.Stop();
                }

                logger?.Error(
                    $@"OutgoingGattPduMessageHandler -> Keep alive message was triggered by timer but not sent due to error. Number of failed keep alive messages: {numberOfFailedKeepAliveMessages}. Keep alive timer enabled: {keepAliveTimer?.Enabled}",
                    ex);
            }
        }
    }

    private async Task SendKeepAliveAsync()
    {
        var writeDataLockedByThis = false;
        try
        {
            Interlocked.Increment(ref jobActive);
            // Uses a zero timeout, so when another write or keep-alive holds the lock this tick is
            // skipped rather than queued. That other write resets the countdown anyway.
            var blnEnter = await writeDataLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false);
            if (!blnEnter)
            {
                //Another instance is already executing this method.
                return;
            }

            writeDataLockedByThis = true;

            // Only the internal token is checked, so a keep-alive that gets the lock after Dispose
            // has begun is not written.
            if (internalToken.IsCancellationRequested)
            {
                logger?.Debug(() => @"SendKeepAliveAsync as canceled due to disposing");
                return;
            }

            //TLV_KEEP_ALIVE is type 1, length x (specified length is not used)
            var keepAliveMessage = new byte[] {0x01, 0x00};

            var gattAdaptationData = UtlGattAdaptationPart.CreateDataRequest(
                gattAdaptationSequencer.GetAndIncrement(),
                GalControlPdu,
                keepAliveMessage);
            logger?.Debug(
                () =>
                    $@"Writing data on input characteristic for channel {activeChannel}. Request Data -> 0x{BitConverter.ToString(gattAdaptationData).Replace(@"-", @", 0x")}");
            await SendAsync(gattAdaptationData).ConfigureAwait(false);
        }
        finally
        {
            if (writeDataLockedByThis)
            {
                TryReleaseWriteDataLock();
            }

            Interlocked.Decrement(ref jobActive);
        }
    }

    private void TryReleaseWriteDataLock()
    {
        try
        {
            // The null check covers calls after Dispose has replaced the lock with null. A release
            // on a disposed semaphore is logged instead of thrown.
            writeDataLock?.Release();
        }
        catch (ObjectDisposedException e)
        {
            logger?.Warn(
                $@"OutgoingGattPduMessageHandler -> SendDataPduAsync was called but not sent due to object disposed",
                e);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Cancels the internal token so pending waits end, then polls jobActive every 100 ms. If
        // sends are still active after one minute it throws TimeoutException. The lock and timer
        // are then left undisposed and disposed stays false, so a later Dispose runs the wait
        // again.
        var deadlockTimout = TimeSpan.FromMinutes(1);
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            lock (disposeLock)
            {
                //Stop keep alive timer
                keepAliveTimer?.Stop();

                if (writeDataLock != null)
                {
                    internalTokenSource.Cancel();
                    var numberOfActiveJobs = Interlocked.Read(ref jobActive);
                    var stopwatch = Stopwatch.StartNew();
                    while (numberOfActiveJobs > 0)
                    {
                        if (stopwatch.ElapsedMilliseconds > deadlockTimout.TotalMilliseconds)
                        {
                            var e =
                                $@"Failed to dispose {nameof(writeDataLock)} within the specified timeout period of {deadlockTimout.TotalMilliseconds} ms";
                            logger?.Warn(e);
                            throw new TimeoutException(e);
                        }

                        Thread.Sleep(100);

                        numberOfActiveJobs = Interlocked.Read(ref jobActive);

                        //Wait first, then check.           
                    }

                    // Disposed only once the poll sees jobActive at zero.
                    writeDataLock.Dispose();
                    writeDataLock = null;
                    logger?.Debug(
                        () =>
                            $@"Disposing {nameof(writeDataLock)} takes {stopwatch.ElapsedMilliseconds} ms");
                }
            }

            //Dispose of the keep alive timer
            keepAliveTimer?.Dispose();
            // Set to null so the keepAliveTimer?. calls in a late elapsed handler do nothing.
            keepAliveTimer = null;

            internalTokenSource.Dispose();
        }

        // Reached on both paths. With disposing false nothing is released and only the flag is
        // set.
        disposed = true;
    }
}
