using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure;

/// <summary>
/// Provides wrapper to instruments detection notifications.
/// </summary>
internal interface IDetectionEvents
{
    /// <summary>
    /// Observable instruments groups collection. Every hearing instrument notification from HAL results in new instruments group emission.
    /// </summary>
    IObservable<IEnumerable<InstrumentsGroup>> DetectedHearingInstrumentsObservable { get; }

    /// <summary>
    ///  Collection of instruments groups. This collection is always update on every hearing instrument notification.
    /// </summary>
    IList<InstrumentsGroup> DetectedHearingInstruments { get; }

    /// <summary>
    /// Retrieves all available disconnected ("detached") and connected hearing instruments from the cache.
    /// </summary>
    Task RetrieveDataFromCacheAsync();

    /// <summary>
    /// Subscribe before relying on DetectedHearingInstrumentsObservable; otherwise hardware
    /// notifications are not turned into new emissions.
    /// </summary>
    void SubscribeToEvents();

    /// <summary>
    /// Call when detection ends so notifications stop updating the shared collection.
    /// </summary>
    void UnsubscribeFromEvents();
}
