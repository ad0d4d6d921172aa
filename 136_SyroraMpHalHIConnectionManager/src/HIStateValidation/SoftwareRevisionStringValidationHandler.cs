/*
 * Compares the software revision string read from the instrument with the expected one in the
 * validation arguments and records the outcome in the request's result.
 */
namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    using System;
    using System.Threading.Tasks;

    public class SoftwareRevisionStringValidationHandler : HIStateValidationHandlerBase<HIStateValidationArgs>
    {
        public override async Task HandleAsync(HIStateValidationArgs request)
        {
            request.ValidateHIStateResult = request.ValidateHIStateResult ?? new ValidateHIStateResult();
            var softwareRevisionString = request.HIStateValidatedData!.SoftwareRevisionString;

            // Invariant and case-insensitive, so "v1.2a" matches "V1.2A". A mismatch marks the
            // result failed and throws, so no later handler runs.
            if (StringComparer.InvariantCultureIgnoreCase.Compare(request.ValidateHIStateArgs.SoftwareRevisionString, softwareRevisionString) != 0)
            {
                request.ValidateHIStateResult.Success = false;
                request.ValidateHIStateResult.SoftwareRevisionStringMatch = false;
                throw new ArgumentException("SoftwareRevisionString is not valid");
            }

            request.ValidateHIStateResult.SoftwareRevisionStringMatch = true;
            await base.HandleAsync(request).ConfigureAwait(false);
        }
    }
}
