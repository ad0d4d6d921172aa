/*
 * Builds remote-assistance usage events and hands them to the shared application usage-logging
 * service. Each public method only picks the event type and its constructor arguments, wrapped in
 * a factory lambda. TrackEvent checks IsInitialized first; when the service is not initialized the
 * lambda never runs, so no event object is built and the call is dropped rather than queued.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging
{
    [Export(typeof(IRemoteAssistanceUsageLogger))]
    public class RemoteAssistanceUsageLogger : IRemoteAssistanceUsageLogger
    {
        /// <summary>
        /// Resolved lazily, on the first event that is tracked.
        /// </summary>
        private readonly Lazy<IApplicationUsageLogging> applicationUsageLogging;

        [ImportingConstructor]
        public RemoteAssistanceUsageLogger(Lazy<IApplicationUsageLogging> applicationUsageLogging)
        {
            this.applicationUsageLogging = applicationUsageLogging;
        }

        public void LogHcpEndUserConnectionChangedEvent(PhoneConnectionStatus status)
        {
            this.TrackEvent(() => new HcpEndUserConnectionChangeEvent(status));
        }

        public void LogCloudStatusChangedEvent(AzureConnectionStatus status)
        {
            this.TrackEvent(() => new CloudStatusChangedEvent(status));
        }

        public void LogConnectToCloudCompletedEvent(ConnectToCloudResult result)
        {
            this.TrackEvent(() => new ConnectToCloudCompletedEvent(result));
        }

        public void LogConnectToCloudRequestedEvent()
        {
            this.TrackEvent(() => new ConnectToCloudRequestedEvent());
        }

        public void LogConnectToHearingInstrumentEvent(ConnectToHearingInstrumentStatus instrumentStatus, StrictSide side)
        {
            this.TrackEvent(() => new ConnectToHearingInstrumentsEvent(instrumentStatus, side));
        }

        public void LogRemoteAssistanceTurnOnOffEvent(Boolean isTurnedOn, Boolean isBlurOn)
        {
            this.TrackEvent(() => new RemoteAssistanceTurnOnOffEvent(isTurnedOn, isBlurOn));
        }

        public void LogTextChatEvent(ChatTextMessage textMessage)
        {
            // Direction and length are worked out inside the lambda, so this happens only when
            // logging is initialized; only the message length goes into the event, not its text.
            this.TrackEvent(() =>
            {
                var direction = textMessage.IsOutgoingMessage ? TextMessageDirection.Outgoing : TextMessageDirection.Incoming;
                var textLength = textMessage.Text.Length;

                return new TextChatEvent(direction, textLength);
            });
        }

        public void LogVideoChatEvent(VideoChatDeviceKind deviceKind, VideoChatDeviceState deviceState)
        {
            this.TrackEvent(() => new VideoChatEvent(deviceKind, deviceState));
        }

        public void LogWaitingRoomEvent(Guid correlationId, WaitingRoomStatus waitingRoomStatus)
        {
            this.TrackEvent(() => new WaitingRoomEvent(correlationId, waitingRoomStatus));
        }

        public void LogHisConnectionStatusChangedEvent(Sideable<InstrumentConnectionStatusForLogging> status)
        {
            this.TrackEvent(() => new HIsConnectionStatusChangedEvent(status));
        }

        public void LogVideoLibraryUsedEvent(VideoLibraryUsed libraryUsed, string version)
        {
            this.TrackEvent(() => new VideoLibraryUsedEvent(libraryUsed, version));
        }

        private void TrackEvent(Func<UsageLoggingEventBase> eventFactory)
        {
            // An uninitialized service makes every Log method a no-op.
            if (!this.applicationUsageLogging.Value.IsInitialized)
            {
                return;
            }

            // The factory is invoked only here, after the initialization check has passed.
            this.applicationUsageLogging.Value.TrackEvent(eventFactory());
        }
    }
}
