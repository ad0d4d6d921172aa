/*
 * Looks up localized strings by resource name, for the UI or for content, with a default value
 * given in each lookup.
 */
using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Data.Resources
{
    internal interface IListResourceProvider
    {
        ILocalized<string> GetUiLocalization(string resourceName, string defaultValue);
        ILocalized<string> GetContentLocalization(string resourceName, string defaultValue);
    }
}
