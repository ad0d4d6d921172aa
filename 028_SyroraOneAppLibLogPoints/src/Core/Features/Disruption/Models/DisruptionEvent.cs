/*
 * Analytics record for one disruption logpoint, marked as non-sensitive anonymous data for app
 * performance monitoring. It holds the disruption kind, whether the disruption appeared or
 * disappeared, and what triggered the logging. The base type receives the disruption event name
 * and the consent definition that governs the event.
 */
using System;
using Galmeria.DataDriven.Analytics.Base;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Disruption.Models;

[GodzillaDataDictionary(DataSensitivity = Sensitivity.NonSensitive, Purpose = "App performance monitoring", ValidFrom = "23H1")]
internal class DisruptionEvent : AnonymousDataEvent
{
    /// <summary>
    /// Values are stored as given with no validation, so any enum value passes through unchanged.
    /// </summary>
    public DisruptionEvent(
        IAnonymousConsentDefinition consentDefinition,
        DisruptionType disruptionType,
        DisruptionState disruptionState,
        EventTriggeredBy eventTriggeredBy)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.Disruption, consentDefinition)
    {
        DisruptionType = disruptionType;
        DisruptionState = disruptionState;
        EventTriggeredBy = eventTriggeredBy;
    }

    public override Version EventVersion => new(3, 0, 0, 0);

    [GodzillaDataDictionary(
        Comment = """{ "BluetoothOff" | "AppInBackground" | "NetworkDisconnected" | "BluetoothPermissionOff" | ... }""",
        DataSensitivity = Sensitivity.NonSensitive,
        Purpose = "Kind of distruption",
        ValidFrom = "23H1")]
    public DisruptionType DisruptionType { get; }

    [GodzillaDataDictionary(
        Comment = """{ "AppStart" | "StateChanged" }""",
        DataSensitivity = Sensitivity.NonSensitive,
        Purpose = "Describes when event occurs",
        ValidFrom = "23H1+")]
    public DisruptionState DisruptionState { get; }

    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.NonSensitive,
        Purpose = """
                  Appear - disruption occured,
                  Disappear - disruption disappeared
                  """,
        ValidFrom = "23H1+")]
    public EventTriggeredBy EventTriggeredBy { get; }
}
