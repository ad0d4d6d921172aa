using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using GALMERIA.RemoteAssistance.Common;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    /// <summary>
    /// Provider of supported channels and Version for Hal.
    /// </summary>
    [Export("Hal", new[] { typeof(IVersionInfoProvider) }, IsSingleton = false)]
    public class HalVersionInfoProvider : IVersionInfoProvider
    {
        // Versions are fetched on each read of SupportedVersionRange rather than cached at
        // construction.
        private readonly IHalVersionsProvider halVersionsProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="HalVersionInfoProvider"/> class.
        /// </summary>
        /// <param name="halVersionsProvider">Provider of Hal versions.</param>
        [ImportingConstructor]
        public HalVersionInfoProvider(IHalVersionsProvider halVersionsProvider)
        {
            this.halVersionsProvider = halVersionsProvider;
        }

        /// <inheritdoc />
        public IList<string> SupportedChannels => RemoteAssistanceParameters.AllChannelIds.ToList();

        /// <inheritdoc />
        public Range<Version> SupportedVersionRange
        {
            get
            {
                // The range runs from the oldest remote HAL version still accepted up to the
                // current one, so a remote peer below the minimum falls outside it.
                var version = halVersionsProvider.GetVersions(Participant.Hal);
                return new (version.MinimumSupportedRemoteVersion, version.CurrentVersion);
            }
        }
    }
}
