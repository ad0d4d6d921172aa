/*
 * Gets tokens from the token endpoint of the configured sign-in policy by posting URL-encoded
 * forms, one with user name and password and one with a refresh token. Both share RequestToken,
 * which posts the form, maps error statuses to exceptions and flattens the JSON reply into a
 * dictionary. Each value in that dictionary is the JSON value's text, so numeric fields arrive as
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.UserAccountLoginWrapper
{
    /// <summary>
    /// Signs in without UI against the B2C token endpoint of the sign-in policy (resource owner
    /// password flow), and renews with a refresh token. The reply's fields come back as strings.
    /// </summary>
    internal class B2CHelper : IB2CHelper
    {
        /// <summary>
        /// Searched for anywhere in the error text; when it is found, a failed sign-in becomes
        /// ResetPasswordRequestedException.
        /// </summary>
        private const string ResetPasswordErrorCode = "AADB2C90118";
        private readonly IB2CConfiguration configuration;

        public B2CHelper(IB2CConfiguration configuration)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public Task<IDictionary<string, object>> Login(string user, string password)
        {
            return RequestToken(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", user },
                { "password", password },
                { "client_id", configuration.ClientId },
                { "scope", Scope() },
                { "response_type", "token id_token" }
            });
        }

        public Task<IDictionary<string, object>> Login(string refreshToken)
        {
            return RequestToken(new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "refresh_token", refreshToken },
                { "client_id", configuration.ClientId },
                { "scope", Scope() }
            });
        }

        private string Scope()
        {
            // openid and offline_access always come first and configured scopes follow, joined by
            // spaces, for example "openid offline_access api.read".
            var scopes = new List<string> { "openid", "offline_access" };
            if (configuration.Scopes != null)
            {
                scopes.AddRange(configuration.Scopes);
            }

            return string.Join(" ", scopes);
        }

        private Uri TokenEndpoint()
        {
            // Trailing slashes on the instance are trimmed so the path has one separator: instance
            // X/ with tenant T and policy P gives X/T/P/oauth2/v2.0/token.
            return new Uri(string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}/oauth2/v2.0/token",
                configuration.AadInstance.TrimEnd('/'), configuration.Tenant, configuration.GetPolicyFromType(Policy.SignIn)));
        }

        private async Task<IDictionary<string, object>> RequestToken(IDictionary<string, string> form)
        {
            var response = await Post(TokenEndpoint(), UriHelper.ToParametersString(form)).ConfigureAwait(false);
            // Post also returns error responses, so the status must be checked here.
            var status = ((HttpWebResponse)response.WebResponse).StatusCode;

            // 503 is checked before parsing, so its body need not be JSON.
            if (status == HttpStatusCode.ServiceUnavailable)
            {
                throw new B2CServiceUnavailableException(response.WebResponseBody);
            }

            // Any other body must be JSON or empty; an empty or whitespace body gives an empty
            // dictionary.
            var result = Parse(response.WebResponseBody);
            if (status != HttpStatusCode.OK)
            {
                // error_description is preferred; without it, the raw body becomes the message.
                result.TryGetValue("error_description", out var description);
                var text = description as string ?? response.WebResponseBody;
                if (text != null && text.Contains(ResetPasswordErrorCode))
                {
                    throw new ResetPasswordRequestedException(text);
                }

                throw new ExternalProviderException(text);
            }

            return result;
        }

        private static async Task<WebResponseWithBody> Post(Uri uri, string body)
        {
            var request = WebRequest.CreateHttp(uri);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            var bytes = Encoding.UTF8.GetBytes(body);

            WebResponse webResponse;
            try
            {
                using (var stream = await request.GetRequestStreamAsync().ConfigureAwait(false))
                {
                    await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                }

                webResponse = await request.GetResponseAsync().ConfigureAwait(false);
            }
            catch (WebException e) when (e.Response != null)
            {
                // Error statuses still carry the B2C error body.
                webResponse = e.Response;
            }
            catch (WebException e)
            {
                // Without any response, such as when the connection fails, the failure becomes
                // NetworkException.
                throw new NetworkException(e.Message, e);
            }

            // The reader disposes only the response stream; the WebResponse itself is returned to
            // the caller inside the result.
            using (var reader = new StreamReader(webResponse.GetResponseStream()))
            {
                return new WebResponseWithBody(webResponse, await reader.ReadToEndAsync().ConfigureAwait(false));
            }
        }

        private static IDictionary<string, object> Parse(string json)
        {
            var result = new Dictionary<string, object>();
            if (string.IsNullOrWhiteSpace(json))
            {
                return result;
            }

            using (var document = JsonDocument.Parse(json))
            {
                foreach (var property in document.RootElement.EnumerateObject())
                {
                    // String values lose their quotes, while numbers and objects keep their JSON
                    // text; if a property name repeats, the last one wins.
                    result[property.Name] = property.Value.ToString();
                }
            }

            return result;
        }
    }
}
