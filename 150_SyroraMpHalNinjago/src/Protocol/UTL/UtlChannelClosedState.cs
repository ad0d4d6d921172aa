/*
 * Opens a UTL channel over GATT by choosing a channel from the last known status list and writing
 * an open request. It retries with a randomized exponential backoff until a write succeeds or the
 * retry budget runs out. OpenChannelAsync stores the medium, connection and status list, makes the
 * first attempt directly, then waits on a completion source that later attempts settle; those
 * attempts start from the delay timer or from a status notification. A semaphore taken without
 * waiting lets only one attempt run, and the others return at once. A successful attempt leaves
 * the chosen channel in ActiveChannel, and Dispose cancels a pending open.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using Syrora.MpHal.HearingInstrumentCore;
    using Syrora.MpHal.MediumService;

    internal sealed class UtlChannelClosedState : UtlChannelState
    {
        /// <summary>
        /// Single-slot lock taken with a zero wait in OpenWithExponentialBackoffAsync, so timer
        /// ticks and status notifications never queue up behind a running attempt.
        /// </summary>
        private readonly SemaphoreSlim openChannelLock = new SemaphoreSlim(1);
        private readonly ICharacteristicWriter characteristicWriter;
        private readonly IGattAdaptationSequencer gattAdaptationSequencer;

        /// <summary>
        /// Attempts still allowed for the current open. Each OpenChannelAsync resets it from
        /// OpenChannelRetryCount, each completed attempt decrements it, and it is also the backoff
        /// exponent.
        /// </summary>
        private int numberOfOpenChannelRetries;
        /// <summary>
        /// One-shot timer (AutoReset false): each failed attempt arms it once, and its Elapsed
        /// handler starts the next attempt.
        /// </summary>
        private readonly System.Timers.Timer exponentialDelayTimer;
        /// <summary>
        /// Settled once per open: with the response on success or when retries run out, or with an
        /// exception. While it is null or completed, further attempts return without writing.
        /// </summary>
        private TaskCompletionSource<AttResponse> openChannelTaskCompletion;
        private IGattMedium gattMedium;
        private string connectionId;
        private string port;
        private readonly CancellationTokenSource cancellationTokenSource;
        private IEnumerable<UtlChannelStatus> lastKnownChannelStatus;
        private bool disposed;

        public UtlChannelClosedState(
            ICharacteristicWriter characteristicWriter,
            IGattAdaptationSequencer gattAdaptationSequencer,
            IUtlServiceConfigurationProvider utlServiceConfigurationProvider)
            : base(utlServiceConfigurationProvider)
        {
            this.characteristicWriter = characteristicWriter;
            this.gattAdaptationSequencer = gattAdaptationSequencer;
            this.exponentialDelayTimer = new System.Timers.Timer { AutoReset = false };
            this.exponentialDelayTimer.Elapsed += this.Timer_Elapsed;
            this.cancellationTokenSource = new CancellationTokenSource();
        }

        public override async Task OpenChannelAsync(
            IGattMedium gattMedium,
            string connectionId,
            string port,
            IEnumerable<UtlChannelStatus> lastKnownChannelStatus)
        {
            // These fields are set before the first attempt because the timer and
            // status-notification paths read them later without parameters.
            this.lastKnownChannelStatus = lastKnownChannelStatus;

            // Example: with OpenChannelRetryCount 3, attempts leave 2, 1 and 0, so at most three
            // attempts run. With 0, the first attempt drops it to -1 and still completes, so one
            // attempt always runs.
            this.numberOfOpenChannelRetries = this.UtlServiceConfigurationProvider.OpenChannelRetryCount;
            // Continuations run asynchronously so code awaiting the result does not run inline
            // inside TrySetResult, which is called while the open lock is still held.
            this.openChannelTaskCompletion = new TaskCompletionSource<AttResponse>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            this.gattMedium = gattMedium;
            this.connectionId = connectionId;
            this.port = port;

            // Makes the first attempt. A failure here only arms the timer, so the real outcome is
            // read from the completion source below.
            await this.OpenWithExponentialBackoffAsync().ConfigureAwait(false);

            AttResponse response = await this.openChannelTaskCompletion.Task.ConfigureAwait(false);
            // A response from the last retry can still be a failure, so it is passed to
            // VerifyResponse rather than treated as a success.
            this.VerifyResponse(response);
        }

        protected override Task HandleStatusNotificationAsync(ByteBuffer statusNotification)
        {
            // Notifications of any length other than 6 are logged and dropped. The content of an
            // accepted one is not parsed; it only triggers another attempt with the stored status
            // list.
            if (statusNotification.Remaining != 6)
            {
                this.Logger?.Debug(
                    () =>
                        $"The length of the status notification is not as expected. "
                        + $"Expected length: {6}, "
                        + $"length of notification: {statusNotification.Remaining}");
                return Task.CompletedTask;
            }

            return this.OpenWithExponentialBackoffAsync();
        }

        private async Task OpenWithExponentialBackoffAsync()
        {
            bool lockAcquired = false;
            try
            {
                // Immediately try to acquire the lock (no wait time)
                lockAcquired = await this.openChannelLock.WaitAsync(
                                    TimeSpan.Zero,
                                    this.cancellationTokenSource.Token)
                                    .ConfigureAwait(false);

                // Besides losing the lock race, an attempt is skipped when OpenChannelAsync has
                // not run yet or its result is already set, so a notification outside a pending
                // open does nothing.
                if (!lockAcquired || this.openChannelTaskCompletion?.Task == null || this.openChannelTaskCompletion.Task.IsCompleted)
                {
                    this.Logger?.Debug(
                        () =>
                            $"Will not try to open channel. Possible other thread is trying to open a channel. "
                            + $"Lock taken: {lockAcquired}, Task status: {this.openChannelTaskCompletion?.Task?.Status}");
                    return;
                }

                AttResponse attOpenResponse = await this.TryOpenChannelAsync().ConfigureAwait(false);
                // Null means the status list held no Open or Closed entry. The open then fails at
                // once without using up a retry.
                if (attOpenResponse == null)
                {
                    this.openChannelTaskCompletion.TrySetException(
                        new InvalidOperationException("No open or closed UTL channel is available to open."));
                    return;
                }

                this.numberOfOpenChannelRetries--;

                // Trace: with 3 retries left, a failed write leaves 2 and arms the timer. A
                // success is delivered whatever the count.
                if (attOpenResponse.IsSuccess || this.numberOfOpenChannelRetries <= 0)
                {
                    this.openChannelTaskCompletion.TrySetResult(attOpenResponse);
                }
                else
                {
                    this.StartExponentialBackoffDelay();
                }
            }
            finally
            {
                if (lockAcquired)
                {
                    // After Dispose the semaphore has been disposed, so it is not released here.
                    if (this.disposed)
                    {
                        this.Logger?.Warn(
                            () =>
                                $"The {nameof(UtlChannelClosedState)} was disposed "
                                + $"before the open channel "
                                + $"lock was released.");
                    }
                    else
                    {
                        this.openChannelLock.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Timer callback. As an async void handler nothing can observe its exceptions, so they are
        /// logged and forwarded to the completion source, which makes the awaiting OpenChannelAsync
        /// fail.
        /// </summary>
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                await this.OpenWithExponentialBackoffAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.Logger?.Debug(
                    () => "UtlGattChannel - OpenWithExponentialBackoffAsync - Failed. " + exception.Message);
                this.openChannelTaskCompletion.TrySetException(exception);
            }
        }

        private void StartExponentialBackoffDelay()
        {
            // Exponential backoff calculation with max delay limit and generating randomness between 0ms to 100ms
            const int initialDelayMilliseconds = 50;
            const int baseDelayMilliseconds = 10;
            const int exponentialBase = 2;

            // Delay = min(50 + 10 * 2^retriesLeft, OpenChannelBackOffMax) plus a random offset.
            // Example: 3 retries left gives 50 + 80 = 130 ms before the cap; because retriesLeft
            // falls with each attempt, later waits are shorter.
            double calculatedDelay =
                Math.Min(
                    initialDelayMilliseconds
                    + (baseDelayMilliseconds
                       * Math.Pow(
                           exponentialBase,
                           this.numberOfOpenChannelRetries)),
                    this.UtlServiceConfigurationProvider.OpenChannelBackOffMax.TotalMilliseconds)
                + HearingInstrumentCore.Randomizer.GenerateRandomNumber(0, 100);

            this.exponentialDelayTimer.Interval = calculatedDelay;
            this.exponentialDelayTimer.Start();
        }

        /// <summary>
        /// Walks the stored status list, where an entry's index is its channel number, and tries
        /// closed channels in random order before open ones in random order. Returns the first
        /// successful response, otherwise the last failed one, or null when no entry is Open or
        /// Closed.
        /// </summary>
        private async Task<AttResponse> TryOpenChannelAsync()
        {
            AttResponse attOpenResponse = null;

            var closedChannelNumbers = new List<int>();
            var openChannelNumbers = new List<int>();

            for (int i = 0; i < this.lastKnownChannelStatus.Count(); i++)
            {
                UtlChannelStatus status = this.lastKnownChannelStatus.ElementAt(i);

                switch (status)
                {
                    case UtlChannelStatus.Open:
                        openChannelNumbers.Add(i);
                        break;

                    case UtlChannelStatus.Closed:
                        closedChannelNumbers.Add(i);
                        break;

                    case UtlChannelStatus.None:
                    case UtlChannelStatus.Rfu:
                    // None, Rfu and unknown values are never tried.
                    default:
                        this.Logger?.Warn(
                            () => $"Encountered unexpected channel status {status}.");
                        break;
                }
            }

            // shuffle order of closed and open channel numbers
            IEnumerable<int> channelsToTry = this.Randomize(closedChannelNumbers).Concat(this.Randomize(openChannelNumbers));

            foreach (int channelNumber in channelsToTry)
            {
                await this.gattMedium.EnableNotificationAsync(
                    this.connectionId,
                    this.port,
                    "BA50125D-0806-42AB-8BF1-22E0B954A8FA",
                    UtlServiceCharacteristic.Outputs[channelNumber]).ConfigureAwait(false);

                byte[] openRequest = UtlGattAdaptationPart.CreateOpenRequest(
                    (uint)channelNumber,
                    (uint)this.UtlServiceConfigurationProvider.MaxClientCredits,
                    this.gattAdaptationSequencer.InitialSequenceNumber,
                    this.UtlServiceConfigurationProvider.GattEndpoint);

                this.Logger?.Debug(
                    () => "Open Channel Request Data -> 0x"
                          + BitConverter.ToString(openRequest).Replace("-", ", 0x"));

                attOpenResponse = await this.characteristicWriter.WriteGattCharacteristicAsync(
                    "BA50125D-0806-42AB-8BF1-22E0B954A8FA",
                    "43C8465E-BA80-451D-8098-57716B4FDBE5",
                    openRequest).ConfigureAwait(false);

                if (attOpenResponse.IsSuccess)
                {
                    // ActiveChannel is set only on success; a failed channel falls through to the
                    // next one in the list.
                    this.ActiveChannel = channelNumber;
                    this.Logger?.Debug(
                        () => $"UTL Channel #{channelNumber} is opened");
                    return attOpenResponse;
                }

                byte statusCode = attOpenResponse.StatusCode;
                this.Logger?.Warn(
                    () => $"Failed to open UTL Channel #{channelNumber} with ATT status code: {statusCode}");
            }

            return attOpenResponse;
        }

        private IEnumerable<T> Randomize<T>(IEnumerable<T> source)
        {
            // Sorting by a fresh random key per element shuffles the sequence. The query is
            // deferred and is enumerated once, by the foreach in TryOpenChannelAsync.
            return source.OrderBy(_ => Randomizer.GenerateRandomNumber());
        }

        public override void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A repeat call does nothing because of the disposed flag. The timer is stopped first so
        /// no new attempt starts. The pending open is cancelled so OpenChannelAsync ends with a
        /// cancelled task, and the token is cancelled so a waiting lock call ends.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.exponentialDelayTimer?.Stop();
                this.openChannelTaskCompletion?.TrySetCanceled();
                try
                {
                    this.cancellationTokenSource?.Cancel();
                }
                catch
                {
                    // Ignore cancellation exceptions during disposal
                }

                // Waits up to one second for a running attempt to release the lock before the
                // semaphore is disposed.
                this.openChannelLock?.Wait(TimeSpan.FromSeconds(1));
                this.openChannelLock?.Dispose();
                this.cancellationTokenSource?.Dispose();
                this.exponentialDelayTimer?.Dispose();
            }

            this.disposed = true;
        }
    }
}
