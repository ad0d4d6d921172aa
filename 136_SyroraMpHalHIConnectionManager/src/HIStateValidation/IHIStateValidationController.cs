/*
 * Declares an async state check for a session and port that yields a ValidateHIStateResult.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager.HIStateValidation;

public interface IHIStateValidationController
{
    Task<ValidateHIStateResult> ValidateHIStateAsync(string sessionId, string port, ValidateHIStateArgs args);
}
