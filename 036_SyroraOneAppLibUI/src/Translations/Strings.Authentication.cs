// The marketing consent page's strings XAML reads that the designer files lack, read like the other designer properties.
namespace Syrora.OneApp.Lib.UI.Translations {
    public partial class Strings {
        public static string Authentication_MarketingConsent_Title {
            get {
                return ResourceManager.GetString("Authentication_MarketingConsent_Title", resourceCulture);
            }
        }

        public static string Authentication_MarketingConsent_FirstName {
            get {
                return ResourceManager.GetString("Authentication_MarketingConsent_FirstName", resourceCulture);
            }
        }

        public static string Authentication_MarketingConsent_LastName {
            get {
                return ResourceManager.GetString("Authentication_MarketingConsent_LastName", resourceCulture);
            }
        }
    }
}
