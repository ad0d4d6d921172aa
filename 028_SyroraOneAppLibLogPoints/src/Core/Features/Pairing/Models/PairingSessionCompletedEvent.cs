/*
 * Describes the analytics event for a finished pairing session. It extends AnonymousDataEvent
 * under the PairingSessionCompleted event name and the given consent definition. It carries one
 * GodzillaHiStatus per side, taken from the primary constructor and exposed read-only.
 */
using Galmeria.DataDriven.Analytics.Base;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Pairing.Models;

/// <summary>
/// A pairing session ended, with each side's outcome.
/// </summary>
[GodzillaDataDictionary(
    Purpose = "App performance monitoring",
    ValidFrom = "23H1",
    DataSensitivity = Sensitivity.No)]
internal sealed class PairingSessionCompletedEvent(
    IAnonymousConsentDefinition consentDefinition,
    GodzillaHiStatus leftHiStatus, GodzillaHiStatus rightHiStatus
)
    : AnonymousDataEvent(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.PairingSessionCompleted, consentDefinition)
{
    /// <summary>
    /// Set once from leftHiStatus. The attribute's Purpose text gives the meaning of each value for
    /// the data dictionary.
    /// </summary>
    [GodzillaDataDictionary(
        Purpose = "Success - HI is connected,\nFailed - HI is expected but not connected,\nNone - when HI is mono",
        ValidFrom = "23H1",
        DataSensitivity = Sensitivity.No)]
    public GodzillaHiStatus LeftHIConnectionStatus { get; } = leftHiStatus;

    /// <summary>
    /// Mirrors LeftHIConnectionStatus for the right instrument, from rightHiStatus.
    /// </summary>
    [GodzillaDataDictionary(
        Purpose = "Success - HI is connected,\nFailed - HI is expected but not connected,\nNone - when HI is mono",
        ValidFrom = "23H1",
        DataSensitivity = Sensitivity.No)]
    public GodzillaHiStatus RightHIConnectionStatus { get; } = rightHiStatus;
}
