/*
 * Supplies the analytics library's settings from two sources. Analytics configuration provides the
 * log level, test identifier, instrumentation key, environment and capability name and version.
 * App configuration provides the metadata endpoint base and its authorization key.
 */
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Galmeria.DataDriven.Analytics.Config;

namespace Syrora.OneApp.Lib.LogPoints.Core.Configuration;

internal sealed class AnalyticsSettingsProvider : ISettingsProvider
{
    private readonly IAppConfiguration _appConfiguration;
    private readonly IAnalyticsConfiguration _analyticsConfiguration;

    public AnalyticsSettingsProvider(IAppConfiguration appConfiguration, IAnalyticsConfiguration analyticsConfiguration)
    {
        _appConfiguration = appConfiguration;
        _analyticsConfiguration = analyticsConfiguration;
    }

    public string LogLevel => _analyticsConfiguration.GodzillaLogLevel;

    public string TestIdentifier => _analyticsConfiguration.GodzillaTestIdentifier;

    public string InstrumentationKey => _analyticsConfiguration.GodzillaInstrumentationKey;

    public string MetadataEndpointAuthorizationToken => _appConfiguration.CcsAuthorizationKey;

    public string MetadataEnvironment => _analyticsConfiguration.GodzillaEnvironment;

    public string MetadataEndpoint => FormatAnalyticsCcsEndpoint();

    /// <summary>
    /// Debug mode is hard-wired off.
    /// </summary>
    public bool IsDebugModeEnabled => false;

    private string FormatAnalyticsCcsEndpoint()
    {
        // Joins the base endpoint, capability name and version with slashes; for example, base B,
        // name N and version 2 give B/N/2. A base that already ends in a slash would yield a
        // double slash.
        return $"{_appConfiguration.CcsEndpoint}/{_analyticsConfiguration.GodzillaCapabilityName}/{_analyticsConfiguration.GodzillaCapabilityVersion}";
    }
}
