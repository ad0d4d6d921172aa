namespace Syrora.MpHal.ChipService.RemoteAssistance;

/// <summary>
/// Function Executer selector for Cloud Communications connection.
/// </summary>
/// <seealso cref="IFunctionExecuterSelector{TParameter}" />
internal class EndUserClientFunctionExecuterSelector
    : FunctionExecuterSelector<IRemoteAssistanceEndUserTransport, IFunctionExecuter<IRemoteAssistanceEndUserTransport>>
{
    /// <summary>
    /// Dispatches calls that arrive at the end-user side.
    /// </summary>
    public EndUserClientFunctionExecuterSelector(IFunctionExecuter<IRemoteAssistanceEndUserTransport>[] functionExecuters)
        : base(functionExecuters)
    {
    }
}

/// <summary>
/// Function Executer selector for Cloud Communications connection.
/// </summary>
/// <seealso cref="IFunctionExecuterSelector{TParameter}" />
internal class HcpPublisherFunctionExecuterSelector
    : FunctionExecuterSelector<IRemoteAssistanceHcpPublisher, IFunctionExecuter<IRemoteAssistanceHcpPublisher>>
{
    /// <summary>
    /// Dispatches calls that arrive at the publisher side.
    /// </summary>
    public HcpPublisherFunctionExecuterSelector(IFunctionExecuter<IRemoteAssistanceHcpPublisher>[] functionExecuters)
        : base(functionExecuters)
    {
    }
}

/// <summary>
/// Function Executer selector for Cloud Communications connection.
/// </summary>
/// <seealso cref="IFunctionExecuterSelector{TParameter}" />
internal class HcpPortScanningCallbackFunctionExecuterSelector
    : FunctionExecuterSelector<IRemoteAssistanceHcpPortScanningCallback, IFunctionExecuter<IRemoteAssistanceHcpPortScanningCallback>>
{
    /// <summary>
    /// Dispatches port-scanning callbacks to the publisher side.
    /// </summary>
    public HcpPortScanningCallbackFunctionExecuterSelector(IFunctionExecuter<IRemoteAssistanceHcpPortScanningCallback>[] functionExecuters)
        : base(functionExecuters)
    {
    }
}
