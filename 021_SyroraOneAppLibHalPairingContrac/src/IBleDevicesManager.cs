namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts;

public interface IBleDevicesManager
{
    Task SubscribeToBleEvents();

    Task<string[]> GetBleConnectedPortsAsync();
    
    /// <summary>
    /// Nullable result: null is a third answer besides true and false, and callers must handle it.
    /// </summary>
    bool? IsUsingImplicitStrategy();
}
