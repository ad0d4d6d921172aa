/*
 * Fetches raw core dump data asynchronously, as a sequence, for the given parameters.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.CoreDumps;

public interface ICoreDumpsProvider
{
    Task<IEnumerable<RawCoreDumpsData>> GetCoreDumpsDataAsync(GetCoreDumpsDataParameter getCoreDumpsDataParameter);
}
