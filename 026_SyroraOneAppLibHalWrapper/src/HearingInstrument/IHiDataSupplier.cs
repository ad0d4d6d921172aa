using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

/// <summary>
/// Provides wrapper for supply data for newly connected hearing instruments
/// </summary>
public interface IHiDataSupplier
{
    /// <summary>
    /// Data supplier for given hearing instrument
    /// </summary>
    /// <param name="sessionId">session id of of new connected instruments</param>
    /// <param name="hi">instrument to supply data to</param>
    Task<IHearingInstrument> SupplyDataForHi(string sessionId, IHearingInstrument hi);
}
