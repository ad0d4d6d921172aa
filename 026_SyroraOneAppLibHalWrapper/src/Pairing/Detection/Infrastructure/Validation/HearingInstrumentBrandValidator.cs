/*
 * Accepts an instrument group only when each present instrument's brand, in text form, appears
 * among the configuration's supported hearing instruments.
 */
using System.Linq;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Validation;

public sealed class HearingInstrumentBrandValidator : IHearingInstrumentBrandValidator
{
    private readonly IAppConfiguration _appConfiguration;

    public HearingInstrumentBrandValidator(IAppConfiguration appConfiguration)
    {
        _appConfiguration = appConfiguration;
    }

    public bool IsValid(InstrumentsGroup instrumentGroup)
    {
        return IsBrandCorrect(instrumentGroup.Left) && 
               IsBrandCorrect(instrumentGroup.Right);
    }

    /// <summary>
    /// A missing instrument yields a null brand and passes. A one-sided group is therefore judged
    /// only by the instrument it has, and a group with neither side passes.
    /// </summary>
    private bool IsBrandCorrect(IHearingInstrument? hearingInstrument)
    {
        var brand = hearingInstrument?.IdentificationData.InternalInstrumentBrand.ToString();

        return brand == null || _appConfiguration.HalSupportedHearingInstruments.Contains(brand);
    }
}
