using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Program;

/// <summary>
/// Intent that carries a new sound booster state to be set in the hearing instrument.
/// </summary>
public class ChangeSoundBoosterWatchIntent : WatchIntentBase
{
    /// <summary>
    /// Program index for the program in which sound booster is to be set.
    /// </summary>
    [JsonPropertyName("programId")]
    public string ProgramId { get; }

    /// <summary>
    /// New state for the sound booster.
    /// </summary>
    [JsonPropertyName("newValue")]
    public bool IsEnabled { get; }

    /// <summary>
    /// Initializes a new instance of a <see cref="ChangeSoundBoosterWatchIntent"/>.
    /// </summary>
    /// <param name="timestamp">Time of when this intent was created.</param>
    /// <param name="programId">ID for the program in which sound booster is to be set.</param>
    /// <param name="isEnabled">New state for the sound booster.</param>
    [JsonConstructor]
    public ChangeSoundBoosterWatchIntent(DateTime timestamp, string programId, bool isEnabled) : base(timestamp)
    {
        // The program id is kept as a string, as in ChangeProgramWatchIntent, and needs the same
        // parsing before use.
        ProgramId = programId;
        // The JSON field for this value is "newValue", not "isEnabled", so the watch side must
        // keep that name.
        IsEnabled = isEnabled;
    }
}
