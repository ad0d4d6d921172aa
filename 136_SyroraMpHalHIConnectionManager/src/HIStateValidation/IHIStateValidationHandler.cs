/*
 * Declares a chain link: SetNext links another handler, and HandleAsync processes a request whose
 * type T is a reference type.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager.HIStateValidation;

public interface IHIStateValidationHandler<T> where T : class
{
    IHIStateValidationHandler<T> SetNext(IHIStateValidationHandler<T> nextHandler);
    Task HandleAsync(T request);
}
