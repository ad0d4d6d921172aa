/*
 * Contract for getting capability data for a class-constrained DTO type, with the outcome wrapped
 * in CapabilityResult.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS;

public interface ICapabilityClient<TCapabilityDto>
    where TCapabilityDto : class
{
    Task<CapabilityResult> GetCapabilityData();
}
