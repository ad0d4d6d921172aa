using System;

namespace Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest
{
    /// <summary>
    /// API result for operations which returns no value.
    /// </summary>
    public sealed class ApiResult : ApiResultBase
    {
        /// <summary>
        /// The constructor is private so every instance comes from Success or Fail, which keeps the
        /// flags consistent.
        /// </summary>
        private ApiResult()
        { }

        /// <summary>
        /// Creates a <see cref="ApiResult"/> to indicate a successful background operation.
        /// </summary>
        /// <returns>Returns a successful <see cref="ApiResult"/>.</returns>
        public static ApiResult Success()
        {
            // Only this factory sets IsSuccessful; IsCancelled stays false because this type has
            // no Cancel.
            return new ApiResult
            {
                IsSuccessful = true
            };
        }

        /// <summary>
        /// Creates a <see cref="ApiResult"/> to indicate a failed background operation.
        /// </summary>
        /// <param name="exception">An optional <see cref="Exception"/> to indicate what went wrong.</param>
        /// <returns>Returns a failed <see cref="ApiResult"/>.</returns>
        public static ApiResult Fail(Exception exception = null)
        {
            // IsSuccessful is left false; Exception may be null, so a failure is recognised by the
            // flag, never by a non-null Exception.
            return new ApiResult
            {
                Exception = exception
            };
        }
    }
}
