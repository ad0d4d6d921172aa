/*
 * Wraps `IDeviceUpdateManager` for an update session's begin, apply and end steps. Each step is
 * logged with session and port, then queued on `IActionQueue` under that port's context. Each
 * method defines a local `FunctionToRun` that queues an async lambda, which calls the service and
 * awaits it through `WaitTask`. The method then invokes `FunctionToRun` at once, so queueing
 * happens during the call itself. Apply and End replace a null `Result` with an already-completed
 * task; Begin returns `Result` as is.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
// using Syrora.MpHal.DeviceUpdateManagerInterface;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Exported as a singleton under the "ServiceWrapper" contract for `IDeviceUpdateManager`.
    /// </summary>
    [Export("ServiceWrapper", new[] { typeof(IDeviceUpdateManager) }, IsSingleton = true)]
    internal class DeviceUpdateManagerWrapper
        : ServiceWrapperBase<IDeviceUpdateManager>, IDeviceUpdateManager, ILoggable
    {
        // The setter is private and used only by the constructor; the value may be null because
        // the logger import is optional.
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public DeviceUpdateManagerWrapper(
            IActionQueue actionQueue,
            [Instance(Constants.HalAccessFacadeTag)] IDeviceUpdateManager service,
            [Instance(IsOptional = true)] ILogging<DeviceUpdateManagerWrapper> logging = null)
            : base(actionQueue, service)
        {
            Logging = logging;
        }

        public Task BeginUpdateSessionAsync(string mediumSessionId, string port, System.Guid token, string serialNumber, IDeviceUpdateCallbacks callbacks)
        {
            var methodName = this.LogCall(nameof(BeginUpdateSessionAsync), mediumSessionId, port);

            // The local function is called exactly once, just below, so queueing still happens
            // synchronously inside `BeginUpdateSessionAsync`.
            Task FunctionToRun()
            {
                #pragma warning disable CS0618 // Type or member is obsolete
                return ActionQueue.QueueFunction(PortContext(mediumSessionId, port), async () =>
                {
                    var task = Service.BeginUpdateSessionAsync(mediumSessionId, port, token, serialNumber, callbacks);
                    // `token`, `serialNumber` and `callbacks` are captured by the lambda and read
                    // when the queue runs it, not at queueing time.
                    await WaitTask(this, task, methodName);
                },
                nameof(BeginUpdateSessionAsync)).Result;
                #pragma warning restore CS0618 // Type or member is obsolete
            }

            return FunctionToRun();
        }

        public Task ApplyUpdateAsync(string mediumSessionId, string port, System.Guid token, CombinedUpdatePackage updatePackage)
        {
            var methodName = this.LogCall(nameof(ApplyUpdateAsync), mediumSessionId, port);

            Task FunctionToRun() => ActionQueue.QueueFunction(PortContext(mediumSessionId, port), async () =>
                {
                    var task = Service.ApplyUpdateAsync(mediumSessionId, port, token, updatePackage);
                    await WaitTask(this, task, methodName);
                },
                nameof(ApplyUpdateAsync)).Result ?? Task.FromResult(string.Empty);

            return FunctionToRun();
        }

        public Task EndUpdateSessionAsync(string mediumSessionId, string port, System.Guid token, bool keepSopiSession)
        {
            // The payload records the flag as text, for example "KeepSopiSession = True".
            var methodName = this.LogCall(nameof(EndUpdateSessionAsync), mediumSessionId, port, $"KeepSopiSession = {keepSopiSession}");

            Task FunctionToRun() => ActionQueue.QueueFunction(PortContext(mediumSessionId, port), async () =>
                {
                    var task = Service.EndUpdateSessionAsync(mediumSessionId, port, token, keepSopiSession);
                    await WaitTask(this, task, methodName);
                },
                nameof(EndUpdateSessionAsync)).Result ?? Task.FromResult(string.Empty);

            return FunctionToRun();
        }
    }
}
