using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using GALMERIA.RemoteAssistance.Common;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    /// <summary>
    /// Provider of the channels outside version negotiation: those the negotiation itself runs on.
    /// </summary>
    [Export("NoVersioning", new[] { typeof(IVersionInfoProvider) }, IsSingleton = false)]
    public class NoVersioningVersionInfoProvider : IVersionInfoProvider
    {
        /// <inheritdoc />
        public IList<string> SupportedChannels => new[] { ChannelNames.ConnectionStatusMessages, "VersionNegotiation" };

        /// <summary>
        /// These channels have no version, so no range.
        /// </summary>
        public Range<Version> SupportedVersionRange => Range<Version>.Empty;
    }
}
