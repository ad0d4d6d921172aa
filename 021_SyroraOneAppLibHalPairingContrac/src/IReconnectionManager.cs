using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts;

public interface IReconnectionManager
{
    /// <summary>
    /// The Unit result signals completion only; no data comes back.
    /// </summary>
    Task<Unit> ReconnectAsync(string[] bleConnectedDevicesPorts, CancellationToken cancellationToken);
}
