namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Exposes the active locale and the locales a user may choose from.
    /// </summary>
    public interface IUiLocaleManager
    {
        /// <summary>
        /// Gets the current locale.
        /// </summary>
        /// <value>
        /// The current locale.
        /// </value>
        UiResourceInfo CurrentLocale { get; }

        /// <summary>
        /// Gets the available locales that can be used.
        /// </summary>
        /// <value>
        /// The available locales.
        /// </value>
        IList<UiResourceInfo> AvailableLocales { get; }

        /// <summary>
        /// Optional method to initialize the infrastructure with a list of file names.
        /// </summary>
        /// <param name="resourceFiles">The resource files.</param>
        void Initialize(IReadOnlyList<string> resourceFiles);
    }
}
