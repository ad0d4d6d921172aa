/*
 * Immutable parameter passed between the data-location screens and their flow. The constructor is
 * private, so instances come only from the four factories. Each factory fills the fields it does
 * not use with CountryEntity.Empty, false or an empty array rather than null.
 */
using Syrora.OneApp.Lib.User.Contracts.DataLocation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models;

public class DataLocationNavigationParameter
{
    public CountryEntity CurrentCountry { get; }
    public CountryEntity TargetCountry  { get; }
    public bool          IsCancelled    { get; }
    public IEnumerable<CountryEntity> AvailableCountries { get; }
    
    private DataLocationNavigationParameter(CountryEntity currentCountry, CountryEntity targetCountry, bool isCancelled, IEnumerable<CountryEntity> availableCountries)
    {
        CurrentCountry = currentCountry;
        TargetCountry = targetCountry;
        IsCancelled = isCancelled;
        AvailableCountries = availableCountries;
    }

    public static DataLocationNavigationParameter CreateWithAvailableCountries(CountryEntity selectedCountry, IEnumerable<CountryEntity> availableCountries) => new(selectedCountry, CountryEntity.Empty, false, availableCountries);
    
    public static DataLocationNavigationParameter CreateWithCountries(CountryEntity currentCountry, CountryEntity targetCountry) => new(currentCountry, targetCountry, false, Array.Empty<CountryEntity>());

    public static DataLocationNavigationParameter CreateWithTargetCountry(CountryEntity targetCountry) => new(CountryEntity.Empty, targetCountry, false, Array.Empty<CountryEntity>());

    /// <summary>
    /// Carries no countries; the flag tells the flow whether the user cancelled, and false serves
    /// as a neutral parameter when nothing else is at hand.
    /// </summary>
    public static DataLocationNavigationParameter CreateCancellation(bool value) => new(CountryEntity.Empty, CountryEntity.Empty, value, Array.Empty<CountryEntity>());
}
