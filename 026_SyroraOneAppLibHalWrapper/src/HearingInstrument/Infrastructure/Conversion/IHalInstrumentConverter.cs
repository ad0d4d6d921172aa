/*
 * Maps a DetectedInstrumentBase from the MpHal connection manager to the session-contract
 * IHearingInstrument.
 */
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Conversion;

internal interface IHalInstrumentConverter
{
    IHearingInstrument Convert(DetectedInstrumentBase instrument);
}
