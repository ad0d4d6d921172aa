/*
 * Signals that the watch app was installed, as an anonymous analytics event. The event carries no
 * data of its own beyond what the base builds from the WatchAppInstalled name, the consent
 * definition and a fixed Apple/watchOS device.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.WatchIntegration.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.WatchIntegration.Models;

[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.Anonymous,
    Purpose = "App performance monitoring",
    ValidFrom = "23H1+")]
internal sealed class WatchAppInstalledEvent : WatchEvent
{
    private const string WatchManufacturer = "Apple";
    private const WatchOperatingSystem WatchOperatingSystem = Contracts.Features.WatchIntegration.Models.WatchOperatingSystem.WatchOs;

    /// <summary>
    /// Only consent comes from the caller, and every other base argument is fixed in this class.
    /// </summary>
    public WatchAppInstalledEvent(IAnonymousConsentDefinition consentDefinition)
        : base(
            eventName: BaseEvents.EventName.WatchAppInstalled,
            consentDefinition: consentDefinition,
            watchManufacturer: WatchManufacturer,
            watchOperatingSystem: WatchOperatingSystem)
    {
    }
}
