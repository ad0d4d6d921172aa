using System.Globalization;
using System.Linq;

namespace Syrora.SoundStudio.UI.Logic
{
    public partial class CultureInfoProvider
    {
        private const string FallbackCultureName = "en";

        /// <summary>
        /// The system's UI culture when it is installed, else its neutral parent, else English, else the first installed.
        /// </summary>
        private CultureInfo GetDefaultCultureFromInstalledOnes(CultureInfo[] installed)
        {
            var system = CultureInfo.InstalledUICulture;
            return installed.FirstOrDefault(c => c.Name == system.Name)
                   ?? installed.FirstOrDefault(c => c.Name == system.TwoLetterISOLanguageName)
                   ?? installed.FirstOrDefault(c => c.TwoLetterISOLanguageName == system.TwoLetterISOLanguageName)
                   ?? installed.FirstOrDefault(c => c.Name == FallbackCultureName)
                   ?? installed.FirstOrDefault()
                   ?? CultureInfo.GetCultureInfo(FallbackCultureName);
        }
    }
}
