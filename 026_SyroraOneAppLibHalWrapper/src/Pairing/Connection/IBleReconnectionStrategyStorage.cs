/*
 * Holds a BleReconnectionStrategy that can be read, replaced or cleared, and can also be asked for
 * the strategy that applies to one given instrument.
 */
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;

public interface IBleReconnectionStrategyStorage
{
    BleReconnectionStrategy GetStrategy();
    BleReconnectionStrategy GetInstrumentBleReconnectionStrategy(IHearingInstrument hearingInstrument);
    void SetStrategy(BleReconnectionStrategy strategy);
    void Clear();
}
