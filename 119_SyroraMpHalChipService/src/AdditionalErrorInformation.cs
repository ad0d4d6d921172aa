/*
 * Abstract base for extra error details attached to communication-error events.
 */
namespace Syrora.MpHal.ChipService
{
    public abstract class AdditionalErrorInformation
    {
        protected AdditionalErrorInformation()
        {
        }
    }
}
