/*
 * Write-side contract that takes a country string, paired with the read-only provider interface.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Caching;

public interface IUserLocalizationParameterSetter
{
    void SetCountry(string country);

}
