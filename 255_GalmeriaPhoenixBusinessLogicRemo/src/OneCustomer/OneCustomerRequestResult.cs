/*
 * Result types for OneCustomer calls. An error is marked by a non-null ErrorCode. The
 * self-referencing generic base lets Error build the concrete subclass. ResetPasswordRequestResult
 * adds no members, so a successful reset is only a result with no error code.
 */
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer.Contracts;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer
{
    public abstract class OneCustomerRequestResult<TResponse> where TResponse : OneCustomerRequestResult<TResponse>, new()
    {
        public string? ErrorString { get; protected set; }
        public OneCustomerErrorCode? ErrorCode { get; protected set; }

        /// <summary>
        /// The new() constraint lets this create a TResponse and set the protected properties from
        /// inside the base class.
        /// </summary>
        public static TResponse Error(string errorString, OneCustomerErrorCode errorCode)
        {
            var response = new TResponse
            {
                ErrorCode = errorCode, 
                ErrorString = errorString
            };

            return response;
        }

        /// <summary>
        /// Returns true only while ErrorCode has no value, as for a result made with the
        /// parameterless constructor.
        /// </summary>
        public bool Ok()
        {
            return !ErrorCode.HasValue;
        }
    }

    public sealed class ResetPasswordRequestResult : OneCustomerRequestResult<ResetPasswordRequestResult>
    {
    }
}
