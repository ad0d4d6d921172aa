/*
 * Contract for matching an end user's email to a region, answered asynchronously.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConsentService
{
    public interface IConsentServiceClient
    {
        public Task<RegionMatchRequestResult> MatchRegion(string endUserEmail);
    }
}
