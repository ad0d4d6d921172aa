using System;

namespace Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.LocalizedLinks
{
    /// <summary>
    /// Represents a link with a given locale.
    /// </summary>
    public sealed class LocalizedLink
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedLink" /> class.
        /// </summary>
        /// <param name="localeCode">The locale code i.e (en-GB).</param>
        /// <param name="resourceUrl">The resource URL.</param>
        /// <exception cref="ArgumentOutOfRangeException">localeCode, resourceUrl.</exception>
        public LocalizedLink(string localeCode, string resourceUrl)
        {
            // Whitespace-only locale codes are rejected here, but the URL check below rejects only
            // null or empty strings.
            if (string.IsNullOrWhiteSpace(localeCode))
            {
                throw new ArgumentOutOfRangeException("localeCode");
            }
            if (string.IsNullOrEmpty(resourceUrl))
            {
                // This reports a null or empty URL as out of range, not as a null argument.
                throw new ArgumentOutOfRangeException("resourceUrl");
            }

            this.Locale = localeCode;
            // The Uri constructor throws UriFormatException for a relative or malformed URL, so a
            // link is always absolute once built.
            this.ResourceUri = new Uri(resourceUrl);
        }

        /// <summary>
        /// Gets the locale.
        /// </summary>
        /// <value>
        /// The locale code.
        /// </value>
        public string Locale { get; }

        /// <summary>
        /// Gets the resource URL.
        /// </summary>
        /// <value>
        /// The resource URL.
        /// </value>
        public Uri ResourceUri { get; }
    }
}
