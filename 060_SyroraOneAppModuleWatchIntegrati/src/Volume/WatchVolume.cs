/*
 * Defines the immutable volume model sent as JSON to the watch, nested in four levels. A single
 * reading with range and mute flag is paired with an interruption, three of those pairs make the
 * surroundings, tinnitus and streaming sources, and a left and right set with a merge status make
 * the full state. Every level overrides Equals and GetHashCode over its stored properties, so
 * separately built instances with the same contents compare equal and hash alike.
 */
using Syrora.OneApp.Module.WatchIntegration.Core.HI;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Volume;


public class WatchVolumeDto(int min, int max, int current, bool isMuted)
{
    [JsonPropertyName("min")]
    public int Min { get; } = min;
    [JsonPropertyName("max")]
    public int Max { get; } = max;
    [JsonPropertyName("current")]
    public int Current { get; } = current;
    [JsonPropertyName("muted")]
    public bool IsMuted { get; } = isMuted;

    /// <summary>
    /// Hashes the same four values that Equals compares, so equal instances get equal hash codes.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Min, Max, Current, IsMuted);
    }

    public override bool Equals(object? obj)
    {
        // Null or any object that is not a WatchVolumeDto is unequal.
        if (obj is WatchVolumeDto volume)
        {
            return Min.Equals(volume.Min) &&
                Max.Equals(volume.Max) &&
                Current.Equals(volume.Current) &&
                IsMuted.Equals(volume.IsMuted);
        }

        return false;
    }
}

public class WatchVolumeSourceDto(WatchVolumeDto watchVolume, WatchInterruptionDto watchInterruption)
{
    [JsonPropertyName("volume")]
    public WatchVolumeDto WatchVolume { get; } = watchVolume;
    [JsonPropertyName("interruption")]
    public WatchInterruptionDto WatchInterruption { get; } = watchInterruption;

    public override int GetHashCode()
    {
        return HashCode.Combine(WatchVolume, WatchInterruption);
    }
    public override bool Equals(object? obj)
    {
        if (obj is WatchVolumeSourceDto dto)
        {
            // The ?. and ?? pattern treats two nulls as equal and a null against a value as
            // unequal, without dereferencing null.
            return (WatchVolume?.Equals(dto.WatchVolume) ?? (dto.WatchVolume == null)) &&
                (WatchInterruption?.Equals(dto.WatchInterruption) ?? (dto.WatchInterruption == null));
        }
        return false;
    }
}

public class WatchVolumeSources(WatchVolumeSourceDto surroundings, WatchVolumeSourceDto tinnitus, WatchVolumeSourceDto streaming)
{
    [JsonPropertyName("surroundings")]
    public WatchVolumeSourceDto Surroundings { get; } = surroundings;
    [JsonPropertyName("tinnitus")]
    public WatchVolumeSourceDto Tinnitus { get; } = tinnitus;
    [JsonPropertyName("streaming")]
    public WatchVolumeSourceDto Streaming { get; } = streaming;

    public override int GetHashCode()
    {
        return HashCode.Combine(Surroundings, Tinnitus, Streaming);
    }
    public override bool Equals(object? obj)
    {
        if (obj is WatchVolumeSources dto)
        {
            // Tinnitus and Streaming may be null on either side and use the same null-aware
            // comparison.
            return Surroundings.Equals(dto.Surroundings) &&
                (Tinnitus?.Equals(dto.Tinnitus) ?? (dto.Tinnitus == null)) &&
                (Streaming?.Equals(dto.Streaming) ?? (dto.Streaming == null));
        }
        return false;
    }
}

public class WatchVolumeState(WatchVolumeSources? left, WatchVolumeSources? right, WatchVolumeMergeStatus volumeMergeStatus)
{
    [JsonPropertyName("mergeState")]
    public WatchVolumeMergeStatus VolumeMergeStatus { get; } = volumeMergeStatus;
    [JsonPropertyName("left")]
    public WatchVolumeSources? Left { get; } = left;
    [JsonPropertyName("right")]
    public WatchVolumeSources? Right { get; } = right;
    [JsonPropertyName("merged")]
    public WatchVolumeSources? Merged => Left ?? Right;

    public override int GetHashCode()
    {
        return HashCode.Combine(VolumeMergeStatus, Left, Right);
    }
    public override bool Equals(object? obj)
    {
        if (obj is WatchVolumeState dto)
        {
            return VolumeMergeStatus.Equals(dto.VolumeMergeStatus) &&
                (Left?.Equals(dto.Left) ?? (dto.Left == null)) &&
                (Right?.Equals(dto.Right) ?? (dto.Right == null));
        }
        return false;
    }
}
