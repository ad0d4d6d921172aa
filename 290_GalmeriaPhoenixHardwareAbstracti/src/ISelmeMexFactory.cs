/*
 * Internal factory that yields a fresh device wrapper.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal interface ISelmeMexFactory
    {
        ISelmeMexWrapper Create();
    }
}
