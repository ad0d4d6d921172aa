/*
 * Location flow steps screens invoke: next, skip, back, and service-unavailable or no-internet
 * notices, beyond the request facade.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Location;

public interface ILocationFlow : IRequestLocationFacade
{
    Task GoNextAsync();

    Task SkipAsync();

    Task GoBackAsync();

    Task NotifyServiceUnavailableAsync();

    Task NotifyNoInternetAsync();
}
