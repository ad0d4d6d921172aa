using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

/// <summary>
/// Base Event sent on values change code Equaliser.
/// </summary>
[Open]
[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.None,
    ValidFrom = "23H2",
    Purpose = "Base class for Equaliser events")]
internal class EqualiserValuesChangedEvent : AnonymousDataEvent
{
    /// <summary>
    /// This is the shared constructor for equaliser events. The event name comes from the subclass,
    /// so each derived event keeps the same fields under a different name.
    /// </summary>
    public EqualiserValuesChangedEvent(
        bool restoreUsed,
        BandsLevels entryBandsLevel,
        BandsLevels exitBandsLevel,
        int? programId,
        EventName name,
        IAnonymousConsentDefinition consentDefinition)
        : base(name, consentDefinition)
    {
        // The bool is sent as the text "Yes" or "No" to match the documented values. Changing
        // these strings changes what is reported.
        RestoredUsed = restoreUsed ? "Yes" : "No";
        // The entry levels are the band levels in dB, ordered [Low, Mid, High], at the moment the
        // equaliser was opened.
        EntryBandsLevel = entryBandsLevel;
        // The exit levels use the same [Low, Mid, High] order. Comparing them with the entry
        // levels shows what the user changed.
        ExitBandsLevel = exitBandsLevel;
        // A null program id is passed through unchanged.
        ProgramId = programId;
    }

    /// <summary>
    /// Gets a value array in dB for low, mid and high frequency when entering the equalizer.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H2",
        Comment = "Vector in dB: [Low, Mid, High]",
        Purpose = "Values when entering streaming equalizer")]
    public BandsLevels EntryBandsLevel { get; }

    /// <summary>
    /// Gets a value array in dB for low, mid and high frequency when exiting the equalizer.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H2",
        Comment = "Vector of dB: [Low, Mid, High]",
        Purpose = "Values when exiting streaming equalizer")]
    public BandsLevels ExitBandsLevel { get; }

    /// <summary>
    /// Gets a bool value about restored button.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H2",
        Comment = "{ \"Yes\" | \"No\" }",
        Purpose = "To assess whether the change was caused by restore button")]
    public string RestoredUsed { get; }

    /// <summary>
    /// Gets Program Id.
    /// Only applies if program is different by HI program, thus propose on Streamer 25.12.2021.
    /// </summary>
    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.None,
        ValidFrom = "23H2",
        Comment = "1-6",
        Purpose = "Current Program Id")]
    public int? ProgramId { get; }
}
