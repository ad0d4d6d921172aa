/*
 * Completes a detected IHearingInstrument in one of two ways: one method fills it from a cached
 * InstrumentsGroup, and the other assigns it a Side. Both return an IHearingInstrument.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

public interface ICacheStorageUtilities
{
    IHearingInstrument FillDataFromCache(IHearingInstrument detectedInstrument, InstrumentsGroup instrumentsGroupCache);

    IHearingInstrument FillSideForHearingInstrument(IHearingInstrument detectedHi, Side side);
}
