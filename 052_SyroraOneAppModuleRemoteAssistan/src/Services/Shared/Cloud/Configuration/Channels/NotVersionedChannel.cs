/*
 * The two NotVersionedChannel names. The private constructor keeps the set closed, and each read
 * builds a new instance.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;

internal class NotVersionedChannel : ChannelName
{
    private NotVersionedChannel(string name)
        : base(name)
    {
    }

    public static NotVersionedChannel ConnectionStatus => new NotVersionedChannel("ConnectionStatus");

    public static NotVersionedChannel VersionNegotiation => new NotVersionedChannel("VersionNegotiation");
}
