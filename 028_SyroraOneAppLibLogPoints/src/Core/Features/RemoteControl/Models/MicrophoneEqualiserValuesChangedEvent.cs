/*
 * Adds no fields of its own. It fixes the event name to the microphone equaliser usage value and
 * hands every other argument to EqualiserValuesChangedEvent, which maps the restore flag to Yes or
 * No and stores the rest.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

/// <summary>
/// Event sent on values change code Equaliser.
/// </summary>
[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.None,
    ValidFrom = "23H2",
    Purpose = "App performance monitoring")]
internal sealed class MicrophoneEqualiserValuesChangedEvent : EqualiserValuesChangedEvent
{
    /// <summary>
    /// Arguments pass through unchanged in the base constructor's order, with the event name placed
    /// just before the consent definition.
    /// </summary>
    public MicrophoneEqualiserValuesChangedEvent(
        bool restoreUsed,
        BandsLevels entryBandsLevel,
        BandsLevels exitBandsLevel,
        int? programId,
        IAnonymousConsentDefinition consentDefinition)
        : base(restoreUsed, entryBandsLevel, exitBandsLevel, programId, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.MicrophoneEqualizerUsage, consentDefinition)
    {
    }
}
