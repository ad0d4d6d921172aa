/*
 * A video-control event that asks for a session restart; it has no fields.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;

public class VideoControlRestartSessionEventData : CloudCommunicationEventData
{
    public VideoControlRestartSessionEventData()
    {
    }
}
