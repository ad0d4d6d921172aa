using Galmeria.DataDriven.Analytics.Telemetry;

namespace Galmeria.DataDriven.Analytics.Platforms
{
    /// <summary>
    /// Describes device specific information telemetry provider.
    /// </summary>
    interface IDeviceInfoProvider : IDeviceInfoProviderBase
    {
        /// <summary>
        /// <see cref="MainDisplay"/>.
        /// </summary>
        public MainDisplay? MainDisplay { get; }
        /// <summary>
        /// Gets the device idiom.
        /// </summary>
        public string? DeviceIdiom { get; }
        /// <summary>
        /// Gets the device manifactured.
        /// </summary>
        public string? DeviceManufacturer { get; }
        /// <summary>
        /// Gets the device type.
        /// </summary>
        public string? DeviceType { get; }
    }
}
