/*
 * Common base for event records: stores the HiPort string, set once.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public abstract class BaseHiEvent
{
    protected BaseHiEvent(string port)
    {
        HiPort = port;
    }
    public string HiPort { get; }
}
