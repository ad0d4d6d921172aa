/*
 * Base of a state pattern for a UTL channel over GATT: each concrete state overrides the
 * operations it allows, and the defaults here either reject them with NinjagoException (open,
 * send, authenticate) or do nothing (close, message notifications, keep-alive). Every control
 * notification enters through HandleControlNotification, which reads the leading opcode byte and
 * forwards the rest of the buffer to the matching protected hook, so states only override the
 * hooks they care about. VerifyResponse lets states turn a failed ATT response into an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal abstract class UtlChannelState : IDisposable
    {
        public abstract void Dispose();

        /// <summary>
        /// Null when LoggerProvider.Instance is not set, which is why every log call uses the
        /// null-conditional operator; the logger category is UtlChannelState for every subclass.
        /// </summary>
        private protected ILogger Logger { get; }

        protected UtlChannelState(IUtlServiceConfigurationProvider utlServiceConfigurationProvider)
        {
            UtlServiceConfigurationProvider = utlServiceConfigurationProvider;
            Logger = LoggerProvider.Instance?.GetLogger<UtlChannelState>();
        }

#pragma warning disable IDE1006 // Naming Styles // Need to keep the names, to match protocol specs
        public int ActiveChannel { get; protected set; }
#pragma warning restore IDE1006 // Naming Styles
        public IUtlServiceConfigurationProvider UtlServiceConfigurationProvider { get; }

        public virtual Task OpenChannelAsync(IGattMedium gattMedium, string connectionId, string port, IEnumerable<UtlChannelStatus> lastKnownChannelStatus)
        {
            throw new NinjagoException("It is not possible to open UTL channel in the current state");
        }

        public virtual Task SendUtlMessageAsync(byte[] data)
        {
            throw new NinjagoException("It is not possible to send UTL messages since the GATT channel is not open");
        }

        /// <summary>
        /// In the base state a close request is only logged at debug level and completes
        /// successfully, so callers can close repeatedly without an error.
        /// </summary>
        public virtual Task CloseChannelAsync(UtlClientReasonToClose clientReasonToClose)
        {
            Logger?.Debug(() => $"Attempt to close channel with close reason {clientReasonToClose} ignored due to channel already being closed");
            return Task.CompletedTask;
        }

        public virtual Task<bool> AuthenticateAsync()
        {
            throw new NinjagoException(ErrorId.InstrumentOperationFailed, false, "There is no open channel to authenticate");
        }

        public async Task HandleControlNotification(byte[] data)
        {
            // Null or empty notifications are logged and dropped, so the opcode read below never
            // runs on an empty buffer.
            if (data == null || data.Length == 0)
            {
                Logger?.Info("UTL - Empty control notification received.");
                return;
            }

            var buffer = new ByteBuffer(data);
            // The opcode is consumed here, so each handler receives the buffer positioned at the
            // first byte after it.
            byte operationCode = buffer.GetByte();

            if (operationCode == 0x40)
            {
                Logger?.Info(() => "Closed NTF received " + BitConverter.ToString(data));
                HandleClosedNotification(buffer);
            }
            else if (operationCode == 0x80)
            {
                Logger?.Info(() => "Status brodacast NTF received " + BitConverter.ToString(data));
                await HandleStatusNotificationAsync(buffer).ConfigureAwait(false);
            }
            else if (operationCode == 0x41)
            {
                Logger?.Info(() => "Closing NTF received " + BitConverter.ToString(data));
                await HandleClosingNotificationAsync(buffer).ConfigureAwait(false);
            }
            else if (operationCode == 0x42)
            {
                Logger?.Info(() => "Client Challenge NTF received " + BitConverter.ToString(data));
                HandleClientChallengeNotification(buffer);
            }
            else if (operationCode == 0x43)
            {
                Logger?.Info(() => "Server Challenge NTF received " + BitConverter.ToString(data));
                await HandleServerChallengeNotificationAsync(buffer).ConfigureAwait(false);
            }
            else
            {
                // An unknown opcode is treated as a protocol error: the channel is closed with
                // ProtocolError first, because the throw below ends the method, and the caller
                // still gets an InstrumentCommunicationFailed exception.
                Logger?.Debug(() => $"ControlNotificationReceived - Unsupported operation code received from the hearing instrument: {operationCode}. Closing channel");
                await CloseChannelAsync(UtlClientReasonToClose.ProtocolError).ConfigureAwait(false);
                throw new NinjagoException(ErrorId.InstrumentCommunicationFailed, false, $"Channel closed because of protocolerror - {UtlClientReasonToClose.ProtocolError}");
            }
        }

        public virtual Task HandleMessageNotificationAsync(byte[] inputData)
        {
            Logger?.Debug(() => "MessageNotification received in state that doesn't process notifications. " + BitConverter.ToString(inputData) + " ");
            return Task.CompletedTask;
        }

        public virtual Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The hooks below do nothing by default, so a state that does not expect a given
        /// notification ignores it.
        /// </summary>
        protected virtual void HandleClosedNotification(ByteBuffer buffer)
        {
        }

        protected virtual Task HandleStatusNotificationAsync(ByteBuffer buffer)
        {
            return Task.CompletedTask;
        }

        protected virtual Task HandleClosingNotificationAsync(ByteBuffer buffer)
        {
            return Task.CompletedTask;
        }

        protected virtual Task HandleServerChallengeNotificationAsync(ByteBuffer buffer)
        {
            return Task.CompletedTask;
        }

        protected virtual void HandleClientChallengeNotification(ByteBuffer buffer)
        {
        }

        protected void VerifyResponse(AttResponse attResponse)
        {
            // A null response or a successful one passes silently; only a failed response raises.
            if (attResponse != null && !attResponse.IsSuccess)
            {
                bool isConnectionTerminated = false;
                switch (attResponse.StatusCode)
                {
                    // These two status codes set the exception's connection-terminated flag; any
                    // other failing code is reported as a medium error with that flag false.
                    case 0x11:
                    case 0xFE:
                        isConnectionTerminated = true;
                        break;
                }

                // Codes missing from the map still produce an exception, with a generic message
                // followed by the numeric code.
                if (!UtlGattErrorDefinitions.UtlGattErrorCodeToMessageMap.TryGetValue(attResponse.StatusCode, out string utlErrorMessage))
                {
                    utlErrorMessage = "Unknown error";
                }

                var errorMessage = $"An error occurred during communication with the instruments UTL GATT service - {utlErrorMessage} ErrorCode: {attResponse.StatusCode}";
                Logger?.Error(errorMessage);
                throw new NinjagoException(ErrorId.MediumError, isConnectionTerminated, errorMessage);
            }
        }
    }
}
