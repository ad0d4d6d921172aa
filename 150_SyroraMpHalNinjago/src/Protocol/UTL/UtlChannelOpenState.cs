/*
 * Runs an opened UTL channel: data, keep-alive and credit messages go out through an
 * OutgoingGattPduMessageHandler, and close and authentication requests go through an
 * OutgoingGattControlMessageHandler. Each incoming message is checked for length and for a
 * sequence number cycling 0 to 15. It is then handled as a control PDU that adjusts credits, or as
 * a data PDU that spends a client credit, adds its carried credits and reaches the PDU receiver.
 * AuthenticateAsync sends a begin request, waits for client and server challenge notifications,
 * then waits for the result set by the server-challenge path. Notifications for another client id
 * are ignored.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Syrora.MpHal.MediumService;
    using ErrorId = Syrora.MpHal.Ninjago.ErrorId;

    internal sealed class UtlChannelOpenState : UtlChannelState
    {
        /// <summary>
        /// Shared by all outgoing PDU work. CloseChannelAsync and Dispose cancel it and it is never
        /// reset, so work started after a close gets an already-cancelled token.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Result of the handshake: EndAuthenticationAsync sets it true, or the server-challenge
        /// path faults it. AuthenticateAsync returns it.
        /// </summary>
        private readonly TaskCompletionSource<bool> authenticationComplete = new TaskCompletionSource<bool>(
            TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Completed by the matching challenge notification or faulted by the timeout in
        /// WaitForNotificationAsync. These sources are created once per instance, so the handshake
        /// can finish only once per open state.
        /// </summary>
        private readonly TaskCompletionSource<bool> clientChallengeNotificationReceived =
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        private readonly TaskCompletionSource<bool> serverChallengeNotificationReceived =
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        private readonly IBluetoothLECreditStore bleCreditStore;
        private readonly TimeSpan supervisionTimeout;
        /// <summary>
        /// Next sequence number the server must send; it advances after each accepted message and
        /// wraps from 15 to 0.
        /// </summary>
        private uint expectedReceivedSequenceNumber;
        private readonly int clientUid;
        private readonly IUtlChallengeAuthentication challengeAuthentication;
        private readonly OutgoingGattPduMessageHandler outgoingGattPduMessageHandler;
        private readonly OutgoingGattControlMessageHandler outgoingGattControlMessageHandler;
        private readonly IUtlPduReceiver<byte[]> utlPduReceiver;
        private bool disposed;

        public UtlChannelOpenState(
            ICharacteristicWriter characteristicWriter,
            IBluetoothLECreditStore bleCreditStore,
            IGattAdaptationSequencer gattAdaptationSequencer,
            TimeSpan supervisionTimeout,
            int activeChannel,
            IUtlServiceConfigurationProvider utlServiceConfigurationProvider,
            IUtlChallengeAuthentication challengeAuthentication,
            IUtlPduReceiver<byte[]> utlPduReceiver)
            : base(utlServiceConfigurationProvider)
        {
            this.bleCreditStore = bleCreditStore;
            this.supervisionTimeout = supervisionTimeout;

            this.ActiveChannel = activeChannel;
            // Starts from the sequencer's InitialSequenceNumber, the same property
            // UtlChannelClosedState puts into the open request.
            this.expectedReceivedSequenceNumber = gattAdaptationSequencer.InitialSequenceNumber;
            // The process id serves as this client's UID; notifications carrying another 32-bit id
            // are dropped.
            this.clientUid = Environment.ProcessId;
            this.challengeAuthentication = challengeAuthentication;

            this.outgoingGattPduMessageHandler = new OutgoingGattPduMessageHandler(
                activeChannel,
                this.UtlServiceConfigurationProvider,
                bleCreditStore,
                gattAdaptationSequencer,
                characteristicWriter,
                supervisionTimeout);

            this.outgoingGattControlMessageHandler = new OutgoingGattControlMessageHandler(
                characteristicWriter,
                this.challengeAuthentication);

            this.utlPduReceiver = utlPduReceiver;
        }

        public override Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
        {
            return this.outgoingGattPduMessageHandler.SetKeepAlivePeriodAsync(keepAlivePeriod);
        }

        public override Task SendUtlMessageAsync(byte[] data)
        {
            return this.outgoingGattPduMessageHandler.SendDataPduAsync(data, this.cancellationTokenSource.Token);
        }

        public override async Task CloseChannelAsync(UtlClientReasonToClose clientReasonToClose)
        {
            // The token is cancelled before the close request so queued data and credit work stops
            // first.
            await (this.cancellationTokenSource?.CancelAsync()).ConfigureAwait(false);

            AttResponse response = await this.outgoingGattControlMessageHandler
                .SendCloseChannelRequestAsync(clientReasonToClose, this.ActiveChannel).ConfigureAwait(false);
            this.VerifyResponse(response);

            // The logged reason text uses the same status-byte mapping as server close reasons.
            string statusCode = UtlGattAdaptationPart.StatusByteToUtlStatusCode((byte)clientReasonToClose);
            this.Logger?.Debug(
                () => $"Client closes channel number {this.ActiveChannel} with close reason {clientReasonToClose} ({statusCode})");
        }

        /// <summary>
        /// Order matters: the length check, decode, sequence check and increment all happen before
        /// dispatch. As a result control PDUs also consume a sequence number, while only data PDUs
        /// spend a client credit.
        /// </summary>
        public override async Task HandleMessageNotificationAsync(byte[] data)
        {
            await this.ValidateMessageNotificationLengthAsync(data).ConfigureAwait(false);

            UtlGattAdaptationPart gattAdaptationPart = UtlGattAdaptationPart.DecodeMessageNotification(data);

            this.Logger?.Debug(
                () => $"Data received on output characteristic for channel {this.ActiveChannel}: "
                      + "Response Data <- 0x" + BitConverter.ToString(data).Replace("-", ", 0x"));

            this.Logger?.Debug(
                () => $"Payload length {gattAdaptationPart.Payload?.Length}, "
                      + $"credits {gattAdaptationPart.Credits}, "
                      + $"Sequence number {gattAdaptationPart.SequenceNumber}");

            await this.ValidateSequenceNumberAsync(gattAdaptationPart.SequenceNumber).ConfigureAwait(false);
            // Reached only after a match. On a mismatch the channel is closed with
            // SequenceNumberError and the method throws before this line.
            this.IncrementExpectedSequenceNumber();

            if (gattAdaptationPart.IsControlPdu)
            {
                await this.HandleControlPduAsync(gattAdaptationPart).ConfigureAwait(false);
                return;
            }

            // A data PDU that arrives with no client credits left closes the channel with
            // CreditError and throws; its payload is not delivered.
            if (!this.bleCreditStore.TryDecrementAvailableClientCredits())
            {
                await this.CloseChannelAsync(UtlClientReasonToClose.CreditError).ConfigureAwait(false);
                throw new NinjagoException(
                    ErrorId.InstrumentCommunicationFailed,
                    false,
                    $"The instrument can't spend another credit. "
                    + $"Available credits: {this.bleCreditStore.AvailableClientCredits} "
                    + $"on channel {this.ActiveChannel}");
            }

            await this.HandleDataPduAsync(gattAdaptationPart).ConfigureAwait(false);
        }

        /// <summary>
        /// The first payload byte is the operation code. 0x81 adds the next byte to the available
        /// server credits, and 0x83 passes the next byte as the count to DiscardCreditsAsync. Any
        /// other code throws without closing the channel.
        /// </summary>
        private Task HandleControlPduAsync(UtlGattAdaptationPart gattAdaptationPart)
        {
            var buffer = new ByteBuffer((IEnumerable<byte>)gattAdaptationPart.Payload);
            byte operationCode = buffer.GetByte();

            switch (operationCode)
            {
                case 0x81:
                    byte addedCredits = buffer.GetByte();
                    return this.bleCreditStore.AddAvailableServerCredits(addedCredits);

                case 0x83:
                    byte requestedCredits = buffer.GetByte();
                    return this.outgoingGattPduMessageHandler.DiscardCreditsAsync(
                        requestedCredits,
                        this.cancellationTokenSource.Token);

                default:
                    throw new NinjagoException(
                        ErrorId.InstrumentCommunicationFailed,
                        false,
                        $"Unknown Control PDU received, operation code: {operationCode}");
            }
        }

        private async ValueTask HandleDataPduAsync(UtlGattAdaptationPart gattAdaptationPart)
        {
            // Every data PDU adds the credits it carries, even when its payload is empty, so a PDU
            // may only grant credits.
            await this.bleCreditStore.AddAvailableServerCredits((int)gattAdaptationPart.Credits).ConfigureAwait(false);

            if (gattAdaptationPart.Payload?.Length > 0)
            {
                this.utlPduReceiver.PduReceived(gattAdaptationPart.Payload);
            }

            // Credit top-up after delivery. Example: with ClientCreditThreshold 4 and 3 client
            // credits left, a give-credit message is sent; with 4 left, none is.
            if (this.bleCreditStore.AvailableClientCredits < this.UtlServiceConfigurationProvider.ClientCreditThreshold)
            {
                await this.outgoingGattPduMessageHandler.SendGiveCreditAsync(
                    this.cancellationTokenSource.Token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each of the two waits below has its own supervision timeout, so the challenge phase can
        /// take up to twice that long. The final wait has no timeout of its own and ends only when
        /// the server-challenge path settles authenticationComplete. A second call on the same
        /// instance finds both notification sources already complete.
        /// </summary>
        public override async Task<bool> AuthenticateAsync()
        {
            this.Logger?.Debug(
                () => $"Start authentication sequence for channel {this.ActiveChannel}");

            AttResponse response = await this.outgoingGattControlMessageHandler
                .SendBeginAuthenticationAsync(this.ActiveChannel).ConfigureAwait(false);
            this.VerifyResponse(response);

            await this.WaitForNotificationAsync(this.clientChallengeNotificationReceived).ConfigureAwait(false);
            await this.WaitForNotificationAsync(this.serverChallengeNotificationReceived).ConfigureAwait(false);

            return await this.authenticationComplete.Task.ConfigureAwait(false);
        }

        private async Task WaitForNotificationAsync(TaskCompletionSource<bool> notificationTaskCompletion)
        {
            // The timeout starts counting when this wait begins. The registration is disposed on
            // return, so a timeout after completion runs no callback.
            using var authenticationNotificationTimeout = new CancellationTokenSource(this.supervisionTimeout);
            // On timeout TrySetException is called on the completion source; it has no effect if
            // the notification had already completed it at the same moment.
            using var _ = authenticationNotificationTimeout.Token.Register(
                () => notificationTaskCompletion.TrySetException(
                    new NinjagoException(
                        ErrorId.InstrumentTimeout,
                        true,
                        $"{nameof(this.AuthenticateAsync)} Operation did not complete within the "
                        + $"configured timeout {this.supervisionTimeout.TotalMilliseconds} ms")));

            await notificationTaskCompletion.Task.ConfigureAwait(false);
        }

        protected override Task HandleClosingNotificationAsync(ByteBuffer closingNotification)
        {
            // Reads a 4-byte client id. Only the matching client answers, by sending a give-credit
            // message that serves as a keep-alive.
            uint clientIdFromNotification = closingNotification.GetUInt32();
            if (this.clientUid != clientIdFromNotification)
            {
                return Task.CompletedTask;
            }

            this.Logger?.Info("ClosingNotification received - sending keep alive message");

            return this.outgoingGattPduMessageHandler.SendGiveCreditAsync(this.cancellationTokenSource.Token);
        }

        /// <summary>
        /// Reads the client id, then a channel byte, then a status byte. Only a notification for
        /// this client and the active channel throws, turning the server's close into an
        /// InstrumentOperationFailed error; any other is logged and ignored.
        /// </summary>
        protected override void HandleClosedNotification(ByteBuffer closedNotification)
        {
            uint clientIdFromNotification = closedNotification.GetUInt32();
            if (this.clientUid != clientIdFromNotification)
            {
                this.Logger?.Info(
                    () => $"ClosedNotification received - Ignoring - not for this client. "
                          + $"Expected {this.clientUid} got {clientIdFromNotification}");
                return;
            }

            byte channelIdFromNotification = closedNotification.GetByte();
            if (this.ActiveChannel != channelIdFromNotification)
            {
                this.Logger?.Info(
                    () => $"ClosedNotification received - Ignoring - not for this channel. "
                          + $"ActiveChannel is {this.ActiveChannel} got {channelIdFromNotification}");
                return;
            }

            byte closedStatusCode = closedNotification.GetByte();
            string closedReason = this.GetCloseReason(closedStatusCode);
            string errorMessage = "The instrument closed the connection because an error occured. "
                + closedReason + ". ";
            this.Logger?.Debug(errorMessage);

            throw new NinjagoException(ErrorId.InstrumentOperationFailed, false, errorMessage);
        }

        /// <summary>
        /// Layout: a 4-byte client id, one skipped byte, then a hash stored as ServerHash on the
        /// challenge authentication. The notification source is completed before the hash is
        /// stored.
        /// </summary>
        protected override void HandleClientChallengeNotification(ByteBuffer clientChallengeNotification)
        {
            uint clientUIDFromNotification = clientChallengeNotification.GetUInt32();
            if (this.clientUid != clientUIDFromNotification)
            {
                return;
            }

            // SetResult, unlike TrySetResult, throws if a second matching client challenge
            // arrives.
            this.clientChallengeNotificationReceived.SetResult(true);
            clientChallengeNotification.Position += 1;
            this.challengeAuthentication.ServerHash = clientChallengeNotification.GetRemainingBytes();
        }

        /// <summary>
        /// Same layout as the client challenge, with the remaining bytes as the server challenge.
        /// Any exception, including a parsing one, is caught and faults authenticationComplete, so
        /// AuthenticateAsync fails instead of the notification caller.
        /// </summary>
        protected override async Task HandleServerChallengeNotificationAsync(ByteBuffer serverChallengeNotification)
        {
            try
            {
                uint clientUIDFromNotification = serverChallengeNotification.GetUInt32();
                if (this.clientUid != clientUIDFromNotification)
                {
                    return;
                }

                this.serverChallengeNotificationReceived.SetResult(true);
                serverChallengeNotification.Position += 1;
                byte[] serverChallenge = serverChallengeNotification.GetRemainingBytes();

                // A mismatch faults authenticationComplete with a Not authenticated error.
                if (!this.challengeAuthentication.ValidateServerHash(serverChallenge))
                {
                    this.Logger?.Debug(
                        () => $"Authentication sequence failed. "
                              + $"clienthash does not match serverhash "
                              + $"on channel: {this.ActiveChannel} ");

                    if (!this.authenticationComplete.TrySetException(
                            new NinjagoException(
                                ErrorId.Undefined,
                                false,
                                $"Channel {this.ActiveChannel} Not authenticated")))
                    {
                        this.Logger?.Debug(
                            () => $"Attempt to set exception failed. Invalid server Hash "
                                  + $"Authentication Task Status: "
                                  + $"{this.authenticationComplete.Task.Status} ");
                    }
                }

                // An empty challenge ends the handler without sending the end request.
                if (serverChallenge.Length != 0)
                {
                    await this.EndAuthenticationAsync(serverChallenge).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                this.Logger?.Debug(
                    () => $"Authentication sequence failed. Channel: {this.ActiveChannel} ");
                if (!this.authenticationComplete.TrySetException(
                        new NinjagoException(
                            ErrorId.Undefined,
                            false,
                            $"Channel {this.ActiveChannel} Not authenticated",
                            e)))
                {
                    this.Logger?.Debug(
                        () => $"Attempt to set exception failed {e} "
                              + $"Authentication Task Status: "
                              + $"{this.authenticationComplete.Task.Status} ");
                }
            }
        }

        /// <summary>
        /// Combines the stored ClientChallenge with the server challenge into the result hash and
        /// sends it in the end request. Only a verified response sets the result true; any
        /// exception faults authenticationComplete instead.
        /// </summary>
        private async Task EndAuthenticationAsync(byte[] serverChallenge)
        {
            try
            {
                byte[] resultHash = this.challengeAuthentication.CreateHash(
                    this.challengeAuthentication.ClientChallenge,
                    serverChallenge);

                AttResponse response = await this.outgoingGattControlMessageHandler.SendEndAuthenticationAsync(
                    this.ActiveChannel, resultHash).ConfigureAwait(false);
                this.VerifyResponse(response);

                this.authenticationComplete.SetResult(true);
                this.Logger?.Debug(
                    () => $"Authentication sequence completed. "
                          + $"Channel: {this.ActiveChannel} authenticated");
            }
            catch (Exception e)
            {
                this.Logger?.Debug(() => $"Authentication sequence failed. Channel: {this.ActiveChannel} ");
                if (!this.authenticationComplete.TrySetException(e))
                {
                    this.Logger?.Debug(
                        () => $"Attempt to set exception failed {e}. "
                              + $"Authentication Task Status: "
                              + $"{this.authenticationComplete.Task.Status} ");
                }
            }
        }

        /// <summary>
        /// Wraps at 15: for example 14 becomes 15 and 15 becomes 0.
        /// </summary>
        private void IncrementExpectedSequenceNumber()
        {
            this.expectedReceivedSequenceNumber = this.expectedReceivedSequenceNumber != 15
                ? ++this.expectedReceivedSequenceNumber
                : this.expectedReceivedSequenceNumber = 0;
        }

        private async Task ValidateSequenceNumberAsync(uint sequenceNumber)
        {
            if (sequenceNumber != this.expectedReceivedSequenceNumber)
            {
                await this.CloseChannelAsync(UtlClientReasonToClose.SequenceNumberError)
                    .ConfigureAwait(false);
                throw new MediumException(
                    $"The received data package is not in sequence from the previous one"
                    + $" Expected sequence number {this.expectedReceivedSequenceNumber}, "
                    + $"received sequence number {sequenceNumber}");
            }
        }

        /// <summary>
        /// An empty notification has no control byte to decode, so the channel is closed with
        /// ProtocolError before throwing.
        /// </summary>
        private async Task ValidateMessageNotificationLengthAsync(byte[] data)
        {
            if (data.Length == 0)
            {
                await this.CloseChannelAsync(UtlClientReasonToClose.ProtocolError).ConfigureAwait(false);
                throw new MediumException(
                    $"The received data package does not contain the expected control byte"
                    + $" Length of the input data is {data.Length}");
            }
        }

        /// <summary>
        /// Bytes that are defined UtlServerReasonToClose values get the enum name plus the status
        /// text; any other byte is formatted through ResponseStatus.
        /// </summary>
        private string GetCloseReason(byte closedStatusCode)
        {
            if (Enum.IsDefined(typeof(UtlServerReasonToClose), (int)closedStatusCode))
            {
                var closedReason = (UtlServerReasonToClose)closedStatusCode;
                string statusCodeMessage = UtlGattAdaptationPart.StatusByteToUtlStatusCode(closedStatusCode);
                return $"Close reason: {closedReason} - {statusCodeMessage}";
            }

            var responseStatus = new ResponseStatus(closedStatusCode);
            return responseStatus.ToString();
        }

        public override void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A repeat call does nothing because of the disposed flag. The injected challenge
        /// authentication is disposed here. The token is cancelled before it and the outgoing PDU
        /// handler are disposed, so pending work sees the cancellation.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.challengeAuthentication?.Dispose();

                try
                {
                    this.cancellationTokenSource?.Cancel();
                }
                catch
                {
                    // Ignore
                }

                this.cancellationTokenSource?.Dispose();

                this.outgoingGattPduMessageHandler?.Dispose();
            }

            this.disposed = true;
        }
    }
}
