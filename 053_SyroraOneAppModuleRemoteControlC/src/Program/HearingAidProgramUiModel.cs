/*
 * Record that copies a program's seven constructor values into the base HearingAidProgram and adds
 * a mutable IsSelected flag.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program;

public record HearingAidProgramUiModel(HearingAidProgram program)
    : HearingAidProgram(program.Id, program.Name, program.ProgramCategory, program.IsBoostable, program.IsTinnitus, program.IsMicInput,
        program.ProgramPresence)
{
    public bool IsSelected { get; set; }
}
