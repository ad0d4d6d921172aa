/*
 * Read-only contract exposing the user's country as a single string.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Caching;

public interface IUserLocalizationParameterProvider
{
    string UserCountry { get; }
}
