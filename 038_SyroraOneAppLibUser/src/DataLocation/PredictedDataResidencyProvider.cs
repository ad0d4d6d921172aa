/*
 * Guesses the user's data residency country. The device's country code is first looked up in the
 * country list from the data location service. If that gives no entry, a fallback code from the
 * identity configuration is looked up the same way, and CountryEntity.Empty is returned when that
 * also finds nothing.
 */
using Syrora.OneApp.Lib.InternalFramework.Location;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.User.Authentication;
using Syrora.OneApp.Lib.User.Authentication.Identity.CapabilityApi;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;

namespace Syrora.OneApp.Lib.User.DataLocation;

internal sealed class PredictedDataResidencyProvider : IPredictedDataResidencyProvider
{
    private readonly IDataLocationService dataLocationService;
    private readonly IDeviceCountryProvider deviceCountryProvider;
    private readonly IIdentityConfigurationProvider identityConfigurationProvider;

    public PredictedDataResidencyProvider(
        IDataLocationService dataLocationService,
        IDeviceCountryProvider deviceCountryProvider,
        IIdentityConfigurationProvider identityConfigurationProvider)
    {
        this.dataLocationService = dataLocationService;
        this.deviceCountryProvider = deviceCountryProvider;
        this.identityConfigurationProvider = identityConfigurationProvider;
    }

    public async Task<CountryEntity> GetPredictedResidencyAsync()
    {
        var predictedCountry = await TakeCountryEntityFromCcsAsync(deviceCountryProvider.GetDeviceCountryCode().CodeIsoAlpha2);

        return predictedCountry ?? await GetFallbackCountryCodeAsync();
    }

    private async Task<CountryEntity> GetFallbackCountryCodeAsync()
    {
        var fallbackCountryCode = await GetConfigFallbackCountryCodeAsync();

        var countryEntity = await TakeCountryEntityFromCcsAsync(fallbackCountryCode);

        return countryEntity ?? CountryEntity.Empty;
    }

    /// <summary>
    /// Returns null for CountryCode.Empty's string form without loading the list. It also returns
    /// null when the list has entries but none whose code string equals the given one. Both cases
    /// send GetPredictedResidencyAsync to the fallback.
    /// </summary>
    private async Task<CountryEntity?> TakeCountryEntityFromCcsAsync(string code)
    {
        if (code == CountryCode.Empty.ToString())
        {
            return null;
        }
        var countries =
            (await dataLocationService.LoadAvailableCountries())
            .Select(x => x)
            .ToArray();

        // An empty country list gives CountryEntity.Empty rather than null, so the caller's ??
        // keeps it and no configured code is tried.
        return countries.Length != 0
            ? Array.Find(countries, x => x != null! && x.Code.ToString() == code)
            : CountryEntity.Empty;
    }

    /// <summary>
    /// A failed configuration lookup, a missing value or a missing fallback code all give an empty
    /// string.
    /// </summary>
    private async Task<string> GetConfigFallbackCountryCodeAsync()
    {
        var dataLocationParameters = await identityConfigurationProvider.GetDataLocationParametersAsync();
        if (!dataLocationParameters.IsSuccess)
        {
            return string.Empty;
        }

        return dataLocationParameters.Value?.FallbackCountryCode ?? string.Empty;
    }
}
