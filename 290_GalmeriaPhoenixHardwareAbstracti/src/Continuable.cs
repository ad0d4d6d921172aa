/*
 * Two-value outcome telling a caller whether to continue or stop; Ok is an alias equal to
 * CanContinue.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public enum Continuable
    {
        CanContinue,
        ShouldStop,
        Ok = CanContinue
    }
}
