/*
 * Builds the transport's SupportedVersionsAndChannels once, in the constructor, and exposes that
 * single object through a read-only property. The inputs are the injected version and channel
 * providers and the app configuration. The bl versions, channel lists and brand are passed through
 * as given. Only the hal version range is converted to the library's range type, and the hearing
 * instruments are copied into a new list. Configuration values read later are not reflected, since
 * nothing recomputes the object.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using GALMERIA.RemoteAssistance.Common;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

internal class SupportedVersionsAndChannelsProvider : ISupportedVersionsAndChannelsProvider
{
    public SupportedVersionsAndChannelsProvider(
        IHalRemoteVersionProvider halVersionProvider,
        IBlRemoteVersionProvider blVersionProvider,
        INotVersionedChannelsProvider notVersionedChannelsProvider,
        IHalChannelsProvider halChannelsProvider,
        IBlChannelsProvider blChannelsProvider,
        IAppConfiguration appConfiguration)
    {
        this.SupportedVersionsAndChannels = new Galmeria.RemoteAssistance.CloudSessionInterface.SupportedVersionsAndChannels(
            blInterfaceVersions: blVersionProvider.SupportedVersions,
            halInterfaceVersions: this.MapVersionRange(halVersionProvider.SupportedVersions),
            blChannels: blChannelsProvider.SupportedChannels,
            halChannels: halChannelsProvider.SupportedChannels,
            notVersionedChannels: notVersionedChannelsProvider.SupportedChannels,
            hearingInstruments: appConfiguration.HalSupportedHearingInstruments.ToList(),
            applicationIdentifier: appConfiguration.ApplicationBrand);
    }

    /// <inheritdoc />
    public Galmeria.RemoteAssistance.CloudSessionInterface.SupportedVersionsAndChannels SupportedVersionsAndChannels { get; }

    /// <summary>
    /// Change version format.
    /// </summary>
    /// <param name="providedVersions">Provided version range, may be null.</param>
    /// <returns>Version range.</returns>
    private GALMERIA.RemoteAssistance.Common.Range<Version> MapVersionRange(System.Range<Version>? providedVersions)
    {
        // A missing hal range becomes the library's Empty range rather than null. Otherwise From
        // and To are copied across unchanged.
        if (providedVersions == null)
        {
            return GALMERIA.RemoteAssistance.Common.Range<Version>.Empty;
        }

        return new GALMERIA.RemoteAssistance.Common.Range<Version>(providedVersions.Value.From, providedVersions.Value.To);
    }
}
