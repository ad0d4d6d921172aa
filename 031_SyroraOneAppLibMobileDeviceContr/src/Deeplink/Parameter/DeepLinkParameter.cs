/*
 * Abstract base that carries the execution type shared by every deep link parameter kind.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

public abstract class DeepLinkParameter
{
    protected DeepLinkParameter(DeepLinkExecutionType executionType)
    {
        ExecutionType = executionType;
    }

    public DeepLinkExecutionType ExecutionType { get; }
}
