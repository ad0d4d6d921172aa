/*
 * Creates a service of type T that targets the given base API URL string.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;

public interface IRestServiceFactory
{
    T CreateServiceFor<T>(string baseApiUrl);
}
