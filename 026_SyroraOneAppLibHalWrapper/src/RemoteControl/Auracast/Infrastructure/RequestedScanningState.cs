/*
 * Requested scanning states with explicit values, where the default is Stopped.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;

public enum RequestedScanningState
{
    Stopped = 0,
    Started = 1,
    Continued = 2
}
