namespace Syrora.MpConfig
{
    using System;
    using System.Net;

    /// <summary>
    /// Result.
    /// </summary>
    public class FetchDataResult<T>
    {
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public T Data { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the exception.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public Exception Exception { get; set; }

        /// <summary>
        /// Gets or sets the HTTP status code.
        /// </summary>
        /// <value>
        /// The HTTP status code.
        /// </value>
        public HttpStatusCode HttpStatusCode { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public Result Result { get; set; }

        /// <summary>
        /// Builds a result carrying different data but the same outcome (Result, HTTP status,
        /// message, exception). A processing step can change the payload type without losing why
        /// the fetch succeeded or failed.
        /// </summary>
        internal FetchDataResult<FinalT> With<FinalT>(FinalT finalData)
        {
            return new FetchDataResult<FinalT>
            {
                Data = finalData,
                Result = this.Result,
                HttpStatusCode = this.HttpStatusCode,
                ErrorMessage = this.ErrorMessage,
                Exception = this.Exception
            };
        }
    }
}
