/*
 * Lists six HAL channel names; every read returns a new array, so a change made by one caller
 * reaches no other caller.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

internal class HalChannelsProvider : IHalChannelsProvider
{
    public IList<string> SupportedChannels => new[]
    {
        "HAL1",
        "HAL2",
        "HALControl",
        "HALDetectMaster",
        "HALDetectSlave",
        "HalDetectPort",
    };
}
