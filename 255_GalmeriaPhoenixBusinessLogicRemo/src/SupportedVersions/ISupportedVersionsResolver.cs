/*
 * Contract for resolving supported versions and channels for a brand name.
 */
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SupportedVersions
{
    public interface ISupportedVersionsResolver
    {
        SupportedVersionsAndChannels ResolveSupportedVersionsAndChannels(string brandName);
    }
}
