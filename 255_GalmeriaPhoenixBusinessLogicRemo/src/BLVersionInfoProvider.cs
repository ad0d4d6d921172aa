using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using GALMERIA.RemoteAssistance.Common;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    /// <summary>
    /// Provider for BL Supported channels and BL Version
    /// </summary>
    [Export("Bl", new[] { typeof(IVersionInfoProvider) }, IsSingleton = false)]
    public class BLVersionInfoProvider : IVersionInfoProvider
    {
        // The configuration is expected to list exactly one BL version; that single version drives
        // both the channel filter and the version range.
        private readonly IRemoteAssistanceSupportedBLChannelsProvider configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="BLVersionInfoProvider"/> class.
        /// </summary>
        /// <param name="configuration">Configuration for remote assitance version and channels.</param>
        [ImportingConstructor]
        public BLVersionInfoProvider(IRemoteAssistanceSupportedBLChannelsProvider configuration)
        {
            // The value is stored as given; every property reads through it on each access, so
            // later configuration changes are picked up.
            this.configuration = configuration;
        }

        /// <summary>
        /// Gets list of supported channels.
        /// </summary>
        public IList<string> SupportedChannels => configuration.RemoteAssistanceSupportedChannels
            .Where(x => x.SupportedVersions.Contains(GetVersionFromConfiguration()))
            .Select(x => x.Name)
            .ToList();

        /// <summary>
        /// Gets min and max of supported version.
        /// </summary>
        public Range<Version> SupportedVersionRange => new (GetVersionFromConfiguration());

        /// <summary>
        /// Gets BL version from configuration.
        /// </summary>
        /// <returns>Current BL Version.</returns>
        private Version GetVersionFromConfiguration() => configuration.SupportedBlVersions.Single();
    }
}
