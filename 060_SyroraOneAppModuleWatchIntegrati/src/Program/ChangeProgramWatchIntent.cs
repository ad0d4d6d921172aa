using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Program;

/// <summary>
/// Intent that carries a new program index to be set in the hearing instrument.
/// </summary>
public sealed class ChangeProgramWatchIntent : WatchIntentBase
{
    /// <summary>
    /// Index for the new program to be set.
    /// </summary>
    [JsonPropertyName("programId")]
    public string ProgramId { get; }

    /// <summary>
    /// Initializes a new instance of a <see cref="ChangeProgramWatchIntent"/>.
    /// </summary>
    /// <param name="timestamp">Time of when this intent was created.</param>
    /// <param name="programId">Index for the new program to be set.</param>
    [JsonConstructor]
    public ChangeProgramWatchIntent(DateTime timestamp, string programId) : base(timestamp)
    {
        // The id travels as a string in JSON even though ChangeProgramRequest holds an int, so it
        // has to be parsed before it can be used, and parsing can fail.
        ProgramId = programId;
    }
}
