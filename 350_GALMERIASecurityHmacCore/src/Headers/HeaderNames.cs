/*
 * Defines the four HTTP header names of the HMAC scheme as compile-time constants, which the
 * compiler inlines into callers.
 */
namespace GALMERIA.Security.Hmac.Core.Headers
{
    public static class HeaderNames
    {
        public const string Authorization = "Authorization";

        public const string XAuthorizationTimestamp = "X-Authorization-Timestamp";

        public const string XAuthorizationContentSHA256 = "X-Authorization-Content-SHA256";

        public const string XServerAuthorizationHMACSHA256 = "X-Server-Authorization-HMAC-SHA256";
    }
}
