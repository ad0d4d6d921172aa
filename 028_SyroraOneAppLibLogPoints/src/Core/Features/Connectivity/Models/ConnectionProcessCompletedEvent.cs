/*
 * Defines an anonymous analytics event that records how a connection process ended, with a
 * connection status for the left and the right HI and the time the process took. The event name
 * and the consent definition go to the AnonymousDataEvent base. The three properties are set once
 * from the primary-constructor parameters and are read-only after that. The GodzillaDataDictionary
 * attributes record each value's purpose and sensitivity.
 */
using System;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Connectivity.Models;

[GodzillaDataDictionary(
    Purpose = "App performance monitoring",
    ValidFrom = "23H1",
    DataSensitivity = Sensitivity.No)]
internal sealed class ConnectionProcessCompletedEvent(
    IAnonymousConsentDefinition consentDefinition,
    GodzillaHiStatus leftHiStatus, GodzillaHiStatus rightHiStatus, TimeSpan duration
)
    : AnonymousDataEvent(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.ConnectionProcessCompleted, consentDefinition)
{
    /// <summary>
    /// The status is kept exactly as the caller passes it.
    /// </summary>
    [GodzillaDataDictionary(
        Purpose = "Success - HI is connected,\nFailed - HI is expected but not connected,\nNone - when HI is mono",
        Comment = "At least one of both HIs have to be not equal None",
        ValidFrom = "23H1",
        DataSensitivity = Sensitivity.No)]
    public GodzillaHiStatus LeftHIConnectionStatus { get; } = leftHiStatus;

    [GodzillaDataDictionary(
        Purpose = "Success - HI is connected,\nFailed - HI is expected but not connected,\nNone - when HI is mono",
        Comment = "At least one of both HIs have to be not equal None",
        ValidFrom = "23H1",
        DataSensitivity = Sensitivity.No)]
    public GodzillaHiStatus RightHIConnectionStatus { get; } = rightHiStatus;

    /// <summary>
    /// The elapsed time is turned into seconds and rounded to three decimals by Math.Round's
    /// default midpoint-to-even rounding, so 5.0234567 s is stored as 5.023.
    /// </summary>
    [GodzillaDataDictionary(
        Purpose = "Duration of connection process",
        Comment = "e.g.: 5.02345",
        ValidFrom = "23H1",
        DataSensitivity = Sensitivity.No)]
    public double Duration { get; } = Math.Round(duration.TotalSeconds, 3);
}
