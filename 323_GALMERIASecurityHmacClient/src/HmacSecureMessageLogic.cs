namespace GALMERIA.Security.Hmac.Client
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Security;
    using System.Threading.Tasks;
    using Core.Contracts;
    using Contracts;
    using Core.Headers;
    using Core.Helpers;
    using Extensions;

    /// <summary>
    /// Provides shared code for authenticating an API message
    /// </summary>
    public class HmacSecureMessageLogic
    {
        /// <summary>
        /// Backing field for the <see cref="IHmacAuthenticationOptions"/>
        /// </summary>
        private readonly IHmacAuthenticationOptions _options;

        /// <summary>
        /// When true, response validation is skipped
        /// </summary>
        private readonly bool _skipResponseValidation;

        /// <summary>
        /// Backing field for the <see cref="INonceProvider"/>
        /// </summary>
        private readonly INonceProvider _nonceProvider;

        /// <summary>
        /// Backing field for the <see cref="IHmacAuthentication"/> used to create hmac signatures
        /// </summary>
        private readonly IHmacAuthentication _authentication;

        /// <summary>
        /// Backing field for the <see cref="ITimeService"/>
        /// </summary>
        private readonly ITimeService _time;

        /// <summary>
        /// Backing field for a time offset as communicated by the remote service
        /// </summary>
        private TimeSpan? _offset;

        /// <summary>
        /// Constructs an instance of <see cref="HmacSecureMessageLogic"/>
        /// </summary>
        /// <param name="options"><see cref="IHmacAuthenticationOptions"/> used for authenticating requests and validating responses</param>
        /// <param name="skipResponseValidationValidation">When true, response validation is skipped</param>
        /// <param name="authentication">Implemenatation of <see cref="IHmacAuthentication"/> used for authenticating requests and validating responses</param>
        /// <param name="nonceProvider">Implementation of <see cref="INonceProvider"/> used for providing a nonce used during the authentication process</param>
        /// <param name="time">Implementation of <see cref="ITimeService"/> used to determine the current time during the signing and validation process</param>
        public HmacSecureMessageLogic(IHmacAuthenticationOptions options, bool skipResponseValidationValidation, IHmacAuthentication authentication, INonceProvider nonceProvider,  ITimeService time)
        {
            _options = options;
            _skipResponseValidation = skipResponseValidationValidation;
            _authentication = authentication;
            _time = time;
            _nonceProvider = nonceProvider;
        }

        /// <summary>
        /// Authenticates <paramref name="request"/>, adding the hmac authentication header and security signatures
        /// </summary>
        /// <param name="request">The <see cref="HttpRequestMessage"/> to process</param>
        /// <returns></returns>
        public async Task AuthenticateAsync(HttpRequestMessage request)
        {
            Validate.ArgumentIsNotNull(request, nameof(request));

            var nonce = _nonceProvider.GetNonce();
            // The stored offset shifts the local clock toward the server's; before any offset is
            // learned, zero is used.
            var timestamp = _time.GetTimestamp(_offset ?? TimeSpan.Zero).ToString();
            // The content hash is computed before signing because the signature covers it.
            var contentHash = await GetContentHashAsync(request);
            var signature = CreateRequestSignature(request, nonce, _options.AdditionalSignedHeaderNames, timestamp, contentHash);

            // The header lists the same signed header names that went into the signature, so the
            // server can rebuild the same header set.
            request.Headers.Authorization = (System.Net.Http.Headers.AuthenticationHeaderValue)HmacAuthenticationHeader.Create(Core.Metadata.Provider, _options.AppId, nonce.ToString(), Core.Metadata.Version, _options.AdditionalSignedHeaderNames, signature);

            // Set and content-hash headers are added after signing; they replace any values left
            // from an earlier attempt on this request.
            request.Headers.SetXAuthorizationTimestamp(timestamp);
            request.Headers.SetXAuthorizationContentSHA256(contentHash);
        }

        /// <summary>
        /// Validates a <paramref name="response"/> for the given <paramref name="request"/>
        /// </summary>
        /// <param name="request">The original <see cref="HttpRequestMessage"/></param>
        /// <param name="response">The <see cref="HttpResponseMessage"/> to validate</param>
        public async Task EnsureResponseValidAsync(HttpRequestMessage request, HttpResponseMessage response)
        {
            // When skipping, no null checks run and any response is accepted.
            if (_skipResponseValidation)
            {
                return;
            }

            Validate.ArgumentIsNotNull(request, nameof(request));
            Validate.ArgumentIsNotNull(response, nameof(response));

            var requestHeader = request.Headers.GetHmacAuthentication();
            var timestamp = request.Headers.GetXAuthorizationTimestamp();
            // A missing body is passed on as null, not an empty string, so the signature must be
            // built the same way on the server side.
            var responseData = response.Content != null ? await response.Content.ReadAsStringAsync() : null;

            // The expected response signature is bound to this request's nonce and timestamp, so a
            // response from another request will not match.
            var signature = _authentication.CreateResponseSignature(requestHeader.Nonce, timestamp, responseData);

            // A missing server header reads as an empty string and so fails this comparison.
            if (response.Headers.GetXServerAuthorizationHMACSHA256() != signature)
            {
                throw new SecurityException($"Server {HeaderNames.XServerAuthorizationHMACSHA256} response is not valid!");
            }
        }

        /// <summary>
        /// Sets our current time offset and returns true if the given response was unauthorized and a retry is warranted
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public bool SetTimeOffsetAndDetermineRetry(HttpRequestMessage request, HttpResponseMessage response)
        {
            Validate.ArgumentIsNotNull(request, nameof(request));
            Validate.ArgumentIsNotNull(response, nameof(response));

            // if failure was because we're out of time sync - set offset
            var offsetSet = _offset.HasValue;
            var remoteDateTime = response.Headers.Date;
            var localDate = request.Headers.GetXAuthorizationTimestamp();
            // The offset is recomputed after every response, even successful ones.
            _offset = _time.GetTimespan(localDate, remoteDateTime);

            // A retry is only warranted for a 401 when no offset existed before and the skew is at
            // least one minute; a 30 second gap does not retry.
            return response.StatusCode == HttpStatusCode.Unauthorized && !offsetSet && _offset?.Duration().TotalMinutes >= 1;
        }

        /// <summary>
        /// Creates a hmac authentication signature for the given request
        /// </summary>
        /// <param name="request"></param>
        /// <param name="nonce"></param>
        /// <param name="headerNames"></param>
        /// <param name="timestamp"></param>
        /// <param name="contentHash"></param>
        /// <returns></returns>
        private string CreateRequestSignature(HttpRequestMessage request, Guid nonce, System.Collections.Generic.HashSet<string> headerNames, string timestamp, string contentHash)
        {
            var headers = new System.Collections.Generic.Dictionary<string, string>();
            if (headerNames != null)
            {
                foreach (var headerName in headerNames)
                {
                    System.Collections.Generic.IEnumerable<string> values;

                    // Absent headers are signed as an empty string; multiple values are joined
                    // with commas, such as "a,b".
                    headers.Add(headerName, request.Headers.TryGetValues(headerName, out values) ? string.Join(",", values) : string.Empty);
                }
            }

            return _authentication.CreateRequestSignature(
                request.Method.Method,
                request.RequestUri,
                nonce.ToString(),
                Core.Metadata.Provider,
                Core.Metadata.Version,
                headers,
                timestamp,
                request.Content?.Headers.ContentType?.ToString(),
                contentHash
                );
        }

        /// <summary>
        /// Creates a hash of the given content within <paramref name="request"/>
        /// </summary>
        /// <param name="request">The request containing the content to hash</param>
        /// <returns></returns>
        private async Task<string> GetContentHashAsync(HttpRequestMessage request)
        {
            if (request.Content == null)
            {
                // Requests without content get an empty hash, which makes the content-hash header
                // be omitted.
                return string.Empty;
            }

            // The body is read as a string for hashing, so the hash depends on that string form of
            // the content.
            var data =  await request.Content.ReadAsStringAsync();

            return _authentication.CreateHashFor(data);
        }
    }
}
