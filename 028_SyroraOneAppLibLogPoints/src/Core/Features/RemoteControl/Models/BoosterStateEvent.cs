using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

/// <summary>
/// Event sent on sound booster state change.
/// </summary>
[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.None,
    ValidFrom = "25H1",
    Purpose = "Used to know what is the usage of SoundBooster feature")]
internal sealed class BoosterStateEvent : AnonymousDataEvent
{
    /// <summary>
    /// The consent definition is handed to the base event, so this event is only sent when the user
    /// has given anonymous-data consent.
    /// </summary>
    public BoosterStateEvent(
        IAnonymousConsentDefinition consentDefinition,
        BoosterState state,
        int? programId)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.BoosterState, consentDefinition)
    {
        // This stores the enum member name as text, so renaming a BoosterState member changes the
        // value sent. The documented values are "Enabled" and "Disabled".
        State = state.ToString();
        // A null program id is kept as it is. The documented range is 1-6.
        ProgramId = programId;
    }

    /// <inheritdoc />
    public override Version EventVersion => new(2, 0, 0, 0);

    /// <summary>
    /// Gets current State of sound Booster.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "25H1",
        Comment = "{ \"Enabled\" | \"Disabled\" }",
        Purpose = "Current state of Sound Booster")]
    public string State { get; }

    /// <summary>
    /// Gets ProgramId.
    /// Only applies if program is different by HI program, thus propose on Streamer 25.12.2021.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H1",
        Comment = "1-6",
        Purpose = "Current program Id")]
    public int? ProgramId { get; }
}
