using System;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// Merges the left and right volume into the one value the merged slider shows and sends.
/// </summary>
public static class VolumeCalculator
{
    /// <summary>
    /// The lower of both values; a missing side leaves the other one.
    /// </summary>
    public static int? CalculateMin(int? left, int? right)
    {
        if (left is null)
        {
            return right;
        }

        return right is null ? left : Math.Min(left.Value, right.Value);
    }

    /// <summary>
    /// Muted when any side is muted; null when neither side tells.
    /// </summary>
    public static bool? MergedMute(bool? left, bool? right)
    {
        if (left is null && right is null)
        {
            return null;
        }

        return left == true || right == true;
    }

    /// <summary>
    /// The range both sides allow and the lower value; null without any side.
    /// </summary>
    public static VolumeData? GetMergedData(VolumeMergedModel model)
    {
        if (model?.Left is null && model?.Right is null)
        {
            return null;
        }

        if (model.Left is null || model.Right is null)
        {
            return model.Left ?? model.Right;
        }

        return new VolumeData(
            Math.Max(model.Left.Minimum, model.Right.Minimum),
            Math.Min(model.Left.Maximum, model.Right.Maximum),
            CalculateMin(model.Left.Value, model.Right.Value).Value,
            MergedMute(model.Left.IsMuted, model.Right.IsMuted) == true);
    }

    /// <summary>
    /// The merged slider model; the value and mute state given (the side updated last) lead,
    /// else the lower value and the most restrictive mute state.
    /// </summary>
    public static VolumeDataModel GetMergedVolume(VolumeData? left, VolumeData? right, int? value = null, bool? isMuted = null)
    {
        var merged = GetMergedData(new VolumeMergedModel(left, right));

        if (merged is null)
        {
            return new VolumeDataModel();
        }

        return new VolumeDataModel(merged.Minimum, merged.Maximum, value ?? merged.Value, isMuted ?? merged.IsMuted);
    }
}
