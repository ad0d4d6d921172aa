/*
 * An audiologist-connected event with no payload; its type alone carries the meaning.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;

internal sealed class AudiologistConnected : AudiologistConnectionEventData
{
    public AudiologistConnected()
    {
    }
}
