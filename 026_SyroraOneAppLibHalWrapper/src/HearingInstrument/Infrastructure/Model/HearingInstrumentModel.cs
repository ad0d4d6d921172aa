/*
 * Builds display text from identification data and a style name with
 * HearingInstrumentModelBuilder. The model text chains WithModel then WithMarketingStyle, while
 * the marketing-style text uses WithMarketingStyle alone.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Model;

public static class HearingInstrumentModel
{
    public static string GetHearingInstrumentModel(IIdentificationData idData, string styleName)
    {
        return new HearingInstrumentModelBuilder(idData, styleName)
            .WithModel()
            .WithMarketingStyle()
            .ToString();
    }
        
    public static string GetHearingInstrumentMarketingStyle(IIdentificationData idData, string styleName)
    {
        // Trailing whitespace is trimmed here only; GetHearingInstrumentModel returns the builder
        // text untrimmed.
        return new HearingInstrumentModelBuilder(idData, styleName)
            .WithMarketingStyle()
            .ToString()
            .TrimEnd();
    }
}
