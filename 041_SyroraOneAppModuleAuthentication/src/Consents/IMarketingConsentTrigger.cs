/*
 * Declares one parameterless asynchronous operation for running a marketing consent trigger.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Authentication.Core.Consents
{
    public interface IMarketingConsentTrigger
    {
        Task TryExecuteTriggerAsync();
    }
}
