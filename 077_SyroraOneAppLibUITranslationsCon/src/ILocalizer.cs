
/*
 * Contract for looking up strings by resource identifier and reporting the locale and UI language
 * codes.
 */
namespace Syrora.OneApp.Lib.UI.Translations.Contracts;

public interface ILocalizer
{
    LanguageCode LocaleLanguageCode { get; }

    LanguageCode UiLanguageCode { get; }

    string GetString(string resourceIdentifier);
}
