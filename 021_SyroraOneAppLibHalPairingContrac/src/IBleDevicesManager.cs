/*
 * Contract for per-port BLE event subscription and listing connected ports. Its strategy query
 * returns a nullable bool.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts;

public interface IBleDevicesManager
{
    Task SubscribeToBleEvents(string[] ports = null);

    void UnsubscribeFromBleEvents(string port);

    Task<string[]> GetBleConnectedPortsAsync();
    
    bool? IsUsingImplicitStrategy();
}
