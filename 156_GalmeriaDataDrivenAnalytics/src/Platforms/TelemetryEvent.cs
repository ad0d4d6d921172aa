using System.Collections.Generic;
using Galmeria.DataDriven.Analytics.Base.Logging;
using Galmeria.DataDriven.Analytics.Telemetry;

namespace Galmeria.DataDriven.Analytics.Platforms
{
    /// <summary>
    /// Describes telemetry event attributes of current platform.
    /// </summary>
    class TelemetryEvent : TelemetryEventBase
    {
        /// <summary>
        /// Creates an instance of <see cref="TelemetryEvent"/>.
        /// </summary>
        /// <param name="logger">Logging facility.</param>
        /// <param name="deviceInfoProvider">Screen telemetry provider.</param>
        /// <param name="optionalData">Optional data added to telemetry.</param>
        internal TelemetryEvent(ILoggingFacility logger, IDeviceInfoProvider deviceInfoProvider, Dictionary<string, string>? optionalData = null)
            : base(logger, deviceInfoProvider, optionalData)
        {
        }

        /// <summary>
        /// Sets the name of the telemetry.
        /// </summary>
        public override string EventName => nameof(TelemetryEvent);

        /// <summary>
        /// <inheritdoc cref="IDeviceInfoProvider.MainDisplay"/>.
        /// </summary>
        public MainDisplay? MainDisplay => TryGetObjectTelemetryValue(() => (this.DeviceInfoProvider as IDeviceInfoProvider)!.MainDisplay);

        /// <summary>
        /// <inheritdoc cref="IDeviceInfoProvider.DeviceIdiom"/>.
        /// </summary>
        public string? DeviceIdiom => TryGetStringTelemetryValue(() => (this.DeviceInfoProvider as IDeviceInfoProvider)!.DeviceIdiom);

        /// <summary>
        /// <inheritdoc cref="IDeviceInfoProvider.DeviceManufacturer"/>.
        /// </summary>
        public string? DeviceManufacturer => TryGetStringTelemetryValue(() => (this.DeviceInfoProvider as IDeviceInfoProvider)!.DeviceManufacturer);
        /// <summary>
        /// <inheritdoc cref="IDeviceInfoProvider.DeviceType"/>.
        /// </summary>
        public string? DeviceType => TryGetStringTelemetryValue(() => (this.DeviceInfoProvider as IDeviceInfoProvider)!.DeviceType);
    }
}
