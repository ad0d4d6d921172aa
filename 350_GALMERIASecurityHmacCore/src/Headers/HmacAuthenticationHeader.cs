/*
 * Builds, formats and parses the HMAC authorization header. Create turns a null header-name list
 * into an empty one. ToString and the explicit conversion both emit the scheme and then the
 * quoted, comma-separated parameters, with the signed header names joined by ';'. TryParse reads
 * that same form back, splitting the scheme off at the first space.
 */
namespace GALMERIA.Security.Hmac.Core.Headers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http.Headers;

    /// <summary>
    /// The HMAC authorization header: scheme = provider, parameter =
    /// id="..",nonce="..",version="..",headers="a;b",signature="..".
    /// </summary>
    public class HmacAuthenticationHeader
    {
        public string Provider { get; private set; }
        public string AppId { get; private set; }
        public string Nonce { get; private set; }
        public string Version { get; private set; }
        public IReadOnlyList<string> SignedHeaderNames { get; private set; }
        public string Signature { get; private set; }

        public static HmacAuthenticationHeader Create(string provider, string appId, string nonce, string version, IEnumerable<string> signedHeaderNames, string signature)
        {
            return new HmacAuthenticationHeader
            {
                Provider = provider,
                AppId = appId,
                Nonce = nonce,
                Version = version,
                SignedHeaderNames = (signedHeaderNames ?? Enumerable.Empty<string>()).ToList(),
                Signature = signature
            };
        }

        /// <summary>
        /// Parses "scheme id=..,nonce=..,..."; returns null when the text is not such a header.
        /// </summary>
        public static HmacAuthenticationHeader TryParse(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // No space, or a leading space (index 0), means there is no scheme, so parsing fails;
            // the scheme is everything before the first space.
            var space = value.IndexOf(' ');
            if (space <= 0)
            {
                return null;
            }

            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Parameters are split on every comma, so values must not contain commas: a stray
            // piece without '=' makes the whole parse return null.
            foreach (var part in value.Substring(space + 1).Split(','))
            {
                var eq = part.IndexOf('=');
                if (eq <= 0)
                {
                    return null;
                }

                // Names match case-insensitively and a repeated name keeps its last value. Only
                // the first '=' splits, so a value may itself contain '='. Trim('"') strips every
                // leading and trailing quote.
                fields[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim().Trim('"');
            }

            // The id, nonce, version and signature fields are required; headers is optional.
            if (!fields.TryGetValue("id", out var id) || !fields.TryGetValue("nonce", out var nonce) ||
                !fields.TryGetValue("version", out var version) || !fields.TryGetValue("signature", out var signature))
            {
                return null;
            }

            // A missing or empty headers field gives no signed names; "host;date" gives ["host",
            // "date"].
            fields.TryGetValue("headers", out var headers);
            return Create(value.Substring(0, space), id, nonce, version,
                string.IsNullOrEmpty(headers) ? Enumerable.Empty<string>() : headers.Split(';'), signature);
        }

        public override string ToString()
        {
            return $"{Provider} {Parameter}";
        }

        /// <summary>
        /// headers="" is written even when there are no signed names, and TryParse maps it back to
        /// an empty list, so ToString round-trips through TryParse.
        /// </summary>
        private string Parameter =>
            $"id=\"{AppId}\",nonce=\"{Nonce}\",version=\"{Version}\",headers=\"{string.Join(";", SignedHeaderNames)}\",signature=\"{Signature}\"";

        /// <summary>
        /// The cast passes the scheme and the parameter separately, as AuthenticationHeaderValue
        /// expects. A null header throws NullReferenceException here.
        /// </summary>
        public static explicit operator AuthenticationHeaderValue(HmacAuthenticationHeader header)
        {
            return new AuthenticationHeaderValue(header.Provider, header.Parameter);
        }
    }
}
