/*
 * Pairs the outcome of a capability fetch with the fetched capability record; the email facade
 * passes null for the record on each outcome other than success.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;

using JetBrains.Annotations;

namespace Syrora.OneApp.Lib.Networking.ConsumerSupport;

[UsedImplicitly]
internal sealed class ConsumerSupportCapabilityData
{
    public ConsumerSupportCapabilityData(OperationResult operationResult, OneAppCapabilityDto? capabilityDto)
    {
        OperationResult = operationResult;
        CapabilityDto = capabilityDto;
    }

    public OperationResult OperationResult { get; }

    public OneAppCapabilityDto? CapabilityDto { get; }
}
