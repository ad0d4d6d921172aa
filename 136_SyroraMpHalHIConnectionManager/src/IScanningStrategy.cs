/*
 * Declares an async scan start for a connection id and cancellation token, accepting zero or more
 * known BLE ports.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager;

internal interface IScanningStrategy
{
    Task StartAsync(string connectionId, CancellationToken cancellationToken, params string[] knownBlePorts);
}
