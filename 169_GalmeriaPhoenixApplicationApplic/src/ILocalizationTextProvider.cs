namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Obtains localized texts.
    /// </summary>
    public interface ILocalizationTextProvider
    {
        /// <summary>
        /// Gets the localized text with the provided <paramref name="resourceKey"/>.
        /// </summary>
        /// <param name="resourceKey">The key of the resource which text must be returned.</param>
        /// <returns>The localized text with the provided <paramref name="resourceKey"/>.</returns>
        string GetText(string resourceKey);

        /// <summary>
        /// Tries the get a localized text with the provided <paramref name="resourceKey"/>.
        /// </summary>
        /// <param name="resourceKey">The key of the resource which text must be returned.</param>
        /// <param name="result">The return text.</param>
        /// <returns>Returns <c>True</c> if a resource was found, otherwise <c>False</c></returns>
        bool TryGetText(string resourceKey, out string result);
    }
}
