using HalProgramCategory = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program.ProgramCategory;
using LogProgramCategory = Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.ProgramCategory;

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
}
