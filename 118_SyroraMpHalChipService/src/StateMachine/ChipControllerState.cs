/*
 * Controller states: Uninitialized, Interactive, Exclusive, Faulted, DeviceUpdate, or Dfi.
 */
namespace Syrora.MpHal.ChipService.StateMachine
{
    public enum ChipControllerState
    {
        Uninitialized,
        Interactive,
        Exclusive,
        Faulted,
        DeviceUpdate,
        Dfi
    }
}
