/*
 * Contract for logging pairing session start and completion; only the start log returns a Task.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.PairingFlow.Core.LogPoints;

public interface IPairingSessionLogger
{
    void Start();
    void Stop();
    Task LogPairingSessionStarted();
    void LogPairingSessionCompleted();
}
