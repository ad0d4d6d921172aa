/*
 * Provides a subtype of AnalyticsConfiguration that can only be created by copying an existing
 * configuration. The private constructor passes every argument unchanged to the base. The static
 * factory reads each property of the given configuration and passes it back in.
 */
using Galmeria.DataDriven.Analytics.Config;

namespace Syrora.OneApp.Lib.LogPoints.Configuration;

internal sealed class CustomAnalyticsConfiguration : AnalyticsConfiguration
{
    private CustomAnalyticsConfiguration(
        (Guid anonymousId, Guid? personalId) applicationInstallationIds,
        string applicationName,
        string applicationVersion,
        string applicationPlatform,
        string brandId,
        string marketId,
        string filesDirectory,
        int maxTotalFileSizeInMiB,
        bool enableCompression,
        IEnumerable<(string eventName, Version eventVersion)> eventWhiteList) : base(
        applicationInstallationIds,
        applicationName,
        applicationVersion,
        applicationPlatform,
        brandId,
        marketId,
        filesDirectory,
        maxTotalFileSizeInMiB,
        enableCompression,
        eventWhiteList)
    {
    }

    public static AnalyticsConfiguration FromBaseAnalyticsConfiguration(AnalyticsConfiguration baseConfig)
    {
        // Arguments are positional and several of them are strings, so they must stay in the base
        // constructor's order. A swap such as brand and market would still compile.
        return new CustomAnalyticsConfiguration(
            baseConfig.ApplicationInstallationIds,
            baseConfig.ApplicationName,
            baseConfig.ApplicationVersion,
            baseConfig.ApplicationPlatform,
            baseConfig.BrandId,
            baseConfig.MarketId,
            baseConfig.FilesDirectory,
            baseConfig.MaxTotalFileSizeInMiB,
            baseConfig.EnableCompression,
            baseConfig.EventWhitelist);
    }
}
