/*
 * Declares creation of a validation handler for HIStateValidationArgs, selected by ReconnectType.
 */
namespace Syrora.MpHal.HIConnectionManager.HIStateValidation;

public interface IHIStateValidationHandlerFactory
{
    IHIStateValidationHandler<HIStateValidationArgs> Create(ReconnectType reconnectType);
}
