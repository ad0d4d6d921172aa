/*
 * Declares a check on instrument details that returns nothing.
 */
namespace Syrora.MpHal.ChipService.TransitionStrategy
{
    public interface IPricePointVerification
    {
        void Verify(InstrumentDetails instrumentDetails);
    }
}
