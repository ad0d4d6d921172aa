/*
 * Analytics record for a quick-mute or merge action, marked as non-sensitive for app performance
 * monitoring. The constructor copies the program id, volume type, tool type and active flag out of
 * the supplied event data. The base receives the basic sound tools event name and the consent
 * definition.
 */
using Galmeria.DataDriven.Analytics.Base;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

[GodzillaDataDictionary(Comment = "", DataSensitivity = Sensitivity.NonSensitive, Purpose = "App performance monitoring", ValidFrom = "23H1")]
internal sealed class BasicSoundToolUsageEvent : AnonymousDataEvent
{
    public BasicSoundToolUsageEvent(
        IAnonymousConsentDefinition consentDefinition,
        BasicSoundToolUsageEventData eventData)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.BasicSoundToolsUsage, consentDefinition)
    {
        // Values are copied without checks: ProgramId stays null when the data has none, and the
        // string fields are not matched against their documented value sets.
        ProgramId = eventData.ProgramId;
        VolumeType = eventData.VolumeType;
        ToolType = eventData.ToolType;
        IsActive = eventData.IsActive;
    }

    /// <summary>
    /// The 1-6 range is documentation only; nothing here enforces it.
    /// </summary>
    [GodzillaDataDictionary(
        Comment = "1-6",
        DataSensitivity = Sensitivity.NonSensitive,
        Purpose = "Current program Id",
        ValidFrom = "23H1")]
    public int? ProgramId { get; }

    [GodzillaDataDictionary(
        Comment = """{ "Surroundings" | "Streaming" | "TinnitusMasker" }""",
        DataSensitivity = Sensitivity.NonSensitive,
        Purpose = "Describes which volume type was user using when merge / mute happened",
        ValidFrom = "23H1")]
    public string VolumeType { get; }

    [GodzillaDataDictionary(
        Comment = """{ "QuickMute" | "Merge" }""",
        DataSensitivity = Sensitivity.NonSensitive,
        Purpose = "Describes which type of basic sound tool was used",
        ValidFrom = "23H1")]
    public string ToolType { get; }

    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.NonSensitive,
        Purpose = "\"true\" when mute/merge | \"false\" when unmute/unmerge",
        ValidFrom = "23H1")]
    public bool IsActive { get; }
}
