/*
 * Event carrying only a HiPort, with no program data attached.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalAvailablePrograms : BaseHiEvent 
{
    public HalAvailablePrograms(string port) : base(port) { }
}
