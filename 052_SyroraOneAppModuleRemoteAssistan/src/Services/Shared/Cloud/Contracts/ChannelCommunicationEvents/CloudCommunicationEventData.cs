/*
 * Abstract root for cloud channel events that ties them to IChannelEventData; it adds no members.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;

public abstract class CloudCommunicationEventData : IChannelEventData
{
    protected CloudCommunicationEventData() { }
}
