/*
 * Carries one volume change from the watch: the program, volume source, side and new level, read
 * from JSON through the marked constructor into read-only properties.
 */
using Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Volume;

public sealed class ChangeVolumeWatchIntent : WatchIntentBase
{
    [JsonConstructor]
    public ChangeVolumeWatchIntent(DateTime timestamp, string programId, WatchVolumeSourceType volumeSource, WatchSide side, int newVolume) : base(timestamp)
    {
        ProgramId = programId;
        VolumeSource = volumeSource;
        Side = side;
        NewVolume = newVolume;
    }

    [JsonPropertyName("programId")]
    public string ProgramId { get; }
    [JsonPropertyName("volumeSource")]
    public WatchVolumeSourceType VolumeSource { get; }
    [JsonPropertyName("side")]
    public WatchSide Side { get; }
    /// <summary>
    /// The JSON key for this value is "newValue", not "newVolume".
    /// </summary>
    [JsonPropertyName("newValue")]
    public int NewVolume { get; }
}
