using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using HalProgramCategory = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program.ProgramCategory;
using HalVolumeSource = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource;
using LogProgramCategory = Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.ProgramCategory;
using VolumeType = Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.VolumeType;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Helpers;

/// <summary>
/// Maps remote control values to the log point values.
/// </summary>
public static class LogPointsConverters
{
    /// <summary>
    /// The streamer categories keep their kind; every other program logs as General.
    /// </summary>
    public static LogProgramCategory ToGodzillaProgramCategory(HalProgramCategory programCategory) => programCategory switch
    {
        HalProgramCategory.TelevisionStreamer => LogProgramCategory.TelevisionStreamer,
        HalProgramCategory.GenericStreamer => LogProgramCategory.GenericStreamer,
        _ => LogProgramCategory.General
    };

    /// <summary>
    /// The log's volume type of a volume; a source it does not list is Undefined.
    /// </summary>
    public static VolumeType ToGodzillaVolumeSource(this HalVolumeSource volumeSource) => volumeSource switch
    {
        HalVolumeSource.Main => VolumeType.Surroundings,
        HalVolumeSource.Streaming => VolumeType.Streaming,
        HalVolumeSource.Tinnitus => VolumeType.TinnitusMasker,
        _ => VolumeType.Undefined
    };

    /// <summary>
    /// The volume type as the basic sound tool event names it ("Surroundings", "Streaming", "TinnitusMasker").
    /// </summary>
    public static string ToVolumeTypeString(HalVolumeSource volumeSource) => volumeSource.ToGodzillaVolumeSource().ToString();

    /// <summary>
    /// The basic sound tool's name and whether it is on: quick mute is on when muted, merge when the sliders are merged.
    /// </summary>
    public static (string type, bool isAuto) GetToolData(FeatureType featureType, bool isActive, bool isMerged) =>
        featureType == FeatureType.VolumeMergedSplit ? ("Merge", isMerged) : ("QuickMute", isActive);
}
