using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

/// <summary>
/// Event sent on Bluetooth iPhone mic state changed.
/// </summary>
[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.None,
    ValidFrom = "25H1",
    Purpose = "Used to monitor how users use iPhone mic feature")]
internal sealed class PhoneMicStateEvent : AnonymousDataEvent
{
    /// <summary>
    /// The consent definition goes to the base event, so the event is sent only with anonymous-data
    /// consent.
    /// </summary>
    public PhoneMicStateEvent(
        IAnonymousConsentDefinition consentDefinition,
        PhoneMicState state,
        int? programId)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.iPhoneMicState, consentDefinition)
    {
        // This sends the PhoneMicState member name as text, with "Enabled" and "Disabled"
        // documented. Renaming a member changes the value sent.
        State = state.ToString();
        // A null program id is kept as it is. The documented range is 1-6.
        ProgramId = programId;
    }

    /// <inheritdoc />
    public override Version EventVersion => new(2, 0, 0, 0);

    /// <summary>
    /// Gets the State of Phone Mic State.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "25H1",
        Comment = "{ \"Enabled\"| \"Disabled\" }",
        Purpose = "Current state of iPhoneMic")]
    public string State { get; }

    /// <summary>
    /// Gets Program Id.
    /// Only applies if program is different by HI program, thus propose on Streamer 25.12.2021.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H1",
        Comment = "1-6",
        Purpose = "Current program Id")]
    public int? ProgramId { get; }
}
