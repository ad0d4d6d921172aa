/*
 * Lets callers test any ExecutionResult against a specific UTL status detail; each overload can
 * return true only for a UtlExecutionResult and leaves the code comparison to it.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal static class ExecutionResultExtensions
    {
        public static bool IsError(this ExecutionResult result, ServerErrorDetail internalServerError)
        {
            // A null result or any other ExecutionResult subtype yields false rather than
            // throwing.
            var utlResult = result as UtlExecutionResult;
            return utlResult != null && utlResult.IsError(internalServerError);
        }

        public static bool IsError(this ExecutionResult result, SuccessDetail requestAccepted)
        {
            var utlResult = result as UtlExecutionResult;
            return utlResult != null && utlResult.IsError(requestAccepted);
        }

        public static bool IsError(this ExecutionResult result, ClientErrorDetail badRequest)
        {
            var utlResult = result as UtlExecutionResult;
            return utlResult != null && utlResult.IsError(badRequest);
        }
    }
}
