/*
 * Drives one UTL channel over a GATT connection, identified by a connection ID and port, through a
 * replaceable state object that is either closed or open. Open, close, the close after a
 * disconnect, and each incoming notification all take the same single-slot semaphore, and each
 * waits at most the supervision timeout for it. Notifications from the medium are filtered by
 * connection, port and service, then queued into an ActionBlock so they are handled one at a time
 * under that lock. Sending, authentication and keep-alive calls go to whichever state is current,
 * and the states write characteristics back through this object.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Threading.Tasks.Dataflow;
    using MpHal.MediumService;
    using ErrorId = Syrora.MpHal.Ninjago.ErrorId;
    using Syrora.MpHal.LoggingInterface;

    /// <summary>
    /// Represents a utility GATT channel.
    /// </summary>
    internal sealed class UtlGattChannel : IUtlGattChannel, IDisposable, ICharacteristicWriter
    {
        /// <summary>
        /// Serializes state changes and notification handling. Every acquisition waits up to the
        /// supervision timeout and uses the shared cancellation token. A timeout throws
        /// InvalidOperationException, except for a late status notification in
        /// HandleNotificationReceived.
        /// </summary>
        private readonly SemaphoreSlim controlThreadLock = new(1);
        /// <summary>
        /// A fresh store is built each time the channel moves to open, so credits never carry over
        /// from an earlier open.
        /// </summary>
        private IBluetoothLECreditStore bleCreditStore;

        private readonly IGattMedium gattMedium;
        private readonly string connectionId;
        private readonly string port;

        /// <summary>
        /// Not readonly because closing swaps in a new sequencer, which the next closed state and
        /// open state receive.
        /// </summary>
        private IGattAdaptationSequencer gattAdaptationSequencer;
        private readonly IUtlServiceConfigurationProvider configurationProvider;
        private readonly TimeSpan supervisionTimeout;

        /// <summary>
        /// Holds each notification together with the logging scope captured when the event fired,
        /// and feeds them to HandleNotificationReceived one at a time. It is rebuilt on open once
        /// it has completed.
        /// </summary>
        private ActionBlock<(CharacteristicValueChangedEventArgs input, LoggingScope scope)> receiveNotificationAction;
        /// <summary>
        /// Cancelled on Dispose, which ends any semaphore wait still pending.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;

        private bool isAuthenticated;
        private bool disposed;
        /// <summary>
        /// Holds the last period requested. ChangeStateToOpenAsync applies it to each new open
        /// state, so a value set while closed still takes effect.
        /// </summary>
        private TimeSpan keepAlivePeriod;
        private readonly ILogger logger;
        /// <summary>
        /// Set on open and cleared on close. Disconnects and notification-handling failures are
        /// reported to it while it is set.
        /// </summary>
        private IUtlPduReceiver<byte[]> utlPduReceiver;

        /// <summary>
        /// Initializes a new instance of the <see cref="UtlGattChannel"/> class.
        /// </summary>
        /// <param name="gattMedium">The GATT medium.</param>
        /// <param name="connectionId">The connection ID.</param>
        /// <param name="port">The Port.</param>
        /// <param name="gattAdaptationSequencer">The gatt adaptation sequencer.</param>
        /// <param name="supervisionTimeout">The Ping Timeout.</param>
        /// <param name="configurationProvider">The configuration provider.</param>
        public UtlGattChannel(
            IGattMedium gattMedium,
            string connectionId,
            string port,
            IGattAdaptationSequencer gattAdaptationSequencer,
            TimeSpan supervisionTimeout,
            IUtlServiceConfigurationProvider configurationProvider)
        {
            this.gattMedium = gattMedium;
            this.connectionId = connectionId;
            this.port = port;
            this.gattAdaptationSequencer = gattAdaptationSequencer;
            this.supervisionTimeout = supervisionTimeout;

            this.cancellationTokenSource = new CancellationTokenSource();
            this.configurationProvider = configurationProvider;
            // A channel always starts closed, and this state performs the open exchange later.
            this.State = new UtlChannelClosedState(this, gattAdaptationSequencer, configurationProvider);
            // The provider instance may be null, so every logging call uses null-conditional
            // access.
            this.logger = LoggerProvider.Instance?.GetLogger<UtlGattChannel>();
        }

        /// <inheritdoc/>
        public int ActiveChannel => this.State.ActiveChannel;

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">Thrown when the semaphore is not released within the configured timeout.</exception>
        public bool ChannelOpened
        {
            get
            {
                var lockAcquired = false;
                try
                {
                    // Even a read of the state takes the lock, so it never sees a transition half
                    // done; the read can block for up to the supervision timeout.
                    lockAcquired = this.controlThreadLock.Wait(this.supervisionTimeout, this.cancellationTokenSource.Token);
                    if (!lockAcquired)
                    {
                        throw new InvalidOperationException($"The semaphore {nameof(this.controlThreadLock)} was not released within {this.supervisionTimeout.TotalMilliseconds} ms");
                    }

                    return this.State is UtlChannelOpenState;
                }
                finally
                {
                    // Release only what was acquired. The semaphore has no maximum count, so an
                    // extra release would let two callers hold it at once.
                    if (lockAcquired)
                    {
                        this.controlThreadLock.Release();
                    }
                }
            }
        }

        private UtlChannelState State { get; set; }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">Thrown when the semaphore is not released within the configured timeout.</exception>
        public async Task OpenChannelAsync(IUtlPduReceiver<byte[]> utlPduReceiver, IEnumerable<int> allAvailableChannels, IEnumerable<UtlChannelStatus> lastKnownChannelStatus)
        {
            var semaphoreReleased = await this.controlThreadLock.WaitAsync(this.supervisionTimeout, this.cancellationTokenSource.Token).ConfigureAwait(false);
            if (!semaphoreReleased)
            {
                throw new InvalidOperationException($"Attempt to open channel failed: The semaphore {nameof(this.controlThreadLock)} was not released within {this.supervisionTimeout.TotalMilliseconds} ms");
            }

            try
            {
                // A second open on an already open channel returns without doing anything.
                if (this.State is UtlChannelOpenState)
                {
                    return;
                }

                // A new action block is built only when none is usable. Events are subscribed on
                // every open after removing any earlier subscription, so handlers never double,
                // and the cached authentication result is dropped.
                this.isAuthenticated = false;
                if (this.receiveNotificationAction == null || this.receiveNotificationAction.Completion.IsCompleted)
                {
                    this.receiveNotificationAction = new ActionBlock<(CharacteristicValueChangedEventArgs input, LoggingScope scope)>(this.HandleNotificationReceived);
                }

                this.gattMedium.CharacteristicValueChanged -= this.OnNotificationReceived;
                this.gattMedium.ConnectionStateChanged -= this.OnConnectionStateChanged;
                this.gattMedium.CharacteristicValueChanged += this.OnNotificationReceived;
                this.gattMedium.ConnectionStateChanged += this.OnConnectionStateChanged;

                // Notifications on the control characteristic are enabled before the closed state
                // runs the open exchange. Notifications that arrive while this method holds the
                // lock wait in the action block for up to the supervision timeout.
                await this.gattMedium.UpdateBondingAsync(this.connectionId, this.port, BondingOption.None).ConfigureAwait(false);
                await this.gattMedium.EnableNotificationAsync(this.connectionId, this.port, UtlServiceCharacteristic.Service, UtlServiceCharacteristic.Control).ConfigureAwait(false);

                // The closed state opens a channel using the last known status.
                // ChangeStateToOpenAsync then reads ActiveChannel from this closed state when it
                // builds the open state.
                await this.State.OpenChannelAsync(this.gattMedium, this.connectionId, this.port, lastKnownChannelStatus).ConfigureAwait(false);
                await this.ChangeStateToOpenAsync(utlPduReceiver).ConfigureAwait(false);
            }
            catch
            {
                // A failure removes the subscriptions, stops the action block and leaves the
                // closed state in place before rethrowing. The next open builds a new block once
                // this one has finished.
                this.gattMedium.CharacteristicValueChanged -= this.OnNotificationReceived;
                this.gattMedium.ConnectionStateChanged -= this.OnConnectionStateChanged;
                this.receiveNotificationAction?.Complete();
                throw;
            }
            finally
            {
                this.controlThreadLock.Release();
            }
        }

        private void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // Only a disconnect of this channel's own connection and port counts; events for other
            // connections on the same medium are ignored.
            if (this.port == e.Port && this.connectionId == e.ConnectionId && e.ConnectionState == ConnectionState.Disconnected)
            {
                var ninjagoException = new NinjagoException(ErrorId.InstrumentCommunicationLost, false, "The link to the instrument was terminated. This could be caused by instrument reset or instrument placed in charger.");
                // The receiver is told synchronously, before the state change that clears it.
                this.utlPduReceiver?.ErrorOccurred(ninjagoException);

                // The close runs on a worker task, so the medium's event callback returns without
                // waiting for the lock.
                _ = Task.Run(async () =>
                     {
                         var controlThreadLockAcquired = false;
                         try
                         {
                             controlThreadLockAcquired = await this.controlThreadLock.WaitAsync(this.supervisionTimeout, this.cancellationTokenSource.Token).ConfigureAwait(false);
                             if (!controlThreadLockAcquired)
                             {
                                 throw new InvalidOperationException($"Attempt to ChangeStateToClosed failed because the semaphore {nameof(this.controlThreadLock)} was not released within {this.supervisionTimeout.TotalMilliseconds} ms.");
                             }

                             this.ChangeStateToClosed();
                         }
                         finally
                         {
                             if (controlThreadLockAcquired)
                             {
                                 this.controlThreadLock.Release();
                             }
                         }
                     });
            }
        }

        /// <inheritdoc/>
        public async Task CloseChannelAsync()
        {
            // Returns at once when the channel is not open; this check takes and releases the lock
            // on its own.
            if (!this.ChannelOpened)
            {
                return;
            }

            if (this.receiveNotificationAction != null)
            {
                // The queue is drained before the lock is taken. A queued notification waits for
                // the same lock, so awaiting completion while holding it would stall until the
                // supervision timeout.
                this.receiveNotificationAction.Complete();
                await this.receiveNotificationAction.Completion.ConfigureAwait(false);
            }

            var semaphoreReleased = await this.controlThreadLock.WaitAsync(this.supervisionTimeout, this.cancellationTokenSource.Token).ConfigureAwait(false);
            if (!semaphoreReleased)
            {
                throw new InvalidOperationException($"Attempt to close channel failed: The semaphore {nameof(this.controlThreadLock)} was not released within {this.supervisionTimeout.TotalMilliseconds} ms.");
            }

            try
            {
                // ActiveChannel indexes the table of output characteristics. Notifications for
                // that output and for the control characteristic are disabled before the state
                // sends its close.
                var characteristicsUid = UtlServiceCharacteristic.Outputs[this.ActiveChannel];
                await this.gattMedium.DisableNotificationAsync(this.connectionId, this.port, UtlServiceCharacteristic.Service, characteristicsUid).ConfigureAwait(false);
                await this.gattMedium.DisableNotificationAsync(this.connectionId, this.port, UtlServiceCharacteristic.Service, UtlServiceCharacteristic.Control).ConfigureAwait(false);
                await this.State.CloseChannelAsync(UtlClientReasonToClose.Normal).ConfigureAwait(false);
                this.ChangeStateToClosed();
            }
            catch
            {
                // Even a failed close leaves the channel in the closed state before the exception
                // is rethrown.
                this.ChangeStateToClosed();
                throw;
            }
            finally
            {
                this.controlThreadLock.Release();
            }
        }

        /// <inheritdoc/>
        public Task SendUtlMessageAsync(byte[] data) => this.State.SendUtlMessageAsync(data);

        /// <inheritdoc/>
        public async Task<bool> AuthenticateChannelAsync()
        {
            // Only success is cached, so a false result is retried on the next call. The flag
            // clears whenever OpenChannelAsync opens the channel.
            if (this.isAuthenticated)
            {
                return true;
            }

            var isAuthenticated = await this.State.AuthenticateAsync().ConfigureAwait(false);
            this.isAuthenticated = isAuthenticated;
            return this.isAuthenticated;
        }

        /// <inheritdoc/>
        public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
        {
            // Stored before delegating, so the period carries over to the next open state even
            // when the current state is closed.
            this.keepAlivePeriod = keepAlivePeriod;
            return this.State.SetKeepAlivePeriodAsync(keepAlivePeriod);
        }

        private async Task HandleNotificationReceived((CharacteristicValueChangedEventArgs input, LoggingScope scope) inputTuple)
        {
            var (input, loggingScope) = inputTuple;
            using (this.logger?.SetScopedContext(loggingScope))
            {
                var semaphoreReleased = false;
                try
                {
                    // While OpenChannelAsync or CloseChannelAsync holds the lock, this wait can
                    // last the full supervision timeout.
                    semaphoreReleased = await this.controlThreadLock.WaitAsync(this.supervisionTimeout, this.cancellationTokenSource.Token).ConfigureAwait(false);
                    if (!semaphoreReleased)
                    {
                        // Check if Late Status Open Notification. It is possible the Broadcast Status is received as a result of reading the Current Status when the channel is opened, which explains why this Broadcast Status Notification arrives late.
                        if (input.CharacteristicUid == UtlServiceCharacteristic.Control)
                        {
                            // A seven-byte status notification has its opcode at index 0 and one
                            // status byte per channel from index 3 on. For example, 0x40 at index
                            // 5 is logged as channel 2, and the notification is dropped without
                            // any error.
                            if (input.Value?.Length == 7 && input.Value[0] == UtlGattControlCharacteristicOperationCode.StatusNotification)
                            {
                                int firstUtlChannelStatusIndex = 3;
                                byte ClosedNotification = 0x40;
                                for (int i = firstUtlChannelStatusIndex; i < input.Value.Length; i++)
                                {
                                    if (input.Value[i] == ClosedNotification)
                                    {
                                        // Renders the payload as comma-separated hex bytes for the
                                        // warning.
                                        var byteString = BitConverter.ToString(input.Value.ToArray()).Replace("-", ", 0x");
                                        logger?.Warn($"Port {port}. UTL Status Broadcast Notfication is received late while channel {i - firstUtlChannelStatusIndex} gets pened : {byteString}");
                                        return;
                                    }
                                }
                            }
                        }

                        // Any other notification that cannot get the lock counts as a
                        // communication failure and is reported in the catch below.
                        throw new InvalidOperationException($"Can't handle notification: The semaphore {nameof(this.controlThreadLock)} was not released within {this.supervisionTimeout.TotalMilliseconds} ms.");
                    }

                    // Control notifications go to the state's control handler. An output
                    // notification counts only when it comes from the active channel's
                    // characteristic, compared ignoring case; any other characteristic is dropped
                    // silently.
                    if (input.CharacteristicUid == UtlServiceCharacteristic.Control)
                    {
                        await this.State.HandleControlNotification(input.Value).ConfigureAwait(false);
                    }
                    else if (UtlServiceCharacteristic.Outputs[this.ActiveChannel].Equals(input.CharacteristicUid, StringComparison.OrdinalIgnoreCase))
                    {
                        await this.State.HandleMessageNotificationAsync(input.Value).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    // Every handler error is reported to the receiver. When the lock is held, the
                    // channel is also closed, which clears the receiver.
                    var ninjagoException = new NinjagoException(ErrorId.InstrumentCommunicationFailed, false, e.Message, e);
                    this.utlPduReceiver?.ErrorOccurred(ninjagoException);
                    logger?.Error($"CommunicationError occurred in event handler {nameof(this.HandleNotificationReceived)}", e);
                    if (semaphoreReleased)
                    {
                        this.ChangeStateToClosed();
                    }
                }
                finally
                {
                    if (semaphoreReleased)
                    {
                        this.controlThreadLock.Release();
                    }
                }
            }
        }

        private void OnNotificationReceived(object sender, CharacteristicValueChangedEventArgs notificationReceivedEventArgs)
        {
            // The medium may serve other connections and services, so only events matching all
            // three keys are queued.
            if (this.connectionId != notificationReceivedEventArgs.ConnectionId ||
                this.port != notificationReceivedEventArgs.Port ||
                notificationReceivedEventArgs.ServiceUid != UtlServiceCharacteristic.Service)
            {
                return;
            }

            // Post returns false once the block has been completed, for example during close or
            // after a failed open. The notification is then only logged at debug level.
            if (!this.receiveNotificationAction.Post((notificationReceivedEventArgs, logger?.GetScope())))
            {
                logger?.Debug(() => $"Notification received can't be processed. Action block completion status: {this.receiveNotificationAction.Completion.Status}. Action block Input count: {this.receiveNotificationAction.InputCount}");
            }
        }

        /// <summary>
        /// Every caller holds the lock. This method unsubscribes from the medium, drops the
        /// receiver, builds a new sequencer and a new closed state, and disposes the old state only
        /// after the replacement is assigned.
        /// </summary>
        private void ChangeStateToClosed()
        {
            this.logger?.Debug(() => $"Change UTL Channel {this.ActiveChannel} state to Closed");
            this.gattMedium.CharacteristicValueChanged -= this.OnNotificationReceived;
            this.gattMedium.ConnectionStateChanged -= this.OnConnectionStateChanged;
            this.utlPduReceiver = null;
            var previousState = this.State;
            this.gattAdaptationSequencer = new GattAdaptationSequencer();
            this.State = new UtlChannelClosedState(this, this.gattAdaptationSequencer, this.configurationProvider);
            previousState.Dispose();
        }

        /// <summary>
        /// Runs at the end of OpenChannelAsync under the lock. The open state receives a new credit
        /// store, the current sequencer, the channel index picked by the closed state, a new
        /// challenge authenticator and the receiver. The old state is disposed after the swap, and
        /// then the stored keep-alive period is applied.
        /// </summary>
        private Task ChangeStateToOpenAsync(IUtlPduReceiver<byte[]> utlPduReceiver)
        {
            this.logger?.Debug(() => $"Change UTL Channel {this.ActiveChannel} state to Open");
            this.utlPduReceiver = utlPduReceiver;
            this.bleCreditStore = new BluetoothLECreditStore(this.configurationProvider);
            var previousState = this.State;
            this.State = new UtlChannelOpenState(
                this,
                this.bleCreditStore,
                this.gattAdaptationSequencer,
                this.supervisionTimeout,
                this.ActiveChannel,
                this.configurationProvider,
                new UtlChallengeAuthentication(),
                this.utlPduReceiver);
            previousState.Dispose();
            return this.State.SetKeepAlivePeriodAsync(this.keepAlivePeriod);
        }

        /// <inheritdoc/>
        public Task WriteGattCharacteristicWithoutResponseAsync(
            string serviceUid,
            string characteristicsUid,
            byte[] data) => this.gattMedium.WriteGattCharacteristicWithoutResponseAsync(this.connectionId, this.port, serviceUid, characteristicsUid, data);

        /// <inheritdoc/>
        public Task<AttResponse> WriteGattCharacteristicAsync(
            string serviceUid,
            string characteristicsUid,
            byte[] data) => this.gattMedium.WriteGattCharacteristicAsync(this.connectionId, this.port, serviceUid, characteristicsUid, data);

        /// <inheritdoc/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // A second call does nothing.
            if (!this.disposed && disposing)
            {
                this.gattMedium.CharacteristicValueChanged -= this.OnNotificationReceived;
                this.gattMedium.ConnectionStateChanged -= this.OnConnectionStateChanged;
                this.receiveNotificationAction?.Complete();
                // Cancelling first ends any pending WaitAsync with OperationCanceledException
                // before the token source is disposed.
                this.cancellationTokenSource?.Cancel();
                this.cancellationTokenSource?.Dispose();
                // Gives a current holder of the lock up to one second, then continues either way.
                this.controlThreadLock?.Wait(TimeSpan.FromSeconds(1));
                this.controlThreadLock?.Dispose();
                this.State?.Dispose();
            }

            this.disposed = true;
        }
    }
}
