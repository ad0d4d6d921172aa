using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

/// <summary>
/// Event sent on Mute State change.
/// </summary>
[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.None,
    ValidFrom = "25H1",
    Purpose = "Used to know how user use Mute feature")]
internal sealed class MutedStateChangedEvent : AnonymousHiEvent
{
    /// <inheritdoc />
    public MutedStateChangedEvent(IAnonymousConsentDefinition consentDefinition, Side? side, int programId, VolumeType volumeType, bool isMuted,
        bool isSplitted, bool isBinaural)
        : base(side, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.MutedStateChanged, consentDefinition)
    {
        IsMerged = GetIsMergedData(isSplitted, isBinaural);
        ProgramId = programId;
        IsMuted = isMuted;
        VolumeType = volumeType;
    }

    public override Version EventVersion => new(2, 0, 0, 0);

    /// <summary>
    /// Gets a value indicating whether the volume sliders was merged / unmerged when switching mute state or if the event was from one connected HI.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H1",
        Comment = "{ \"true\" | \"false\" | \"oneHi\" }",
        Purpose = "Describes if the volume sliders were merged / umerged or if the one HI was connected when the user muted / unmuted hearing instruments")]
    public string IsMerged { get; }

    /// <summary>
    /// Gets Program Id.
    /// Only applies if program is different by HI program , thus propose on Streamer 25.12.2021.
    /// </summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Comment = "1-6", Purpose = "Current program Id")]
    public int ProgramId { get; }

    /// <summary>
    /// Gets a value indicating whether the volumeType is muted or unmuted.
    /// </summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1")]
    public bool IsMuted { get; }

    /// <summary>
    /// Gets the volumeType.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H1",
        Comment = "{ \"Surroundings\" | \"Streaming\" | \"TinnitusMasker\" }",
        Purpose = "Describes which volume type has been muted / unmuted")]
    public VolumeType VolumeType { get; }

    /// <summary>
    /// This maps the slider layout to the documented IsMerged values. A device that is not binaural
    /// is reported as a single hearing instrument, whatever the split flag says.
    /// </summary>
    private static string GetIsMergedData(bool isSplitted, bool isBinaural)
    {
        // The binaural check comes first, because the split state has no meaning when only one
        // hearing instrument is present.
        if (!isBinaural)
        {
            // The casing here decides the text that is sent, so it has to match what consumers of
            // the data dictionary expect.
            return "OneHi";
        }

        // The value is inverted on purpose. Split sliders mean not merged, so isSplitted = true
        // gives "False".
        return isSplitted ? "False" : "True";
    }
}
