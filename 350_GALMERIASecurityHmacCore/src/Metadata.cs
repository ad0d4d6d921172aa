namespace GALMERIA.Security.Hmac.Core
{
    /// <summary>
    /// The authentication scheme name and the signing version written into every HMAC
    /// authorization header and covered by the request signature.
    /// </summary>
    public static class Metadata
    {
        public const string Provider = "HMAC-SHA256";

        public const string Version = "1";
    }
}
