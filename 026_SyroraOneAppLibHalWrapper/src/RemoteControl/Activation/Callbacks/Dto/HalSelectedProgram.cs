/*
 * Event naming the selected program by integer ID for one HiPort.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalSelectedProgram : BaseHiEvent
{
    public HalSelectedProgram(string hiPort, int programId) : base(hiPort)
    {
        ProgramId = programId;
    }
    public int ProgramId { get; }
}
