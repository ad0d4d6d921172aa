/*
 * Base for watch analytics events. Each subclass passes its event name and consent on to the
 * anonymous data event, and passes its manufacturer and OS here, where they become a nested device
 * record.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.WatchIntegration.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.WatchIntegration.Models;

internal abstract class WatchEvent : BaseEvents.AnonymousDataEvent
{
    protected WatchEvent(BaseEvents.EventName eventName, IAnonymousConsentDefinition consentDefinition, string watchManufacturer, WatchOperatingSystem watchOperatingSystem) : base(eventName, consentDefinition)
    {
        // Assigns the inherited Device from the values the subclass passed in.
        Device = new WatchDevice(
            manufacturer: watchManufacturer,
            operatingSystem: watchOperatingSystem);
    }

    public sealed class WatchDevice : Device
    {
        private const string WatchDeviceType = "WEARABLE";

        public WatchDevice(string manufacturer, WatchOperatingSystem operatingSystem)
        {
            Manufacturer = manufacturer;
            OperatingSystem = operatingSystem;
        }

        /// <summary>
        /// This is a constant, so every WatchDevice reports WEARABLE whatever its manufacturer or
        /// OS.
        /// </summary>
        public override string Type => WatchDeviceType;
        public string Manufacturer { get; }

        public WatchOperatingSystem OperatingSystem { get; }
    }
}
