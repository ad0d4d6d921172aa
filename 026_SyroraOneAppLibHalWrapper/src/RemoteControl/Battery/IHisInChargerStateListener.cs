/*
 * Listener that is controlled only through Start and Stop.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;

internal interface IHisInChargerStateListener
{
    void Start();

    void Stop();
}
