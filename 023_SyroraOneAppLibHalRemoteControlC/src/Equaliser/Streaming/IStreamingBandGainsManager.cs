/*
 * Reads and writes streaming equaliser band gains asynchronously, reports whether the feature is
 * supported, and publishes changes as per-side events through an observable.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equaliser.Streaming;

public interface IStreamingBandGainsManager
{
    IObservable<StreamingBandGainsEvent> StreamingBandsChangedObservable { get; }
    bool IsSupported();
    Task<bool> SetBandGainsAsync(int[] bandGains);
    Task<int[]?> GetBandGainsAsync();
}
