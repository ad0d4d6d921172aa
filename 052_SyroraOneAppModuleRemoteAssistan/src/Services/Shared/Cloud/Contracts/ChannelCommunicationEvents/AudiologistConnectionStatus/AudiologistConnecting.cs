/*
 * An audiologist-connecting event; it holds no data, so consumers tell it apart by its type.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;

internal sealed class AudiologistConnecting : AudiologistConnectionEventData
{
    public AudiologistConnecting() { }
}
