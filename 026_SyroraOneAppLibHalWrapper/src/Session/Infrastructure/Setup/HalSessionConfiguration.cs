/*
 * Provides a fixed configuration string made of semicolon-separated key=value pairs. The string is
 * rebuilt on each read of Configuration but never changes.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;

public sealed class HalSessionConfiguration : IHalSessionConfiguration
{
    public string Configuration => GetPlatformConfiguration();

    private string GetPlatformConfiguration() =>
        "name=Android;" +
        "serialNo=123456;" +
        "DelayedDisconnect=true;" +
        "IsMissingReleasePackageFlowEnabled=true;" +
        "ConnectionAndRetryTimeout=1000;" +
        "DetectionTimeout=60000;";
}
