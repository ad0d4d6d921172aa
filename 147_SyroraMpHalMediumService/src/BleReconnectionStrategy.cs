/*
 * Lists the BLE reconnection strategies that a medium reports and that callers request.
 */
namespace Syrora.MpHal.MediumService
{
    public enum BleReconnectionStrategy
    {
        Implicit,
        Explicit,
        Undefined,
        UTL,
    }
}
