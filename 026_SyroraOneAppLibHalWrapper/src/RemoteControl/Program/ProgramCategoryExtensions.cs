/*
 * Maps vendor-specific program categories from the GATT and UTL protocols onto the app's single
 * ProgramCategory enum, folding protocol variants into shared values.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;

public static class ProgramCategoryExtensions
{
    /// <summary>
    /// Both the original and V2 GATT streamer categories collapse to the same app category; any
    /// other GATT value, including unlisted ones, becomes General.
    /// </summary>
    public static ProgramCategory MapToCategory(this GattProgramCategory programCategory)
    {
        return programCategory switch
        {
            GattProgramCategory.TelevisionStreamer => ProgramCategory.TelevisionStreamer,
            GattProgramCategory.TelevisionStreamerV2 => ProgramCategory.TelevisionStreamer,
            GattProgramCategory.GenericStreamer => ProgramCategory.GenericStreamer,
            GattProgramCategory.GenericStreamerV2 => ProgramCategory.GenericStreamer,
            _ => ProgramCategory.General
        };
    }
    
    /// <summary>
    /// UTL has no V2 variants here, so only the two streamer values map directly and everything
    /// else falls back to General.
    /// </summary>
    public static ProgramCategory MapToCategory(this UtlProgramCategory programCategory)
    {
        return programCategory switch
        {
            UtlProgramCategory.TelevisionStreamer => ProgramCategory.TelevisionStreamer,
            UtlProgramCategory.GenericStreamer => ProgramCategory.GenericStreamer,
            _ => ProgramCategory.General
        };
    }
}
