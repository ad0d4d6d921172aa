/*
 * Flag-style side values, where Both equals Left | Right (0x01 | 0x02 = 0x03).
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public enum Side
    {
        None = 0x00,
        Left = 0x01,
        Right = 0x02,
        Both = 0x03,
    }
}
