/*
 * Wraps a CultureInfo so that two wrappers compare and hash by their culture, and gives the
 * culture a display name read from the settings resources.
 */
namespace Syrora.SoundStudio.UI.Logic
{
    using System.Diagnostics;
    using System.Globalization;
    using Localization;

    /// <summary>
    /// Just a wrapper, do not want binary rework for api and db
    /// </summary>
    [DebuggerDisplay("{CultureInfo}")]
    public class ContentCultureInfo
    {
        private const string CultureKeyPrefix = "CultureName_";

        public CultureInfo CultureInfo { get; }

        public ILocalized<string> LocalizedName
        {
            get
            {
                var cultureNameKey = $"{CultureKeyPrefix}{CultureInfo.Name}";
                // For a culture named "de-DE" the lookup key is "CultureName_de-DE"; when the
                // resource has no value, the culture's EnglishName is returned as constant,
                // untranslated text.
                var str = SettingsResources.Current.GetLocalizedString(cultureNameKey);
                return str.Value != null
                    ? str
                    : CultureInfo.EnglishName.ToConstantLocalized();
            }
        }

        public ContentCultureInfo(CultureInfo cultureInfo)
        {
            CultureInfo = cultureInfo;
        }

        public override bool Equals(object obj)
        {
            var contentCultureInfo = obj as ContentCultureInfo;

            return CultureInfo.Equals(contentCultureInfo?.CultureInfo);
        }

        public override int GetHashCode()
        {
            return CultureInfo.GetHashCode();
        }
    }
}
