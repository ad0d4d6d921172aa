/*
 * Supplies the analytics base class with device and machine details read from the .NET runtime and
 * the operating system, and sends its telemetry as a LogPointsTelemetryEvent. The device provider
 * is handed to the base constructor. The machine provider is created on each Initialize call and
 * passed to InitializeUniform.
 */
using System.Runtime.InteropServices;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base.Logging;
using Galmeria.DataDriven.Analytics.Config;
using Galmeria.DataDriven.Analytics.Telemetry;

namespace Syrora.OneApp.Lib.LogPoints.Core;

/// <summary>
/// The analytics engine for the app where its Android platform build (Galmeria.DataDriven.Analytics
/// .Analytics) does not run: device and machine details come from the .NET runtime.
/// </summary>
internal sealed class LogPointsAnalytics : AnalyticsUniform
{
    public LogPointsAnalytics(ISettingsProvider settingsProvider)
        : base(settingsProvider, new RuntimeDeviceInfoProvider())
    {
    }

    public override void Initialize(AnalyticsConfiguration configuration, string targetCountry, bool skipTelemetryEvent = false,
        Dictionary<string, string>? optionalTelemetryData = null, ILogger? logger = null)
    {
        InitializeUniform(configuration, targetCountry, skipTelemetryEvent, optionalTelemetryData, logger, new RuntimeMachineInfoProvider());
    }

    /// <summary>
    /// Telemetry goes through the ordinary TrackEvent path, using the base class's
    /// _deviceInfoProvider.
    /// </summary>
    internal override void TrackTelemetry(ILoggingFacility loggingFacility, Dictionary<string, string>? optionalTelemetryData)
    {
        TrackEvent(new LogPointsTelemetryEvent(loggingFacility, _deviceInfoProvider, optionalTelemetryData));
    }

    private sealed class LogPointsTelemetryEvent : TelemetryEventBase
    {
        public LogPointsTelemetryEvent(ILoggingFacility logger, IDeviceInfoProviderBase deviceInfoProvider, Dictionary<string, string>? optionalData)
            : base(logger, deviceInfoProvider, optionalData)
        {
        }

        /// <summary>
        /// A fixed event name for every telemetry event from this engine.
        /// </summary>
        public override string EventName => "TelemetryEvent";
    }

    private sealed class RuntimeDeviceInfoProvider : IDeviceInfoProviderBase
    {
        public string OSFullName => RuntimeInformation.OSDescription;

        /// <summary>
        /// TotalAvailableMemoryBytes is a long. Math.Max clamps a negative value to 0 before the
        /// cast, which would otherwise wrap, so -1 would become 18446744073709551615.
        /// </summary>
        public ulong TotalPhysicalMemory => (ulong)Math.Max(0, GC.GetGCMemoryInfo().TotalAvailableMemoryBytes);

        public string Processor => RuntimeInformation.ProcessArchitecture.ToString();

        public string DeviceModelName => Environment.MachineName;

        public string UplinkType => string.Empty;

        public string DevicePlatform => RuntimeInformation.RuntimeIdentifier;

        public ScreenInfo ScreenResolution => new ScreenInfo();
    }

    /// <summary>The machine's identifiers: the system's machine id where it has one, and its name.</summary>
    private sealed class RuntimeMachineInfoProvider : IMachineInfoProvider
    {
        private const string MachineIdFile = "/etc/machine-id";

        public string[] GetInfos()
        {
            // Trim drops the trailing newline the file usually ends with. Where the file is
            // missing, the first entry is an empty string and only the machine name identifies the
            // machine.
            var machineId = File.Exists(MachineIdFile) ? File.ReadAllText(MachineIdFile).Trim() : string.Empty;
            return new[] { machineId, Environment.MachineName };
        }
    }
}
