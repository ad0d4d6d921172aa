/*
 * Analytics event recorded when the active TV adapter or edu mic device changes. It carries only
 * the trigger source, and the base receives the event name and the consent definition.
 */
using Galmeria.DataDriven.Analytics.Base;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

internal class ActiveTvaOrEduMicChangedEvent : AnonymousDataEvent
{
    public ActiveTvaOrEduMicChangedEvent(
        IAnonymousConsentDefinition consentDefinition,
        ActiveTvaOrEduMicChangedEventSource triggerSource)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.ActiveTVAOrEduMicChanged, consentDefinition)
    {
        // The enum is stored by its member name, so a member named DeviceList is recorded as the
        // string "DeviceList"; an undefined numeric value would be written as digits.
        TriggerSource = triggerSource.ToString();
    }

    [GodzillaDataDictionary(
        Comment =
            """
            DeviceList - active device changed by selecting given device on bonding list
            External - active device changed outside the app
            """,
        DataSensitivity = Sensitivity.NonSensitive,
        Purpose = "Performance monitoring. Describes what triggered active device change",
        ValidFrom = "23H1")]
    public string TriggerSource { get; }
}
