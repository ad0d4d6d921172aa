namespace GALMERIA.Security.Hmac.Client
{
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts;
    using Core;

    /// <summary>
    /// Implements a http client message handler that handles authenticating messages with a HMAC256 authorization header
    /// </summary>
    public class HmacSecureMessageHandler : DelegatingHandler
    {
        /// <summary>
        /// Backing field for the <see cref="HmacSecureMessageLogic"/>
        /// </summary>
        private readonly HmacSecureMessageLogic _logic;

        /// <summary>
        /// Constructs an instance of <see cref="HmacSecureMessageHandler"/>
        /// </summary>
        /// <param name="options"><see cref="HmacAuthenticationOptions"/> used for authenticating requests and validating responses</param>
        /// <param name="skipResponseValidation">(Optional) When true, response validation is skipped</param>
        public HmacSecureMessageHandler(IHmacAuthenticationOptions options, bool skipResponseValidation = false)
        {
            // Each handler builds its own logic instance, so the learned clock offset is held per
            // handler and not shared between handlers.
            var authentication = new HmacAuthentication(options.AppId, options.AppKey);
            var time = new TimeService();
            var nonceProvider = new NonceProvider();
            
            _logic = new HmacSecureMessageLogic(options, skipResponseValidation, authentication, nonceProvider, time);
        }

        /// <summary>
        /// Constructs an instance of <see cref="HmacSecureMessageHandler"/>
        /// </summary>
        /// <param name="options"><see cref="HmacAuthenticationOptions"/> used for authenticating requests and validating responses</param>
        /// <param name="innerHandler">Inner message handler</param>
        /// <param name="skipResponseValidation">(Optional) When true, response validation is skipped</param>
        public HmacSecureMessageHandler(IHmacAuthenticationOptions options, HttpMessageHandler innerHandler, bool skipResponseValidation = false)
            : this(options, skipResponseValidation)
        {
            // Without an inner handler set here or later, base.SendAsync has nowhere to forward
            // the request.
            InnerHandler = innerHandler;
        }

        /// <inheritdoc />
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The response is validated before the retry decision, so a bad server signature
            // throws even on a skew rejection and no retry happens.
            var response = await SendAuthenticatedMessageAsync(request, cancellationToken);

            // validate - if invalid throw
            await _logic.EnsureResponseValidAsync(request, response);

            // if unauthorized and we set our time offset - try once more
            if (_logic.SetTimeOffsetAndDetermineRetry(request, response))
            {
                // The retry re-signs the same request with a fresh nonce and the corrected
                // timestamp, then validates the new response the same way.
                response = await SendAuthenticatedMessageAsync(request, cancellationToken);
                await _logic.EnsureResponseValidAsync(request, response);
            }

            return response;
        }

        /// <summary>
        /// Authenticates the given request and sends it.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> SendAuthenticatedMessageAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await _logic.AuthenticateAsync(request);
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
