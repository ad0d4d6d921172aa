/*
 * Abstract base for the audiologist connection events; its protected constructor means only
 * subclasses can create instances.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;

public abstract class AudiologistConnectionEventData : CloudCommunicationEventData
{
    protected AudiologistConnectionEventData() { }
}
