using System;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    /// <summary>
    /// Subscribe to the cloud transport SDK callbacks and act upon
    /// the reception of messages.
    /// </summary>
    [Export(typeof(IRemoteAssistanceCloudTransportCancellableCallbacks), IsSingleton = true)]
    internal class RemoteAssistanceCloudTransportCallbacks : IRemoteAssistanceCloudTransportCancellableCallbacks, ILoggable
    {
        /// <summary>
        /// Maps each channel id to its handler. It is filled once in the constructor and only read
        /// afterwards, so concurrent reads need no locking. Every handler returns an already
        /// completed task.
        /// </summary>
        private readonly IDictionary<string, Func<string, RemoteMessage, Task<RemoteResponse>>> channelResponseDictionary = new Dictionary<string, Func<string, RemoteMessage, Task<RemoteResponse>>>();
        private readonly Lazy<IFittingEngineEventBroker> eventBroker;
        private readonly Lazy<IRemoteAssistanceStorage> remoteAssistanceManagerStorage;

        [ImportingConstructor]
        public RemoteAssistanceCloudTransportCallbacks(Lazy<IFittingEngineEventBroker> eventBroker, Lazy<IRemoteAssistanceStorage> remoteAssistanceManagerStorage, [Instance(IsOptional = true)] ILogging<RemoteAssistanceCloudTransportCallbacks> logger = null)
        {
            this.eventBroker = eventBroker;
            this.remoteAssistanceManagerStorage = remoteAssistanceManagerStorage;

            // Add throws on a duplicate key, so each channel name may be registered only once.
            this.channelResponseDictionary.Add("ConnectionStatus", this.PartnerConnectionStatusChanged);
            this.channelResponseDictionary.Add("TextMessages", this.MessageOnTextMessageChannelReceived);
            this.channelResponseDictionary.Add("VisitStatus", this.VisitStatusChanged);
            this.channelResponseDictionary.Add("HearingInstrumentsInfo", this.PatientSideDetectionResultReceived);

            this.Logging = logger;
        }

        /// <inheritdoc />
        public ILogging Logging { get; private set; }

        private IFittingEngineEventBroker EventBroker => this.eventBroker.Value;

        private IRemoteAssistanceStorage RemoteAssistanceManagerStorage => this.remoteAssistanceManagerStorage.Value;

        /// <inheritdoc />
        public Task<RemoteResponse> ReceiveAsync(string remoteAssistanceId, string channelId, RemoteMessage message, CancellationToken cancellationToken)
        {
            // Cancellation is checked only once, before the session lookup; the channel handlers
            // run synchronously and never see the token, so a request cancelled after this point
            // still raises its event.
            cancellationToken.ThrowIfCancellationRequested();

            // Messages are keyed by the remote-assistance id, but every event downstream is raised
            // with the fitting-session id, so this lookup must succeed before any handler runs.
            var fittingSessionId = this.RemoteAssistanceManagerStorage.FindFittingSessionIdByRemoteAssistanceId(remoteAssistanceId);

            // A null result means the remote-assistance id is no longer registered in storage. The
            // error is logged and thrown rather than dropped, so the caller learns that the
            // message was not delivered.
            if (fittingSessionId == null)
            {
                var message_ = "Received a message when a session no longer exists. Channel: " + channelId + ".";
                this.Log().Error(message_);
                throw new InvalidOperationException(message_);
            }

            // Channel names are matched with the dictionary's default ordinal, case-sensitive
            // comparison. An unknown channel falls through to the throw below, which carries no
            // message.
            if (this.channelResponseDictionary.ContainsKey(channelId))
            {
                return this.channelResponseDictionary[channelId](fittingSessionId, message);
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Case: Channel  is "TextMessages".
        /// Updates the IRemoteAssistanceManagerCallback about the reception of a text message in the channel.
        /// </summary>
        /// <param name="fittingSessionId">Phoenix unique fitting-session id that matches the SDK as well.</param>
        /// <param name="message">Message containing details about the channel it was received on, the sender-id, the payload and the payload-type.</param>
        /// <returns>An empty <see cref="Task{TResult}"/>.</returns>
        /// <exception cref="InvalidOperationException">PayLoadType must only be "SendTextChatMessage".</exception>
        private Task<RemoteResponse> MessageOnTextMessageChannelReceived(string fittingSessionId, RemoteMessage message)
        {
            // Any other payload type on the text channel is rejected with an exception that
            // carries no message.
            if (message.PayloadType == "SendTextChatMessage")
            {
                return this.TextMessageReceived(fittingSessionId, message);
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Case: Channel  is "ConnectionStatus".
        /// Updates the IRemoteAssistanceManagerCallback about the status of the partner in the specific channel.
        /// </summary>
        /// <param name="fittingSessionId">Phoenix unique fitting-session id that matches the SDK as well.</param>
        /// <param name="message">Message containing details about the channel it was received on, the sender-id, the payload and the payload-type.</param>
        /// <returns>An empty <see cref="Task{TResult}"/>.</returns>
        /// <exception cref="InvalidOperationException">PayLoadType must only be "PartnerConnectionStatusUpdate".</exception>
        private Task<RemoteResponse> PartnerConnectionStatusChanged(string fittingSessionId, RemoteMessage message)
        {
            if (message.PayloadType != "PartnerConnectionStatusUpdate")
            {
                throw new InvalidOperationException();
            }

            // Enum.Parse is case-sensitive here and also accepts numeric strings, so a payload of
            // "1" maps to whichever member has that value. A null payload throws
            // ArgumentNullException, and an unmatched name throws ArgumentException; both reach
            // the caller.
            var status = (ConnectionStatus)System.Enum.Parse(typeof(ConnectionStatus), message.Payload);
            var partnerStatusInfo = new PartnerStatusInfo { PartnerStatus = status };

            // The status is passed to the event broker as an XML string, not as the enum, so
            // subscribers must deserialize the PartnerStatusInfo form.
            var xmlString = Serialization.ToXmlString(partnerStatusInfo, null);

            this.EventBroker.RemoteAssistancePartnerStatusChanged(fittingSessionId, xmlString);

            // The acknowledgement carries no data; both response fields are null.
            return Task.FromResult(new RemoteResponse(null, null));
        }

        private Task<RemoteResponse> TextMessageReceived(string fittingSessionId, RemoteMessage message)
        {
            // The payload is XML-escaped before it is stored in Message, so text such as "a<b" is
            // passed on as "a&lt;b". Subscribers that display it must unescape it. The receive
            // time is stamped locally in UTC, not taken from the sender.
            var textMessage = new TextMessageInfo() { Message = SecurityElement.Escape(message.Payload), ReceiveDate = DateTime.UtcNow };
            var xmlString = Serialization.ToXmlString(textMessage, null);

            this.EventBroker.RemoteAssistanceTextMessageReceived(
                fittingSessionId,
                xmlString);

            return Task.FromResult(new RemoteResponse(null, null));
        }

        /// <summary>
        /// Case: Channel  is "VisitStatus".
        /// Updates the IRemoteAssistanceManagerCallback about the reception of visitStatus in the channel.
        /// </summary>
        /// <param name="fittingSessionId">Phoenix unique fitting-session id that matches the SDK as well.</param>
        /// <param name="message">Message containing details about the channel it was received on, the sender-id, the payload and the payload-type.</param>
        /// <returns>An empty <see cref="Task{TResult}"/>.</returns>
        /// <exception cref="InvalidOperationException">PayLoadType must only be "ManageVisit".</exception>
        private Task<RemoteResponse> VisitStatusChanged(string fittingSessionId, RemoteMessage message)
        {
            if (message.PayloadType != "ManageVisit")
            {
                throw new InvalidOperationException();
            }

            // Only Started raises an event. Every other valid visit status is accepted and
            // acknowledged without any effect.
            var status = (VisitStatus)System.Enum.Parse(typeof(VisitStatus), message.Payload);
            if (status == VisitStatus.Started)
            {
                this.EventBroker.RemoteAssistanceStartVisitCompleted(fittingSessionId);
            }

            return Task.FromResult(new RemoteResponse(null, null));
        }

        /// <summary>
        /// Case: Channel  is "HearingInstrumentsInfo".
        /// Updates the IRemoteAssistanceManagerCallback about the reception of detection result.
        /// </summary>
        /// <param name="fittingSessionId">Phoenix unique fitting-session id that matches the SDK as well.</param>
        /// <param name="message">Message containing details about the channel it was received on, the sender-id, the payload and the payload-type.</param>
        /// <returns>An empty <see cref="Task{TResult}"/>.</returns>
        /// <exception cref="InvalidOperationException">PayLoadType must only be SendHearingInstrumentsDetectionResult.</exception>
        private Task<RemoteResponse> PatientSideDetectionResultReceived(string fittingSessionId, RemoteMessage message)
        {
            if (message.PayloadType != "SendHearingInstrumentsDetectionResult")
            {
                throw new InvalidOperationException();
            }

            // As with the other channels, a payload that does not name a DetectionResult member
            // throws before any event is raised.
            var detectionResult = (DetectionResult)System.Enum.Parse(typeof(DetectionResult), message.Payload);
            var detectionResultInfo = new DetectionResultInfo { DetectionResult = detectionResult };
            var xmlString = Serialization.ToXmlString(detectionResultInfo, null);

            this.EventBroker.RemoteAssistancePatientSideDetectionResultReceived(fittingSessionId, xmlString);

            return Task.FromResult(new RemoteResponse(null, null));
        }
    }
}
