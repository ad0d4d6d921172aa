/*
 * Exposes supported channel names that carry no version, as strings.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

internal interface INotVersionedChannelsProvider
{
    IList<string> SupportedChannels { get; }
}
