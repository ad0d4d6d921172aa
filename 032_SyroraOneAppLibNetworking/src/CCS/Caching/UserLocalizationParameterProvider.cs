/*
 * Holds the user's country code, starting from the value saved in app preferences and using the
 * device's ISO alpha-2 country code when nothing is saved. SetCountry updates both the property
 * and the stored preference, so the choice is read back on the next construction.
 */
using Microsoft.Maui.ApplicationModel;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Caching;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Lib.Networking.CCS.Caching;

public sealed class UserLocalizationParameterProvider : IUserLocalizationParameterProvider, IUserLocalizationParameterSetter
{
    private static string LastUsedUserCountryKey = "LastUsedUserCountryKey";

    private readonly IPreferencesWrapper _preferencesWrapper;

    public UserLocalizationParameterProvider(IDeviceCountryProvider deviceCountryProvider, IPreferencesWrapper preferencesWrapper)
    {
        _preferencesWrapper = preferencesWrapper;
        var userCountry = _preferencesWrapper.Get(LastUsedUserCountryKey, string.Empty);
        // An empty saved string counts as unset, so the device country is used instead.
        UserCountry = string.IsNullOrEmpty(userCountry) ? deviceCountryProvider.GetDeviceCountryCode().CodeIsoAlpha2 : userCountry;
    }

    public string UserCountry { get; private set; }

    public void SetCountry(string country)
    {
        UserCountry = country;
        _preferencesWrapper.Set(LastUsedUserCountryKey, country);
    }
}
