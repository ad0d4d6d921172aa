/*
 * Bundles an operation result with a consumer support email address into one immutable object;
 * both values are stored as given, with no null or format checks.
 */
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;

namespace Syrora.OneApp.Lib.Networking.Contracts.ConsumerSupport
{
    public sealed class ConsumerSupportFacadeParameter
    {
        public ConsumerSupportFacadeParameter(OperationResult operationResult,
                                              string consumerSupportEmail)
        {
            this.OperationResult = operationResult;
            this.ConsumerSupportEmail = consumerSupportEmail;
        }

        public OperationResult OperationResult { get; }

        public string ConsumerSupportEmail { get; }
    }
}
