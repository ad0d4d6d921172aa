namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;

/// <summary>
/// An event received over a communication channel (what the channel trackers publish).
/// </summary>
public interface IChannelEventData
{
}
