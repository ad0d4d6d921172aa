/*
 * Contract for joining, leaving and scanning for Auracast broadcast sources per side. It exposes
 * the current source and the per-side state both as snapshots and as observable streams.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

public interface IAuracastManager
{
    AuracastSource? CurrentAuracastSource { get; }
    GeneralAuracastState CurrentAuracastState { get; }

    Task SyncToAuracastSourceAsync(AuracastSource source);
    Task DisconnectFromAuracastSourceAsync();

    Task StartScanningAsync(Side side);
    Task StopScanningAsync();
    Task ContinueScanningAsync(Side side);

    IObservable<AuracastSource> AuracastSourceStream { get; }
    IObservable<AuracastSource> SourceAvailableStream { get; }
    IObservable<GeneralAuracastState> AuracastStateStream { get; }

    bool IsSupported();
}
