/*
 * Reads the "coredumplogging" capability from the capabilities service and exposes its API
 * endpoint and subscription key without ever waiting on the request. Each property read calls
 * GetCapability again and returns null unless that task has already run to completion.
 * CapabilityAvailable is true only when both the endpoint and the key come back non-empty.
 */
namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine
{
    using System.Threading.Tasks;

    using Composition;
    using CoreDumpLoggingEngineInterface;
    using Galmeria.Phoenix.Configuration.ComponentConfiguration;

    [Export(typeof(ICoreDumpLoggingCapabilityWrapper), IsSingleton = true)]
    public class CoreDumpLoggingCapabilityWrapper : ICoreDumpLoggingCapabilityWrapper
    {
        private readonly ICapabilitiesService capabilitiesService;

        [ImportingConstructor]
        public CoreDumpLoggingCapabilityWrapper(
            ICapabilitiesService capabilitiesService)
        {
            this.capabilitiesService = capabilitiesService;
        }

        public string SubscriptionKey
        {
            get
            {
                var capabilityRequestTask = capabilitiesService
                    .GetCapability<Models.Responses.CoreDumpLoggingCapability>("coredumplogging");

                // Result is read only after a successful finish, so a pending, faulted or
                // cancelled request yields null instead of blocking or rethrowing; the
                // null-conditional chain also turns missing response parts into null.
                if (capabilityRequestTask.IsCompleted && capabilityRequestTask.Status == TaskStatus.RanToCompletion)
                {
                    var capability = capabilityRequestTask.Result;
                    return capability.ResponseData?.Api?.OcpApimSubscriptionKey;
                }

                return null;
            }
        }

        public string ServiceEndpoint
        {
            get
            {
                var capabilityRequestTask = capabilitiesService
                    .GetCapability<Models.Responses.CoreDumpLoggingCapability>("coredumplogging");

                if (capabilityRequestTask.IsCompleted && capabilityRequestTask.Status == TaskStatus.RanToCompletion)
                {
                    var capability = capabilityRequestTask.Result;
                    return capability.ResponseData?.Api?.Endpoint;
                }

                return null;
            }
        }

        public bool CapabilityAvailable
        {
            get
            {
                // This queries the service once per property on every read, so a request that has
                // not finished yet makes the capability count as unavailable rather than delaying
                // the caller.
                return !string.IsNullOrEmpty(ServiceEndpoint) && !string.IsNullOrEmpty(SubscriptionKey);
            }
        }
    }
}
