/*
 * Rejects an instrument whose detection data lists a price point mismatch among its boot errors,
 * by throwing a NinjagoException. Instruments with no detection data, or without that key, pass
 * silently.
 */
using System.Linq;
using Syrora.MpHal.Ninjago;

namespace Syrora.MpHal.ChipService.TransitionStrategy;


internal class PricePointVerification : IPricePointVerification
{
    private const string PricePointMismatch = "PricePointMismatch";

    public void Verify(InstrumentDetails instrumentDetails)
    {
        if (instrumentDetails.DetectInformation == null)
        {
            return;
        }

        if (instrumentDetails.DetectInformation.TryGetValue("AppState.Boot.Error", out object bootError))
        {
            // Only an object array is inspected. Contains compares elements with Equals, so a
            // string element equal to the marker matches, while any other collection type is
            // ignored.
            if (bootError is object[] bootErrorList && bootErrorList.Contains(PricePointMismatch))
            {
                throw new NinjagoException(global::Syrora.MpHal.Ninjago.ErrorId.InvalidPricePoint, false, "Invalid price point discovered for the instrument");
            }
        }
    }
}
