/*
 * Read-only analytics settings; every Godzilla value, including its capability version, is a
 * string, whereas the event data catalog version is a System.Version.
 */
namespace Syrora.OneApp.Lib.Configuration.Contracts;

public interface IAnalyticsConfiguration
{
    string GodzillaCapabilityName { get; }
    string GodzillaCapabilityVersion { get; }
    string GodzillaLogLevel { get; }
    string GodzillaTestIdentifier { get; }
    string GodzillaEnvironment { get; }
    string GodzillaInstrumentationKey { get; }
    string GodzillaBrandSuffix { get; }
    string EventDataCatalogCapabilityName { get; }
    Version EventDataCatalogCapabilityVersion { get; }
}
