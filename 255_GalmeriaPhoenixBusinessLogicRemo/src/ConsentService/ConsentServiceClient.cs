/*
 * Asks the consent service whether an end user's email matches a region, and returns the answer as
 * a RegionMatchRequestResult. MatchRegion escapes the email, loads the cloud configuration, takes
 * the shared HttpClient from the factory and gets a B2BC2C token. It then builds the region-match
 * URL and sends a GET. The HTTP status picks the result: a region on success, a mapped code on
 * 400, and ServiceNotAvailable otherwise. Exceptions are logged and turned into error results
 * rather than thrown, so callers check Ok() instead of catching.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Ccs;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConsentService.Contracts;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Http;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConsentService
{
    [Export(typeof(IConsentServiceClient), IsSingleton = true)]
    public class ConsentServiceClient : IConsentServiceClient, ILoggable
    {
        /// <summary>
        /// The dependencies are Lazy, so the configuration source, HTTP factory and identity
        /// provider are first resolved inside MatchRegion, not at construction.
        /// </summary>
        private readonly Lazy<ICloudConfigurationSource> cloudConfigurationSource;
        private readonly Lazy<IHttpClientFactory> httpClientFactory;
        private readonly Lazy<IIdentityProvider> identityProvider;

        public ILogging Logging { get; private set; }

        /// <summary>
        /// Expects an already escaped email: base URL B and escaped email E give
        /// "B/person/region-match?email=E".
        /// </summary>
        private Func<string, string, string> BuildRegionMatchUrl =>
            (baseUrl, email) =>
                $"{baseUrl}/person/region-match?email={email}";

        [ImportingConstructor]
        public ConsentServiceClient(
            Lazy<ICloudConfigurationSource> cloudConfigurationSource,
            Lazy<IHttpClientFactory> httpClientFactory,
            Lazy<IIdentityProvider> identityProvider,
            [Instance(IsOptional = true)] ILogging<ConsentServiceClient>? logger = null)
        {
            this.cloudConfigurationSource = cloudConfigurationSource;
            this.httpClientFactory = httpClientFactory;
            this.identityProvider = identityProvider;
            // Logging can be null here, because the logger import is optional.
            this.Logging = logger;
        }

        public async Task<RegionMatchRequestResult> MatchRegion(string endUserEmail)
        {
            try
            {
                // Escapes the email before it is put in the query string, so a character such as
                // "+" goes out as "%2B" and does not change the query. A null email makes
                // EscapeDataString throw, and the last catch block below turns that into a
                // ServiceNotAvailable error.
                endUserEmail = Uri.EscapeDataString(endUserEmail);
                var capabilityData = await cloudConfigurationSource.Value.GetConfiguration().ConfigureAwait(false);
                var httpClient = httpClientFactory.Value.Create();
                // The token goes into the request's Authorization header below. This await, unlike
                // the configuration await, has no ConfigureAwait(false).
                var token = await identityProvider.Value.GetToken(PolicyType.B2BC2C);
                var endpoint = BuildRegionMatchUrl(capabilityData.Consent.ConsentServiceUrl, endUserEmail);
                
                // The HttpClient is one shared instance, so the token is set on this request
                // message and not on the client's default headers. That keeps one call's header
                // out of other callers' requests.
                var response = await httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, endpoint)
                {
                    Headers = { Authorization = token }
                });

                // On any 2xx status, the "status" field of the body becomes the EndUserRegion. The
                // result's ErrorCode stays null, so Ok() returns true.
                if (response.IsSuccessStatusCode)
                {
                    var successResponse =
                        JsonConvert.DeserializeObject<MatchRegionResponseBody>(await response.Content.ReadAsStringAsync());
                    return new RegionMatchRequestResult(successResponse.status);
                }

                // On 400, the raw body is kept as ErrorString and its Code is mapped. Only
                // "InvalidParameter" becomes InvalidEmail. A body that is not JSON makes
                // DeserializeObject throw, and that lands in the last catch as
                // ServiceNotAvailable.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var errorResponse = JsonConvert.DeserializeObject<ConsentServiceBadRequestResponse>(content);
                    return RegionMatchRequestResult.Error(
                        content,
                        ConsentServiceResponseUtilities.ErrorStringToCode(errorResponse.Code));
                }

                // Any other status, such as 401 or 500, gives ServiceNotAvailable with an empty
                // ErrorString.
                return RegionMatchRequestResult.Error(
                    string.Empty,
                    ConsentServiceErrorCode.ServiceNotAvailable);
            }
            catch (HttpRequestException httpException)
            {
                // The catch blocks run from specific to general, so HttpRequestException and
                // CapabilityGetterException get their own log text before the catch-all.
                return CreateGenericErrorFromException(RegionMatchRequestResult.Error, "Http request for reset password failed", httpException);
            }
            catch (CapabilityGetterException capabilityGetterException)
            {
                return CreateGenericErrorFromException(RegionMatchRequestResult.Error, "Failed to download capabilities needed for reset password", capabilityGetterException);
            }
            catch (Exception exception)
            {
                return CreateGenericErrorFromException(RegionMatchRequestResult.Error, "Unknown exception when trying to request reset password", exception);
            }
        }

        /// <summary>
        /// Logs the exception, then builds the error through the factory it is given, such as
        /// RegionMatchRequestResult.Error. The ErrorString joins the message, the exception text
        /// and the stack trace. The code is always ServiceNotAvailable.
        /// </summary>
        private TResult CreateGenericErrorFromException<TResult>(Func<string, ConsentServiceErrorCode, TResult> message, string errorMessage, Exception ex) where TResult : ConsentServiceRequestResult<TResult>, new()
        {
            this.Log().Error(errorMessage ?? "", ex);
            return message($"{errorMessage} {ex.Message}, {ex.StackTrace}", ConsentServiceErrorCode.ServiceNotAvailable);
        }

        /// <summary>
        /// The success body's shape. Json.NET matches property names without regard to case, so a
        /// JSON key "status" fills this field.
        /// </summary>
        class MatchRegionResponseBody
        {
            public EndUserRegion status;
        }
    }
}
