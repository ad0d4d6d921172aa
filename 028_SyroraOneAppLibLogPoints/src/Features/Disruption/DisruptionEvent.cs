/*
 * Defines an anonymous analytics event that reports a disruption. It carries the disruption type,
 * the state in which it was observed, and whether it appeared or disappeared. The constructor sets
 * all three values. Each property, like the class, carries GodzillaDataDictionary metadata giving
 * its purpose, valid-from release and sensitivity.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Disruptions;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.Disruption;

[GodzillaDataDictionary(Purpose = "App performance monitoring", ValidFrom = "23H1", DataSensitivity = Sensitivity.Low)]
internal sealed class DisruptionEvent : AnonymousDataEvent
{
    public DisruptionEvent(IAnonymousConsentDefinition consentDefinition, DisruptionType disruptionType, DisruptionState disruptionState, EventTriggeredBy eventTriggeredBy)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.Disruption, consentDefinition)
    {
        // The three properties are get-only, so an event's values cannot change after
        // construction.
        DisruptionType = disruptionType;
        DisruptionState = disruptionState;
        EventTriggeredBy = eventTriggeredBy;
    }

    public override Version EventVersion => new Version(3, 0, 0, 0);

    [GodzillaDataDictionary(
        Purpose = "Kind of distruption",
        ValidFrom = "23H1",
        Comment = "{ \"BluetoothOff\" | \"AppInBackground\" | \"NetworkDisconnected\" | \"BluetoothPermissionOff\" | ... }",
        DataSensitivity = Sensitivity.Low)]
    public DisruptionType DisruptionType { get; }

    [GodzillaDataDictionary(
        Purpose = "Describes when event occurs",
        ValidFrom = "23H1+",
        Comment = "{ \"AppStart\" | \"StateChanged\" }",
        DataSensitivity = Sensitivity.Low)]
    public DisruptionState DisruptionState { get; }

    [GodzillaDataDictionary(
        Purpose = "Appear - disruption occured,\n Disappear - disruption disappeared",
        ValidFrom = "23H1+",
        DataSensitivity = Sensitivity.Low)]
    public EventTriggeredBy EventTriggeredBy { get; }
}
