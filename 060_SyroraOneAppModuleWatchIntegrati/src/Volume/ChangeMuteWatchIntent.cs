/*
 * Holds a mute change sent by the watch as JSON, naming the program, volume source and side; the
 * dispatcher deserializes it and converts it into a ChangeMuteRequest marked as coming from the
 * wearable.
 */
using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Volume;

public class ChangeMuteWatchIntent : WatchIntentBase
{
    [JsonPropertyName("programId")]
    public string ProgramId { get; }

    [JsonPropertyName("volumeSource")]
    public WatchVolumeSourceType VolumeSource { get; }

    [JsonPropertyName("side")]
    public WatchSide Side { get; }

    /// <summary>
    /// The watch sends the mute flag under the JSON key newValue, not isMuted.
    /// </summary>
    [JsonPropertyName("newValue")]
    public bool IsMuted { get; }

    [JsonConstructor]
    public ChangeMuteWatchIntent(DateTime timestamp, string programId, WatchVolumeSourceType volumeSource, WatchSide side, bool isMuted)
        : base(timestamp)
    {
        ProgramId = programId;
        VolumeSource = volumeSource;
        Side = side;
        IsMuted = isMuted;
    }
}
