/*
 * Declares async operations to fetch a capability as a typed ServiceResponse, register a
 * capability by id and version, and set the default country and region.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
	public interface ICapabilitiesService
	{
		Task<ServiceResponse<T>> GetCapability<T>(string capability, object additionalParams = null) where T : class;

		Task RegisterCapability(string id, System.Version version, object parameters = null);

		Task SetDefaultCountry(string country);

		Task SetDefaultRegion(string region);
	}
}
