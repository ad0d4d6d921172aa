/*
 * Reconnect kinds 0 to 6; None is zero, the default.
 */
namespace Syrora.MpHal.ChipService
{
    public enum ReconnectType
    {
        None = 0,
        Gatt = 1,
        UTL = 2,
        DeviceUpdate = 3,
        CriticalUpdate = 4,
        Verify = 5,
        Restore = 6,
    }
}
