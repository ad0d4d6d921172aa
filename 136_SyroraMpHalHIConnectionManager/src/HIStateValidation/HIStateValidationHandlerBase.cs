/*
 * Base for the chained validation handlers. SetNext stores the following handler and returns it,
 * so a chain is built as a.SetNext(b).SetNext(c). The base HandleAsync forwards the same request
 * to that next handler when one is set, so a derived handler continues the chain by calling base
 * and the last link ends it.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    public abstract class HIStateValidationHandlerBase<T> : IHIStateValidationHandler<T> where T : class
    {
        private IHIStateValidationHandler<T> nextHandler { get; set; }

        public IHIStateValidationHandler<T> SetNext(IHIStateValidationHandler<T> nextHandler)
        {
            this.nextHandler = nextHandler;
            return nextHandler;
        }

        public virtual async Task HandleAsync(T request)
        {
            // With no next handler the call is skipped and the method completes at once.
            var lastHandlerTask = this.nextHandler?.HandleAsync(request);
            if (lastHandlerTask != null)
            {
                await lastHandlerTask.ConfigureAwait(false);
            }
        }
    }
}
