/*
 * Names two channels that are kept outside versioning; a single array, made at construction, is
 * returned on every read.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration
{
    internal class NotVersionedChannelsProvider : INotVersionedChannelsProvider
    {
        public IList<string> SupportedChannels { get; } = new[] { 
            "ConnectionStatus", 
            "VersionNegotiation" };
    }
}
