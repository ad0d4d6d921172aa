/*
 * Abstract base for extra error detail carried by CommunicationErrorEventArgs.
 */
namespace Syrora.MpHal.HIConnectionManager
{
    public abstract class AdditionalErrorInformation
    {

    }
}
