/*
 * Exposes the supported Bl channel names as a list of strings.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

internal interface IBlChannelsProvider
{
    IList<string> SupportedChannels { get; }
}
