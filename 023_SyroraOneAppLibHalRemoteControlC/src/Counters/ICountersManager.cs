namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public interface ICountersManager
{
    /// <summary>
    /// Gets all raw counters from the devices.
    /// </summary>
    Task<IEnumerable<RawCountersDump>> GetRawCounters();
}
