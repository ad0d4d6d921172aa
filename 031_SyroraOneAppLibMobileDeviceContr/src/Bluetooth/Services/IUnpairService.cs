/*
 * Unpairs a Bluetooth device identified by its port string and returns nothing.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;

public interface IUnpairService
{
    void UnpairDevice(string port);
}
