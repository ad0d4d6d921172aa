namespace GALMERIA.Security.Hmac.Client.Extensions
{
    using System.Linq;
    using System.Net.Http.Headers;
    using Core.Headers;

    /// <summary>
    /// A set of extension methods used for extracting/appending information to an <see cref="HttpResponseHeaders"/>
    /// </summary>
    public static class HttpResponseHeaderExtensions
    {
        /// <summary>
        /// Gets the value of <see cref="HeaderNames.XServerAuthorizationHMACSHA256"/>
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        public static string GetXServerAuthorizationHMACSHA256(this HttpResponseHeaders headers)
        {
            System.Collections.Generic.IEnumerable<string> list;

            // A missing header reads as an empty string, so comparisons with it never see null.
            return headers.TryGetValues(HeaderNames.XServerAuthorizationHMACSHA256, out list) ? list.FirstOrDefault() ?? string.Empty : string.Empty;
        }
    }
}
