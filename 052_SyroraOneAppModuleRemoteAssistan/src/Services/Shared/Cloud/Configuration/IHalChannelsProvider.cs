/*
 * Exposes the supported Hal channel names as a list of strings.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

internal interface IHalChannelsProvider
{
    IList<string> SupportedChannels { get; }
}
