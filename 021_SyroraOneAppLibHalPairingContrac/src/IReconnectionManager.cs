using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts;

public interface IReconnectionManager
{
    /// <summary>
    /// Completion only; no data comes back. withDetection detects the instruments again before connecting.
    /// </summary>
    Task ReconnectAsync(string[] bleConnectedDevicesPorts, bool withDetection = false, CancellationToken cancellationToken = default);

    Task ForceReconnectAsync(string port);

    void CancelActiveTasks();
}
