using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program;

public static class ProgramExtensions
{
    /// <summary>
    /// A program with a special mode (streaming or tinnitus) gets the volume source choice and its notice in the
    /// sound control; other programs have the surroundings volume only.
    /// </summary>
    public static bool SupportsSpecialMode(this HearingAidProgram program) =>
        program != null && (program.IsTinnitus || program.SupportsStreaming());
}
