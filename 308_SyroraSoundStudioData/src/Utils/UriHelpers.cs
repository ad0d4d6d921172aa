namespace Syrora.SoundStudio.Data.Utils
{
    using System;

    internal static class UriHelpers
    {
        private const string Scheme = "data";
        private const string CoreHost = "core";
        private const string UserHost = "user";

        /// <summary>
        /// Gets a value indicating whether a URI points to a core resource.
        /// </summary>
        /// <param name="uri">The URI</param>
        /// <returns>True, if uri points to core element; otherwise, false."/></returns>
        public static bool IsFromCore(Uri uri)
        {
            // A relative URI has no host, so only absolute URIs can count as core; the same holds
            // for user resources below.
            return uri.IsAbsoluteUri && uri.Host == CoreHost;
        }

        /// <summary>
        /// Gets a value indicating whether a URI points to a user resource.
        /// </summary>
        /// <param name="uri">The URI</param>
        /// <returns><see langword="true"/>, if uri points to a user element; otherwise,<see langword="false"/>."/></returns>
        public static bool IsFromUser(Uri uri)
        {
            return uri.IsAbsoluteUri && uri.Host == UserHost;
        }

        /// <summary>
        /// Transforms a simple element path of the form "Sounds/Foo.xml" into a fully qualifield URI identifying this resource either as user- or core resource.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="isCore">If <see langword="true"/> identify, the path as core resource and identify as user-resource otherwise.</param>
        /// <returns>A URI identifying the element.</returns>
        public static Uri ToPrefixedUri(string path, bool isCore)
        {
            return isCore ? ToCoreUri(path) : ToUserUri(path);
        }

        public static string GetPath(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }

            // LocalPath is unescaped, so a path with %20 comes back with a space.
            return uri.IsAbsoluteUri ? uri.LocalPath.Trim('/') : uri.OriginalString;
        }

        /// <summary>
        /// Converts a simple path to an absolute URI pointing to a core resource. The path is expected to be of the format "Sounds/Foo.xml"
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>An absolute URI pointing to a core resource.</returns>
        private static Uri ToCoreUri(string path)
        {
            return string.IsNullOrEmpty(path) ? null : new Uri(new UriBuilder(Scheme, CoreHost).Uri, new Uri(path, UriKind.Relative));
        }

        /// <summary>
        /// Converts a simple path to an absolute URI pointing to a user resource.The path is expected to be of the format "Sounds/Foo.xml".
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>An absolute URI pointing to a user resource.</returns>
        private static Uri ToUserUri(string path)
        {
            return string.IsNullOrEmpty(path) ? null : new Uri(new UriBuilder(Scheme, UserHost).Uri, new Uri(path, UriKind.Relative));
        }
    }
}
