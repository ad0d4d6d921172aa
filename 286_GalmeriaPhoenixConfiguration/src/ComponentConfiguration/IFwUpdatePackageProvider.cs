/*
 * Declares an async request that turns package identification data into an available
 * UpdatePackage.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
	public interface IFwUpdatePackageProvider
	{
		Task<UpdatePackage> RequestAvailableUpdatePackage(UpdatePackageIdentificationData availablePackageData);
	}
}
