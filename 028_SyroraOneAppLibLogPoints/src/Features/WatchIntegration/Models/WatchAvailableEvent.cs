/*
 * Defines an anonymous watch event whose manufacturer and operating system are fixed constants, so
 * callers supply only consent.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.WatchIntegration.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.LogPoints.Core.Features.WatchIntegration.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.WatchIntegration.Models;

[GodzillaDataDictionary(
    ValidFrom = "24.2",
    DataSensitivity = Sensitivity.ContainsNoPersonalData,
    Comment = "Triggered on app start if the EndUser has Apple Watch paired with iPhone.",
    Purpose = "App performance monitoring")]
internal sealed class WatchAvailableEvent :
    WatchEvent
{
    /// <summary>
    /// Constant passed to the base constructor as the manufacturer.
    /// </summary>
    private const string WatchManufacturer = "Apple";
    private const WatchOperatingSystem WatchOperatingSystem = Contracts.Features.WatchIntegration.Models.WatchOperatingSystem.WatchOs;
    /// <summary>
    /// Overrides the base event's version with 2.0.0.0.
    /// </summary>
    public override Version EventVersion { get; } = new Version(2, 0, 0, 0);

    /// <summary>
    /// The event name, manufacturer and operating system are fixed here and handed to the base
    /// WatchEvent.
    /// </summary>
    public WatchAvailableEvent(IAnonymousConsentDefinition consentDefinition) : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.WatchAvailable,
        consentDefinition, WatchManufacturer, WatchOperatingSystem)
    {

    }
}
