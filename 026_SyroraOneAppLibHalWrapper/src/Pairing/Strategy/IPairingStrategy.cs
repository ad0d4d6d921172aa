/*
 * Pairs in two cancellable steps: DetectInstrumentsAsync returns an InstrumentsGroup, and
 * ConnectHearingInstrumentsAsync takes that same type as its input.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

public interface IPairingStrategy
{
    Task<InstrumentsGroup> DetectInstrumentsAsync(CancellationToken cancellationToken);

    Task ConnectHearingInstrumentsAsync(InstrumentsGroup detectedInstruments, CancellationToken cancellationToken);

    bool IsAnyBleConnectedDevicesCached(InstrumentsGroup cachedDevices, string[] bleConnectedDevices);
}
