using System;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine;

/// <summary>
/// The language facts the clinical data engine needs from the configured languages.
/// </summary>
internal static class LanguageHelper
{
    /// <summary>
    /// The language category (tonal or not) the configuration gives the language; a language the
    /// configuration does not know, or gives no category, is not defined.
    /// </summary>
    internal static LanguageCategoryId GetTonality(IQueryComponentConfiguration componentConfiguration, string languageCode)
    {
        if (string.IsNullOrEmpty(languageCode))
        {
            return LanguageCategoryId.NotDefined;
        }

        var category = componentConfiguration?.GetConfigurationDocument("Shared", "LanguageConfiguration")?
            .Descendants("Languages").Descendants("Language")
            .FirstOrDefault(language => string.Equals((string)language.Attribute("InternalName"), languageCode, StringComparison.OrdinalIgnoreCase))?
            .Attribute("LanguageCategory")?.Value;
        return category switch
        {
            nameof(LanguageCategoryId.Tonal) => LanguageCategoryId.Tonal,
            nameof(LanguageCategoryId.NonTonal) => LanguageCategoryId.NonTonal,
            _ => LanguageCategoryId.NotDefined
        };
    }
}
