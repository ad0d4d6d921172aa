/*
 * Reports the current culture and the UI language as LanguageCode values and reads localized
 * strings from the Strings resources. The UI language comes from the "Language_Code" resource, so
 * it follows whichever resource set the resource manager resolves.
 */
using System.Globalization;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Lib.UI.Translations;

public sealed class Localizer : ILocalizer
{
    public LanguageCode LocaleLanguageCode => ParseCode(CultureInfo.CurrentCulture.Name);

    public LanguageCode UiLanguageCode => ParseCode(GetString("Language_Code"));

    public string GetString(string resourceIdentifier)
    {
        // A missing resource yields an empty string, not null.
        return Strings.ResourceManager.GetString(resourceIdentifier) ?? string.Empty;
    }

    private static LanguageCode ParseCode(string code)
    {
        // The split happens at the last '-' or '_', so "en-US" gives ("en", "US") and "zh-Hans-CN"
        // gives ("zh-Hans", "CN").
        int lastSeparatorIndex = code.LastIndexOfAny(['-', '_']);
        if (lastSeparatorIndex < 0)
        {
            // simple code case, e.g. "en"
            return new LanguageCode(code, null);
        }
        string languageCode = code.Substring(0, lastSeparatorIndex);
        string countryCode = code.Substring(lastSeparatorIndex + 1, code.Length - lastSeparatorIndex - 1);
        return new LanguageCode(languageCode, countryCode);
    }
}
