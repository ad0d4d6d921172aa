using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

/// <summary>
/// Database cache for detected instruments groups.
/// </summary>
public interface ICacheStorage
{
    /// <summary>
    /// Stores <see cref="InstrumentsGroup"/> to the cache.
    /// </summary>
    /// <param name="instrumentsGroup">Instruments group to save to the cache.</param>
    Task SaveInstrumentGroupCacheAsync(InstrumentsGroup instrumentsGroup);

    /// <summary>
    /// Retrieves instruments group from the cache.
    /// </summary>
    Task<InstrumentsGroup?> RetrieveInstrumentGroupCacheAsync();

    /// <summary>
    /// Clears the cache.
    /// </summary>
    Task ClearCache();

}
