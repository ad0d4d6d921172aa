/*
 * Derives the device country from the first locale in the system configuration, returning
 * CountryCode.Empty when no locale is available.
 */
using Syrora.OneApp.Lib.InternalFramework.Location;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Location
{
    public sealed class DeviceCountryProviderAndroid : IDeviceCountryProvider
    {
        public CountryCode GetDeviceCountryCode()
        {
            var locale = global::Android.Content.Res.Resources.System?.Configuration?.Locales.Get(0);
            return locale != null ? new CountryCode(locale.Country) : CountryCode.Empty;
        }
    }
}
