/*
 * Asks the OneCustomer service to send a reset-password email, and returns a
 * ResetPasswordRequestResult. SendResetPasswordEmailRequestAsync reads the Identity section of the
 * cloud configuration. It builds the request from that section's client id and tenant, the
 * reset-password redirect and the UI culture name. It then fills the endpoint template and POSTs
 * the request as camelCase JSON through the shared HttpClient. The status code picks the result,
 * and exceptions are logged and returned as ServiceNotAvailable errors instead of being thrown. No
 * Authorization header is sent on this request.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Ccs;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Http;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer.Contracts;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer
{
    [Export(typeof(IOneCustomerClient), IsSingleton = true)]
    public class OneCustomerClient : IOneCustomerClient, ILoggable
    {
        private readonly Lazy<ICloudConfigurationSource> cloudConfigurationSource;
        private readonly Lazy<IHttpClientFactory> httpClientFactory;
        private readonly Lazy<IUICultureProvider> cultureProvider;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public OneCustomerClient(Lazy<ICloudConfigurationSource> cloudConfigurationSource,
            Lazy<IHttpClientFactory> httpClientFactory,
            Lazy<IUICultureProvider> cultureProvider,
            [Instance(IsOptional = true)] ILogging<OneCustomerClient>? logging = null)
        {
            this.cloudConfigurationSource = cloudConfigurationSource;
            this.httpClientFactory = httpClientFactory;
            this.cultureProvider = cultureProvider;
            Logging = logging;
        }

        public async Task<ResetPasswordRequestResult> SendResetPasswordEmailRequestAsync(string email)
        {
            try
            {
                // Only the Identity section is used; its CreateAccountFlow supplies both the
                // redirect and the endpoint template.
                var capabilityData = (await cloudConfigurationSource.Value.GetConfiguration().ConfigureAwait(false)).Identity;

                var accountFlowConfiguration = capabilityData.CreateAccountFlow;
                // The UI culture name becomes CultureCode in the JSON body.
                var clientCultureName = cultureProvider.Value.Name;
                var request = new OneCustomerRequest(email, capabilityData.ClientId, capabilityData.TenantName,
                    accountFlowConfiguration.ExternalRedirects.ResetPassword, clientCultureName);

                var httpClient = httpClientFactory.Value.Create();

                var endpoint = GetResetPasswordEndpoint(accountFlowConfiguration);
                // A new request message is built for each call, so the JSON content is never
                // attached to the shared client.
                var response = await httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Post, endpoint)
                {
                    Content = SerializeJsonRequest(request),
                });

                if (response.IsSuccessStatusCode)
                {
                    // Any 2xx status yields a default result whose ErrorCode is null, so Ok()
                    // returns true.
                    var successResponse =
                        JsonConvert.DeserializeObject<CorrectResetPasswordResponse>(await response.Content.ReadAsStringAsync());
                    return new ResetPasswordRequestResult();
                }

                // On 400, the raw body is kept as ErrorString and its Code is mapped. An empty
                // body makes DeserializeObject return null, and reading Code then throws. That
                // exception, like a non-JSON body, ends in the catch-all as ServiceNotAvailable.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var errorResponse = JsonConvert.DeserializeObject<BadRequestResetPasswordResponse>(content);
                    return ResetPasswordRequestResult.Error(
                        content,
                        OneCustomerResponseUtilities.ErrorStringToCode(errorResponse.Code));
                }

                // Other statuses, such as 404 or 503, give ServiceNotAvailable with an empty
                // ErrorString.
                return ResetPasswordRequestResult.Error(
                    string.Empty,
                    OneCustomerErrorCode.ServiceNotAvailable);
            }
            catch (HttpRequestException httpException)
            {
                return CreateGenericErrorFromException(ResetPasswordRequestResult.Error, "Http request for reset password failed", httpException);
            }
            catch (CapabilityGetterException capabilityGetterException)
            {
                return CreateGenericErrorFromException(ResetPasswordRequestResult.Error, "Failed to download capabilities needed for reset password", capabilityGetterException);
            }
            catch (Exception exception)
            {
                return CreateGenericErrorFromException(ResetPasswordRequestResult.Error, "Unknown exception when trying to request reset password", exception);
            }
        }

        /// <summary>
        /// Fills the base URL into the template. For example,
        /// "{onecustomer_api_endpoint_base}/reset" with base B becomes "B/reset". A template
        /// without the placeholder is returned unchanged, and a null base removes the placeholder.
        /// </summary>
        private static string GetResetPasswordEndpoint(CreateAccountFlow accountFlowConfiguration)
        {
            return accountFlowConfiguration.EndpointTemplates.ResetPassword.Replace("{onecustomer_api_endpoint_base}", accountFlowConfiguration.OneCustomerApiEndpointBase);
        }

        /// <summary>
        /// Logs the exception, then builds the error through the factory it is given. The
        /// ErrorString joins the message, the exception text and the stack trace, and the code is
        /// always ServiceNotAvailable.
        /// </summary>
        private TResult CreateGenericErrorFromException<TResult>(Func<string, OneCustomerErrorCode, TResult> message, string errorMessage, Exception ex) where TResult : OneCustomerRequestResult<TResult>, new()
        {
            this.Log().Error(errorMessage ?? "", ex);
            return message($"{errorMessage} {ex.Message}, {ex.StackTrace}", OneCustomerErrorCode.ServiceNotAvailable);
        }

        /// <summary>
        /// Sends the JSON as UTF-8 with the application/json media type, on one line with no
        /// indentation.
        /// </summary>
        private static StringContent SerializeJsonRequest<T>(T request)
        {
            return new StringContent(
                JsonConvert.SerializeObject(request, Formatting.None, GetSettings()),
                Encoding.UTF8,
                "application/json"
            );
        }

        /// <summary>
        /// Builds new settings on each call. Property names become camelCase (ClientId becomes
        /// "clientId"), and null values are left out, so a null Email sends no "email" key.
        /// </summary>
        private static JsonSerializerSettings GetSettings()
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy(),
                },
                NullValueHandling = NullValueHandling.Ignore
            };
        }

        /// <summary>
        /// The shape of the success body.
        /// </summary>
        class CorrectResetPasswordResponse
        {
            public string Id { get; set; }
        }
        /// <summary>
        /// The shape of the 400 body. Only Code feeds the error mapping.
        /// </summary>
        class BadRequestResetPasswordResponse
        {
            public string Code { get; set; }
            public string Error { get; set; }
        }
    }
}
