/*
 * Contract for the pairing workflow over instrument groups: detecting, selecting, connecting,
 * reconnecting, unpairing and restoring from a cache. Detected groups are also pushed through an
 * observable.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts;

public interface IPairingManager
{
    /// <summary>
    /// Each notification carries a whole sequence of groups rather than a single group.
    /// </summary>
    IObservable<IEnumerable<InstrumentsGroup>> DetectedInstrumentGroupsObservable { get; }

    Task ReinitializeSessionAsync();
    /// <summary>
    /// Returns one group. The method below returns every detected group, and both can be cancelled
    /// by token.
    /// </summary>
    Task<InstrumentsGroup> DetectHearingInstrumentsAsync(CancellationToken cancellationToken);
    Task<IEnumerable<InstrumentsGroup>> DetectAllHearingInstrumentsAsync(CancellationToken cancellationToken);

    Task SelectHearingInstrumentsAsync(InstrumentsGroup instrumentsGroup);
    Task ConnectHearingInstrumentsAsync(InstrumentsGroup detectedInstruments, CancellationToken cancellationToken);
    Task ReconnectHearingInstrumentsAsync(InstrumentsGroup detectedInstruments, CancellationToken cancellationToken);
    Task<string[]> GetBleConnectedPorts();
    Task<bool> UnpairHearingInstrumentsAsync();
    Task<InstrumentsGroup> LoadSessionFromCacheAsync();
    Task<bool> AnyBleConnectedDevicesMatchCached();
    /// <summary>
    /// This is only a query returning a flag; the unpairing itself is done by
    /// UnpairHearingInstrumentsAsync.
    /// </summary>
    Task<bool> ShouldUnpairHearingAidsAsync();
    Task RestoreHearingInstrumentsFromCacheAsync(InstrumentsGroup instrumentsGroup);
    Task SubscribeToBleEvents();
}
