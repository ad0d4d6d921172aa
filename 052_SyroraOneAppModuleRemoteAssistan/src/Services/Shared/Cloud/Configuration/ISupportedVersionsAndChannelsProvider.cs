/*
 * Exposes one combined SupportedVersionsAndChannels value from the cloud session interface
 * library.
 */
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

internal interface ISupportedVersionsAndChannelsProvider
{
    SupportedVersionsAndChannels SupportedVersionsAndChannels { get; }
}
