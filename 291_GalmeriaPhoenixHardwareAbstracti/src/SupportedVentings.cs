/*
 * Basic aliases Base at 1; None takes 3, after Extended.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public enum SupportedVentings
    {
        Unknown = 0,
        Base = 1,
        Extended = 2,
        Basic = Base,
        None = 3
    }
}
