using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Encapsulates resolution logic of string resources into the actual language or locale.
    /// </summary>
    public interface IPhoenixStringResolver
    {
        /// <summary>
        /// Tries to get resolved string from given key and locale.
        /// </summary>
        /// <param name="resourceKey">The key for string resource to resolve.</param>
        /// <param name="locale">The locale.</param>
        /// <param name="result">The resolved result.</param>
        /// <returns>True, if dictionary contains key for locale.</returns>
        bool TryGetString(string resourceKey, string locale, out string result);

        /// <summary>
        /// Gets the string from resource dictionary for given key.
        /// </summary>
        /// <param name="resourceKey">The key for string resource to resolve.</param>
        /// <returns>The resolved string.</returns>
        string GetString(string resourceKey);

        /// <summary>
        /// Gets the string from resource dictionary for given key in locale.
        /// </summary>
        /// <param name="resourceKey">The key for string resource to resolve.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>The resolved string.</returns>
        string GetString(string resourceKey, string locale);

        /// <summary>
        /// Gets a string resolver which resolves the provided resourceKey.
        /// </summary>
        /// <param name="resourceKey">The key to resolve.</param>
        /// <returns>The string resolver function.</returns>
        Func<string> GetStringResolver(string resourceKey);

        /// <summary>
        /// Gets a string resolver which resolves the provided resourceKey for the specified locale.
        /// </summary>
        /// <param name="resourceKey">The key to resolve.</param>
        /// <param name="locale">The locale to resolve for.</param>
        /// <returns>The string resolver function.</returns>
        Func<string> GetStringResolver(string resourceKey, string locale);

        /// <summary>
        /// Gets a string  for the given resource key after applying branding transformation if applicable.
        /// </summary>
        /// <param name="resourceKey">Resource key to resolve</param>
        /// <returns>Branded string corresponding to the resource key</returns>
        string GetBrandedString(string resourceKey);
    }
}
