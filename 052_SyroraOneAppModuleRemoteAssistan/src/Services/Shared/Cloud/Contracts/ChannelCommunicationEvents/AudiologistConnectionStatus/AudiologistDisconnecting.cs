/*
 * An audiologist-disconnecting event; it has no fields, so its type is the whole message.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;

internal sealed class AudiologistDisconnecting : AudiologistConnectionEventData
{
    public AudiologistDisconnecting() { }
}
