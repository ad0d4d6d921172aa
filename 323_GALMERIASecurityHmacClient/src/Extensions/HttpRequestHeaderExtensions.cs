namespace GALMERIA.Security.Hmac.Client.Extensions
{
    using System.Linq;
    using System.Net.Http.Headers;
    using Core.Headers;

    /// <summary>
    /// A set of extension methods used for extracting/appending information to an <see cref="HttpRequestHeaders"/>
    /// </summary>
    public static class HttpRequestHeaderExtensions
    {
        /// <summary>
        /// Sets the value of <see cref="HeaderNames.XAuthorizationContentSHA256"/>
        /// </summary>
        /// <param name="headers"></param>
        /// <param name="hash"></param>
        public static void SetXAuthorizationContentSHA256(this HttpRequestHeaders headers, string hash)
        {
            if (headers == null)
            {
                return;
            }

            // Remove first so a re-signed request carries only one value instead of appending a
            // second.
            headers.Remove(HeaderNames.XAuthorizationContentSHA256);

            // An empty hash leaves the header absent rather than present with no value.
            if (!string.IsNullOrEmpty(hash))
            {
                headers.Add(HeaderNames.XAuthorizationContentSHA256, hash);
            }
        }

        /// <summary>
        /// Sets the value of <see cref="HeaderNames.XAuthorizationTimestamp"/>
        /// </summary>
        /// <param name="headers"></param>
        /// <param name="timestamp"></param>
        public static void SetXAuthorizationTimestamp(this HttpRequestHeaders headers, string timestamp)
        {
            if (headers == null)
            {
                return;
            }

            // Removing before adding keeps a single timestamp when the same request is signed
            // twice.
            headers.Remove(HeaderNames.XAuthorizationTimestamp);
            headers.Add(HeaderNames.XAuthorizationTimestamp, timestamp);
        }

        /// <summary>
        /// Gets the value of <see cref="HeaderNames.XAuthorizationTimestamp"/>
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        public static string GetXAuthorizationTimestamp(this HttpRequestHeaders headers)
        {
            System.Collections.Generic.IEnumerable<string> list;

            // A missing header or null first value reads as an empty string, never null.
            return headers.TryGetValues(HeaderNames.XAuthorizationTimestamp, out list) ? list.FirstOrDefault() ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// Extracts the <see cref="HmacAuthenticationHeader"/> from the current request headers
        /// </summary>
        /// <param name="headers">Current request headers</param>
        /// <returns></returns>
        public static HmacAuthenticationHeader GetHmacAuthentication(this HttpRequestHeaders headers)
        {
            // With no headers or no Authorization header, an empty string is parsed instead of
            // null.
            return HmacAuthenticationHeader.TryParse(headers?.Authorization?.ToString() ?? string.Empty);
        }
    }
}
