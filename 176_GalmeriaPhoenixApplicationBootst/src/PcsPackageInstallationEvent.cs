/*
 * Defines two usage-logging event payloads that derive from UsageLoggingEventBase. One describes a
 * package installation with its query, package and optional error; the other describes a failed
 * configuration query. All payload properties are nullable and settable, so a caller creates the
 * event through the parameterless constructor and fills in only what it knows. Each class reports
 * its own fixed EventVersion.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.Application.Bootstrapper;

[DataDictionary(Type = DataInterfaceType.Event, DataSensitivity = Sensitivity.Normal, Service = ServiceName.Godzilla)]
[AutoListedUsageLoggingEvent]
public class PcsPackageInstallationEvent : UsageLoggingEventBase
{
    [DataDictionary(ValidFrom = "22.1")]
    public UsageLoggingConfigurationQueryInformation? QueryInformation { get; set; }

    [DataDictionary(ValidFrom = "22.1")]
    public PackageDescription? Package { get; set; }

    [DataDictionary(ValidFrom = "22.1")]
    public UsageLoggingErrorInformation? PackageErrorInformation { get; set; }

    /// <summary>
    /// Parameterless, so the event is created first and its properties are assigned afterwards.
    /// </summary>
    public PcsPackageInstallationEvent()
    {
    }

    [DataDictionary(ValidFrom = "22.1")]
    public override Version EventVersion
    {
        // Builds a new 2.0.0 Version on every read; the failed-query event below reports 1.0.0, so
        // the two classes are versioned independently.
        get { return new Version(2, 0, 0); }
    }
}

[DataDictionary(Type = DataInterfaceType.Event, DataSensitivity = Sensitivity.Normal, Service = ServiceName.Godzilla)]
[AutoListedUsageLoggingEvent]
public class PcsConfigurationQueryFailedEvent : UsageLoggingEventBase
{
    [DataDictionary(ValidFrom = "22.1")]
    public UsageLoggingConfigurationQueryInformation? QueryInformation { get; set; }

    /// <summary>
    /// This event is kept for backwards compatibility. The errors registered in the usage logging are now logged using the FittingSW logging component
    /// </summary>
    [DataDictionary(ValidFrom = "22.1", Comment = "moved to Application layer logging")]
    public UsageLoggingErrorInformation? QueryErrorInformation { get; set; }

    public PcsConfigurationQueryFailedEvent()
    {
    }

    [DataDictionary(ValidFrom = "22.1")]
    public override Version EventVersion => new Version(1, 0, 0);
}
