/*
 * Reports whether the core dump logging capability is available, with its key and endpoint.
 */
namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface
{
    public interface ICoreDumpLoggingCapabilityWrapper
    {
        string SubscriptionKey { get; }

        string ServiceEndpoint { get; }

        bool CapabilityAvailable { get; }
    }
}
