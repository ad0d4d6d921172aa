/*
 * Routes each incoming remote-assistance package to a function executer that the selector picks
 * for it, and lets that executer reach a port-scanning callback through this instance. Only one
 * callback can be attached at a time. Until one is attached, PortDetected does nothing.
 */
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService;

internal class RemoteAssistanceHcpPortScanningCallback : IRemoteAssistanceHcpPortScanningCallback
{
    private readonly IFunctionExecuterSelector<IRemoteAssistanceHcpPortScanningCallback> selector;
    /// <summary>
    /// Null until Attach succeeds and again after Detach. IsAttached, PortDetected and
    /// WaitForDetectionCompletion all read this field.
    /// </summary>
    private IPortScanningCallback? portScanningCallback;
    private readonly ILogger? logger;

    public RemoteAssistanceHcpPortScanningCallback(IFunctionExecuterSelector<IRemoteAssistanceHcpPortScanningCallback> selector, ILoggerProvider? loggerProvider)
    {
        this.selector = selector;
        this.logger = loggerProvider?.GetLogger<RemoteAssistanceHcpPortScanningCallback>();
    }

    public bool IsAttached => portScanningCallback != null;

    /// <summary>
    /// The first attachment wins. For example, Attach(a) returns true and Attach(b) then returns
    /// false. After Detach, Attach(b) returns true. A null argument is refused with false.
    /// </summary>
    public bool Attach(IPortScanningCallback portScanningCallback)
    {
        if (this.portScanningCallback != null || portScanningCallback == null)
        {
            return false;
        }
        this.portScanningCallback = portScanningCallback;
        return true;
    }

    public void Detach()
    {
        portScanningCallback = null;
    }

    public Task PortDetected(string port)
    {
        if (portScanningCallback == null)
        {
            // Returns a completed task, so callers can await the call whether or not a callback is
            // attached.
            return Task.CompletedTask;
        }
        return portScanningCallback.PortDetected(port);
    }

    public Task WaitForDetectionCompletion()
    {
        return portScanningCallback!.WaitForDetectionCompletion();
    }

    public async Task ReceivePackageAsync(object sender, ReceivePackageAsyncEventArgs eventArgs)
    {
        // If no executer matches the package, the method returns without touching the event args,
        // so ResponsePackage and IsHandled keep whatever values they had.
        var functionExecuter = selector?.GetFunctionExecuter(eventArgs.ReceivePackage);
        if (functionExecuter == null)
        {
            return;
        }
        // A logging scope is built only when RemoteTraceId is positive and a Trigger is present. A
        // package with RemoteTraceId 0 gets a null scope.
        LoggingScope? scope = eventArgs.ReceivePackage.RemoteTraceId > 0 && eventArgs.ReceivePackage.Trigger != null
            ? new LoggingScope(
                eventArgs.ReceivePackage.RemoteTraceId,
                eventArgs.ReceivePackage.Trigger,
                eventArgs.ReceivePackage.Port)
            : null;

        using var _ = logger?.SetScopedContext(scope);
        var functionContext = new FunctionContext()
        {
            OriginalPayload = eventArgs.OriginalPayload,
            OriginalPackage = eventArgs.ReceivePackage,
        };


        // The executer receives this instance as its target, so it can call PortDetected or
        // WaitForDetectionCompletion. IsHandled is set only after the await completes, so an
        // exception leaves the package unhandled.
        eventArgs.ResponsePackage = await functionExecuter.ExecuteAsync(functionContext, this).ConfigureAwait(false);
        eventArgs.IsHandled = true;
    }
}
