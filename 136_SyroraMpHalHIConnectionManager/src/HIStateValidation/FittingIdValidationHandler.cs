/*
 * Compares the fitting id read back from the instrument with the one the caller expects, ignoring
 * case under the invariant culture. On a mismatch it clears FittingIdMatch and Success and throws,
 * which ends the chain; on a match it records FittingIdMatch as true and passes on.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    public class FittingIdValidationHandler : HIStateValidationHandlerBase<HIStateValidationArgs>
    {
        public override async Task HandleAsync(HIStateValidationArgs request)
        {
            request.ValidateHIStateResult = request.ValidateHIStateResult ?? new ValidateHIStateResult();
            var fittingId = request.HIStateValidatedData.FittingId;
            if (StringComparer.InvariantCultureIgnoreCase.Compare(fittingId, request.ValidateHIStateArgs.FittingId) != 0)
            {
                request.ValidateHIStateResult.Success = false;
                request.ValidateHIStateResult.FittingIdMatch = false;
                throw new ArgumentException("FittingId is not valid.");
            }
            // The flag is set before the next handler runs, so it stays true even if a later
            // handler fails.
            request.ValidateHIStateResult.FittingIdMatch = true;
            await base.HandleAsync(request).ConfigureAwait(false);
        }
    }
}
