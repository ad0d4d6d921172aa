using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Provides culture / region / system language.
    /// </summary>
    [Export(typeof(IGlobalizationSupport), IsSingleton = true)]
    public class GlobalizationSupport : IGlobalizationSupport
    {
        /// <summary>
        /// Maximum locale name String length in Unicode.
        /// </summary>
        private const int LOCALE_NAME_MAX_LENGTH = 85;

        /// <summary>
        /// Maximum nation length in Unicode.
        /// </summary>
        private const int NATION_MAX_LENGTH = 100;

        /// <summary>
        /// Type flag for requesting the two-letter ISO country/region code.
        /// </summary>
        private const int GEO_ISO2 = 4;

        /// <summary>
        /// Type flag: nation or country where the user is currently located.
        /// </summary>
        private const int GEO_NATION = 16;

        [ImportingConstructor]
        public GlobalizationSupport()
        {
            // The region is computed once, on the first GetSystemRegion call, and cached; later
            // changes to the Windows region are not picked up.
            this.lazySystemRegion = new Lazy<string>(this.CalculateSystemRegion);
        }

        /// <summary>
        /// CharSet.Unicode binds the wide-character API, so buffers hold UTF-16 text and are read
        /// with PtrToStringUni.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetUserDefaultLocaleName(IntPtr lpLocaleName, int cchLocaleName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetGeoInfo(int geoId, int geoType, IntPtr lpGeoData, int cchData, int langId);

        [DllImport("kernel32.dll")]
        private static extern int GetUserGeoID(int geoClass);

        /// <summary>
        /// Used to get the geo region from the system.
        /// </summary>
        /// <returns>The name of the geo region.</returns>
        public string GetSystemRegion()
        {
            return this.lazySystemRegion.Value;
        }

        private string CalculateSystemRegion()
        {
            // The LCID of the user's default locale is passed to GetGeoInfo as the language for
            // the returned geo data.
            CultureInfo selectedCultureInfo = new CultureInfo(this.GetSystemDefaultLocale());
            // GEO_NATION asks for the geo id of the nation set in the user's Windows settings.
            int geoId = GetUserGeoID(GEO_NATION);

            // Use ISO3166 Country/Region code to get fixed 2-char region code
            // Allocate Unicode character arrays of nation's maximum length.
            IntPtr bufferPtr = Marshal.AllocHGlobal(NATION_MAX_LENGTH * sizeof(char));

            // Get the system's Unicode region name, unmanaged.
            int result = GetGeoInfo(geoId, GEO_ISO2, bufferPtr, NATION_MAX_LENGTH, selectedCultureInfo.LCID);

            // The string must be copied out before FreeHGlobal below, because reading the buffer
            // after release would touch freed memory.
            string region = Marshal.PtrToStringUni(bufferPtr);
            Marshal.FreeHGlobal(bufferPtr);

            // GetGeoInfo returns 0 on failure; the two-letter code of the current .NET region, for
            // example "DE", is used instead.
            if (region == null || result == 0)
            {
                region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }

            return region;
        }

        /// <summary>
        /// Gets Windows system default locale.
        /// </summary>
        /// <returns>The system current locale.</returns>
        private string GetSystemDefaultLocale()
        {
            // Allocate Unicode character arrays of locale name's maximum length.
            IntPtr bufferMax = Marshal.AllocHGlobal(LOCALE_NAME_MAX_LENGTH * sizeof(char));

            // Get the system's Unicode locale, unmanaged.
            int result = GetUserDefaultLocaleName(bufferMax, LOCALE_NAME_MAX_LENGTH);

            string locale = Marshal.PtrToStringUni(bufferMax);
            Marshal.FreeHGlobal(bufferMax);

            // A result of 0 means the call failed; the current culture name, for example "en-US",
            // is returned instead.
            if (locale == null || result == 0)
            {
                return CultureInfo.CurrentCulture.ToString();
            }

            return locale;
        }

        /// <summary>
        /// System region setting.
        /// </summary>
        private readonly Lazy<string> lazySystemRegion;
    }
}
