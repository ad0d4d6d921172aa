/*
 * Carries one background life time measurement as an anonymous data event under the background
 * life time event name, with the consent definition the caller passes. The six constructor values
 * go into get-only properties, so an event cannot change after it is built. The class and each
 * property carry the data dictionary attribute with no sensitivity.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.MobileDevice.Models;

/// <summary>
/// How long the app lived in the background before it came back or was killed, with the phone's state then.
/// </summary>
[GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "App background life time monitoring")]
internal sealed class BackgroundLifeTimeEvent(
    IAnonymousConsentDefinition consentDefinition,
    double backgroundLifeTimeSec, int batteryLevel, bool? isLowPowerModeEnabled, string bucket, bool isBackgroundRefreshEnabled, bool isKilled)
    : AnonymousDataEvent(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.BackgroundLifeTime, consentDefinition)
{
    /// <summary>
    /// A double, so fractions of a second are kept.
    /// </summary>
    [GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "Seconds the app spent in the background")]
    public double BackgroundLifeTimeSec { get; } = backgroundLifeTimeSec;

    /// <summary>
    /// Kept exactly as the caller passes it, because the constructor checks no range.
    /// </summary>
    [GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "Phone battery level in percent")]
    public int BatteryLevel { get; } = batteryLevel;

    /// <summary>
    /// Null stands for an unknown low power mode, which is kept apart from false.
    /// </summary>
    [GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "Phone low power mode, when known")]
    public bool? IsLowPowerModeEnabled { get; } = isLowPowerModeEnabled;

    /// <summary>
    /// Stored as given, because no check is made on the string here.
    /// </summary>
    [GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "The app's standby bucket")]
    public string Bucket { get; } = bucket;

    [GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "Background refresh allowed for the app")]
    public bool IsBackgroundRefreshEnabled { get; } = isBackgroundRefreshEnabled;

    [GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "The app was killed while in the background")]
    public bool IsKilled { get; } = isKilled;
}
