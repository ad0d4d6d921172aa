namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Aggregates all resource dimensions and builds merged dictionaries from them; each null
    /// selector argument presumably falls back to the matching current value.
    /// </summary>
    public interface IUiResourceManager
    {
        /// <summary>
        /// Gets the available locales.
        /// </summary>
        /// <value>
        /// The available locales.
        /// </value>
        IList<UiResourceInfo> AvailableLocales { get; }

        /// <summary>
        /// Gets the available styles.
        /// </summary>
        /// <value>
        /// The available styles.
        /// </value>
        IList<UiResourceInfo> AvailableStyles { get; }

        /// <summary>
        /// Gets the current customer.
        /// </summary>
        /// <value>
        /// The current customer.
        /// </value>
        UiResourceInfo CurrentCustomer { get; }

        /// <summary>
        /// Gets the current locale.
        /// </summary>
        /// <value>
        /// The current locale.
        /// </value>
        UiResourceInfo CurrentLocale { get; }

        /// <summary>
        /// Gets the current market.
        /// </summary>
        /// <value>
        /// The current market.
        /// </value>
        UiResourceInfo CurrentMarket { get; }

        /// <summary>
        /// Gets the current style.
        /// </summary>
        /// <value>
        /// The current style.
        /// </value>
        UiResourceInfo CurrentStyle { get; }

        /// <summary>
        /// Gets the current layout.
        /// </summary>
        /// <value>
        /// The current layout.
        /// </value>
        UiResourceInfo CurrentLayout { get; }

        /// <summary>
        /// Gets the current brand.
        /// </summary>
        /// <value>
        /// The current brand.
        /// </value>
        UiResourceInfo CurrentBrand { get; }

        /// <summary>
        /// Optional method to initialize the infrastructure with a list of file names
        /// </summary>
        void Initialize(IReadOnlyList<string> resourceFiles);

        /// <summary>
        /// Gets the merged resource dictionary using the specified style.
        /// If no style is specified, the value set in <see cref="IUiStyleManager"/> will be used.
        /// </summary>
        /// <param name="style">The style.</param>
        ResourceDictionary GetMergedResourceDictionary(bool includeStringsResourceDictionaries = true,
              string style = null, string market = null, string locale = null, string customer = null, string brand = null);

        /// <summary>
        /// Same inputs as GetMergedResourceDictionary; by its name it builds a fresh dictionary
        /// instead of returning a cached one, for callers that must not share instances.
        /// </summary>
        ResourceDictionary GetMergedResourceDictionaryNoCache(bool includeStringsResourceDictionaries = true,
              string style = null, string market = null, string locale = null, string customer = null, string brand = null);

        /// <summary>
        /// Returns the individual dictionaries rather than one merged dictionary, so callers can
        /// inspect or order them themselves.
        /// </summary>
        IReadOnlyCollection<ResourceDictionary> GetAllResourceDictionaries(bool includeStringsResourceDictionaries = true,
              string style = null, string market = null, string locale = null, string customer = null, string brand = null);
    }
}
