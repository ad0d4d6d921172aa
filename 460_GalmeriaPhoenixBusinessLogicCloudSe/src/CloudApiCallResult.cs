namespace Galmeria.Phoenix.BusinessLogic.CloudServices
{
    using System.Net;

    /// <summary>
    /// The error of a failed cloud api call over http.
    /// </summary>
    public sealed class HttpApiCallError
    {
        public HttpApiCallError(HttpStatusCode statusCode, string response)
        {
            this.StatusCode = statusCode;
            this.Response = response;
        }

        public HttpStatusCode StatusCode { get; }

        public string Response { get; }
    }

    /// <summary>
    /// The result of a cloud api call without an answer.
    /// </summary>
    public class CloudApiCallResult
    {
        protected CloudApiCallResult(HttpApiCallError error)
        {
            this.Error = error;
        }

        public HttpApiCallError Error { get; }

        public bool HasError => this.Error != null;

        public static CloudApiCallResult CreateSuccessResult() => new CloudApiCallResult(null);

        public static CloudApiCallResult CreateErrorResult(HttpApiCallError error) => new CloudApiCallResult(error);
    }

    /// <summary>
    /// The result of a cloud api call with an answer.
    /// </summary>
    public sealed class CloudApiCallResult<T> : CloudApiCallResult
    {
        private CloudApiCallResult(T answer, HttpApiCallError error)
            : base(error)
        {
            this.Answer = answer;
        }

        public T Answer { get; }

        public static CloudApiCallResult<T> CreateSuccessResult(T answer) => new CloudApiCallResult<T>(answer, null);

        public static new CloudApiCallResult<T> CreateErrorResult(HttpApiCallError error) => new CloudApiCallResult<T>(default, error);
    }
}
