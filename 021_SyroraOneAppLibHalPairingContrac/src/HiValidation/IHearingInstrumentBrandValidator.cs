/*
 * Contract that checks an instruments group and answers only true or false, with no reason.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;

public interface IHearingInstrumentBrandValidator
{
    bool IsValid(InstrumentsGroup instrumentGroup);
}
