using System.Collections.Generic;
using Galmeria.DataDriven.Analytics.Base.Logging;
using Galmeria.DataDriven.Analytics.Config;
using Galmeria.DataDriven.Analytics.Engine;
using Galmeria.DataDriven.Analytics.Platforms;
using Galmeria.DataDriven.Analytics.Telemetry;

namespace Galmeria.DataDriven.Analytics;

/// <summary>
/// Provides analytics functionality for Android apps.
/// </summary>
public class Analytics : AnalyticsUniform
{
    /// <summary>
    /// Constructor for the <see cref="Analytics"/> class.
    /// </summary>
    public Analytics(ISettingsProvider settingsProvider) : base(settingsProvider, new DeviceInfoProvider())
    {
    }

    /// <summary>
    /// Constructor for the <see cref="Analytics"/> class for testing.
    /// </summary>
    internal Analytics(ILoggingFacility loggingFacility, ISettingsProvider settingsProvider, IDeviceInfoProviderBase deviceInfoProvider) : base(loggingFacility, settingsProvider, deviceInfoProvider)
    {
    }

    /// <summary>
    /// Constructor for the <see cref="Analytics"/> class for testing only.
    /// </summary>
    /// <remarks>
    /// Only exposed for testing purposes. Do not use this constructor in production code.
    /// </remarks>
    internal Analytics(ILoggingFacility loggingFacility, IAnalyticsOrchestrator analyticsOrchestrator, ISettingsProvider settingsProvider, IDeviceInfoProviderBase deviceInfoProvider, IFileCacheConfigurationHandler? fileCacheConfigurationHandler = null, IFileStorage<EventSerialNumbers>? eventSerialNumbersStorage = null) : base(loggingFacility, analyticsOrchestrator, settingsProvider, deviceInfoProvider, fileCacheConfigurationHandler, eventSerialNumbersStorage)
    {
    }

    /// <inheritdoc/>
    public override void Initialize(AnalyticsConfiguration configuration, string targetCountry, bool skipTelemetryEvent = false, Dictionary<string, string>? optionalTelemetryData = null, ILogger? logger = null)
    {
        // Each call creates a new MachineInfoProvider, so machine details always come from the
        // Android implementation, even when a test supplied its own device info provider through
        // an internal constructor.
        InitializeUniform(configuration, targetCountry, skipTelemetryEvent, optionalTelemetryData, logger, new MachineInfoProvider());
    }

    /// <inheritdoc/>
    internal override void TrackTelemetry(ILoggingFacility loggingFacility, Dictionary<string, string>? optionalTelemetryData)
    {
        // The "as" cast yields null when the device info provider is any type other than
        // DeviceInfoProvider, such as a test double, so TelemetryEvent then receives null instead
        // of device details.
        TrackEvent(new TelemetryEvent(loggingFacility, _deviceInfoProvider as DeviceInfoProvider, optionalTelemetryData));
    }
}
