using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

/// <summary>
/// Subscribe to battery time estimation change events.
/// </summary>
public interface IBatteryTimeTracker
: IObservable<HiData<TimeSpan?>>
{
    /// <summary>
    /// Whether battery time estimation is available for the connected aids.
    /// </summary>
    bool IsSupported();
}
