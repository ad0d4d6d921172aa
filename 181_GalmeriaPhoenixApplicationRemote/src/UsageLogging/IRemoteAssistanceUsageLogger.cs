/*
 * Usage logging for remote assistance. It records on and off toggles with the blur state, waiting
 * room events tied to a correlation ID, and cloud connect requests and results. It also records
 * video and text chat activity and per-side instrument connects. Cloud and phone status changes
 * are logged using the status module's enums, along with the video library used and its version.
 */
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;
using Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging;

public interface IRemoteAssistanceUsageLogger
{
    void LogRemoteAssistanceTurnOnOffEvent(bool isTurnedOn, bool isBlurOn);

    void LogWaitingRoomEvent(Guid correlationId, WaitingRoomStatus waitingRoomStatus);

    void LogConnectToCloudRequestedEvent();

    void LogConnectToCloudCompletedEvent(ConnectToCloudResult result);

    void LogVideoChatEvent(VideoChatDeviceKind deviceKind, VideoChatDeviceState deviceState);

    void LogTextChatEvent(ChatTextMessage textMessage);

    void LogConnectToHearingInstrumentEvent(ConnectToHearingInstrumentStatus instrumentStatus, StrictSide side);

    void LogCloudStatusChangedEvent(AzureConnectionStatus status);

    void LogHcpEndUserConnectionChangedEvent(PhoneConnectionStatus status);

    void LogHisConnectionStatusChangedEvent(Sideable<InstrumentConnectionStatusForLogging> status);

    void LogVideoLibraryUsedEvent(VideoLibraryUsed libraryUsed, string version);
}
