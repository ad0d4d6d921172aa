/*
 * Describes a hearing-aid program and derives, from its category and tinnitus flag, whether it can
 * take streaming or a remote microphone.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

public record HearingAidProgram(int Id, string Name, ProgramCategory ProgramCategory, bool IsBoostable, bool IsTinnitus,
    bool? IsMicInput, ProgramPresence ProgramPresence);

public static class HearingAidProgramExtensions
{
    /// <summary>
    /// A null program gives false, because the null-conditional yields no category.
    /// </summary>
    public static bool SupportsStreaming(this HearingAidProgram program) => program?.ProgramCategory is ProgramCategory.TelevisionStreamer or ProgramCategory.GenericStreamer;

    public static bool SupportsRemoteMic(this HearingAidProgram program) => !program.IsTinnitus && !program.SupportsStreaming();
}
