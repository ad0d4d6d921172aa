/*
 * Event reporting one side's selected program id, which may be null.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

public sealed class SelectedProgramEvent(
    Side side,
    int? programId) : HiEvent(side)
{
    public int? ProgramId { get; } = programId;
}
