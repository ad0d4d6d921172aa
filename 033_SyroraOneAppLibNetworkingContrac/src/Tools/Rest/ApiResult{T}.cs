using System;

namespace Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest
{
    /// <summary>
    /// API result for operations which return a reference type.
    /// </summary>
    /// <typeparam name="T">The reference type of the result value.</typeparam>
    public sealed class ApiResult<T> : ApiResultBase where T : class
    {
        /// <summary>
        /// Private so results are built only through Success, Fail or Cancel.
        /// </summary>
        private ApiResult()
        { }

        /// <summary>
        /// Gets the result value from the operation.
        /// </summary>
        public T Value { get; private set; }

        /// <summary>
        /// Creates a <see cref="ApiResult{T}"/> to indicate a successful operation.
        /// </summary>
        /// <param name="value">The result value from the operation. Can be <code>null</code>.</param>
        /// <returns>Returns a successful <see cref="ApiResult{T}"/>.</returns>
        public static ApiResult<T> Success(T value)
        {
            // A successful result may still carry a null Value, so callers must check Value even
            // when IsSuccessful is true.
            return new ApiResult<T>
            {
                IsSuccessful = true,
                Value = value
            };
        }

        /// <summary>
        /// Creates a <see cref="ApiResult{T}"/> to indicate a failed operation.
        /// </summary>
        /// <param name="exception">An optional <see cref="Exception"/> to indicate what went wrong.</param>
        /// <returns>Returns a failed <see cref="ApiResult{T}"/>.</returns>
        public static ApiResult<T> Fail(Exception exception = null)
        {
            // Value stays null and IsCancelled stays false here; Exception itself may also be
            // null.
            return new ApiResult<T>
            {
                Exception = exception
            };
        }

        /// <summary>
        /// Creates a <see cref="ApiResult{T}"/> to indicate that the operation was cancelled.
        /// </summary>
        public static ApiResult<T> Cancel()
        {
            // Cancellation is reported with IsSuccessful false and no Exception, so callers should
            // test IsCancelled before treating the result as a failure.
            return new ApiResult<T>
            {
                IsSuccessful = false,
                IsCancelled = true
            };
        }
    }
}
