// The before-we-start screens' strings XAML reads that the designer files lack (keys as in 077 StringsKeys), read like the other designer properties.
namespace Syrora.OneApp.Lib.UI.Translations {
    public partial class Strings {
        /// <summary>
        /// Each getter looks up, on every read, the resource named exactly like the property, with
        /// resourceCulture as the culture. The text therefore follows whichever culture applies at
        /// the time of the read.
        /// </summary>
        public static string Startup_BeforeWeStart_AllowUsToCollectAnonymousData_Here {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStart_AllowUsToCollectAnonymousData_Here", resourceCulture);
            }
        }

        /// <summary>
        /// ReadMore and WithdrawConsent are separate keys under the same
        /// AllowUsToCollectAnonymousData prefix. Each is fetched on its own, and any combining
        /// happens in the code that reads them.
        /// </summary>
        public static string Startup_BeforeWeStart_AllowUsToCollectAnonymousData_ReadMore {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStart_AllowUsToCollectAnonymousData_ReadMore", resourceCulture);
            }
        }

        public static string Startup_BeforeWeStart_AllowUsToCollectAnonymousData_WithdrawConsent {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStart_AllowUsToCollectAnonymousData_WithdrawConsent", resourceCulture);
            }
        }

        /// <summary>
        /// The Beta keys follow. Their Point numbers, 1 to 4, are part of the names and are not an
        /// index. They appear in key order, not numeric order.
        /// </summary>
        public static string Startup_BeforeWeStartBeta_AppUsageInfo_Point2 {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_AppUsageInfo_Point2", resourceCulture);
            }
        }

        public static string Startup_BeforeWeStartBeta_ForDetailsSee {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_ForDetailsSee", resourceCulture);
            }
        }

        public static string Startup_BeforeWeStartBeta_GeographicRegion_Point4 {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_GeographicRegion_Point4", resourceCulture);
            }
        }

        /// <summary>
        /// Point1 comes after Point2 and Point4 in this file, but the order of properties does not
        /// change what each one returns.
        /// </summary>
        public static string Startup_BeforeWeStartBeta_HearingAidAndDeviceData_Point1 {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_HearingAidAndDeviceData_Point1", resourceCulture);
            }
        }

        public static string Startup_BeforeWeStartBeta_HowWeUseYourData {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_HowWeUseYourData", resourceCulture);
            }
        }

        public static string Startup_BeforeWeStartBeta_IfYouDoNotAgree {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_IfYouDoNotAgree", resourceCulture);
            }
        }

        /// <summary>
        /// This returns only the stored text, and the getter adds nothing to it.
        /// </summary>
        public static string Startup_BeforeWeStartBeta_PrivacyNotice {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_PrivacyNotice", resourceCulture);
            }
        }

        /// <summary>
        /// Point3 completes the four numbered keys. Each of the four needs an entry in the
        /// resources, or its getter returns null.
        /// </summary>
        public static string Startup_BeforeWeStartBeta_TechnicalAndCrashLogs_Point3 {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_TechnicalAndCrashLogs_Point3", resourceCulture);
            }
        }

        public static string Startup_BeforeWeStartBeta_WeUseDataFromThisApp {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_WeUseDataFromThisApp", resourceCulture);
            }
        }

        public static string Startup_BeforeWeStartBeta_WeUseThisData {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_WeUseThisData", resourceCulture);
            }
        }

        /// <summary>
        /// This is the last getter. A new key needs a property named exactly as its string literal,
        /// as every one here has.
        /// </summary>
        public static string Startup_BeforeWeStartBeta_WhatWeCollect {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStartBeta_WhatWeCollect", resourceCulture);
            }
        }
    }
}
