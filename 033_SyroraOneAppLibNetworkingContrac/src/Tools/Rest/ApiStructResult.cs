using System;

namespace Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest
{
    /// <summary>
    /// API result for operations which return a struct type.
    /// </summary>
    /// <typeparam name="T">The struct type of the result value.</typeparam>
    public sealed class ApiStructResult<T> : ApiResultBase where T : struct
    {
        /// <summary>
        /// Private so results are built only through the static factories.
        /// </summary>
        private ApiStructResult()
        { }

        /// <summary>
        /// Gets the result value from the operation.
        /// </summary>
        public T? Value { get; private set; }

        /// <summary>
        /// Creates a <see cref="ApiStructResult{T}"/> to indicate a successful operation.
        /// </summary>
        /// <param name="value">The result value from the operation. Can be <code>null</code>.</param>
        /// <returns>Returns a successful <see cref="ApiStructResult{T}"/>.</returns>
        public static ApiStructResult<T> Success(T? value)
        {
            // Value is nullable, so success with no value is allowed; check Value.HasValue before
            // reading it.
            return new ApiStructResult<T>
            {
                IsSuccessful = true,
                Value = value
            };
        }
        
        /// <summary>
        /// Creates a <see cref="ApiStructResult{T}"/> to indicate a failed operation.
        /// </summary>
        /// <param name="exception">An optional <see cref="Exception"/> to indicate what went wrong.</param>
        /// <returns>Returns a failed <see cref="ApiStructResult{T}"/>.</returns>
        public static ApiStructResult<T> Fail(Exception exception = null)
        {
            // Value stays null on failure and Exception may also be null.
            return new ApiStructResult<T>
            {
                Exception = exception
            };
        }

        /// <summary>
        /// Creates a <see cref="ApiStructResult{T}"/> to indicate that the operation was cancelled.
        /// </summary>
        public static ApiStructResult<T> Cancel()
        {
            // Cancelled results have no Value and no Exception.
            return new ApiStructResult<T>
            {
                IsSuccessful = false,
                IsCancelled = true
            };
        }
    }
}
