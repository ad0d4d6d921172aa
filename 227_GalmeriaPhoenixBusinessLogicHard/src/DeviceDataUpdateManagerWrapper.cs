/*
 * Wraps `IDeviceDataUpdateManager` so each call is logged with session and port, then queued on
 * `IActionQueue` under that port's context. Each method queues an async lambda that starts the
 * service call and awaits it through `WaitTask` with the logged method name. The caller receives
 * the `Result` of the obsolete `QueueFunction` overload as its `Task`. `Logging` holds the
 * optional logger so the wrapper satisfies `ILoggable`, which the `LogCall` extensions take.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
// using Communication.Auth;
// using Communication.DataTypes;
// using Syrora.MpHal.DeviceUpdateManagerInterface;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Exported as a singleton under the "ServiceWrapper" contract for `IDeviceDataUpdateManager`.
    /// </summary>
    [Export("ServiceWrapper", new[] { typeof(IDeviceDataUpdateManager) }, IsSingleton = true)]
    internal class DeviceDataUpdateManagerWrapper
        : ServiceWrapperBase<IDeviceDataUpdateManager>, IDeviceDataUpdateManager, ILoggable
    {
        // Assigned once in the constructor from an optional import, so it can be null.
        public ILogging Logging { get; }

        [ImportingConstructor]
        public DeviceDataUpdateManagerWrapper(
            IActionQueue actionQueue,
            [Instance(Constants.HalAccessFacadeTag)] IDeviceDataUpdateManager service,
            [Instance(IsOptional = true)] ILogging<DeviceDataUpdateManagerWrapper> logging = null)
            : base(actionQueue, service)
        {
            // The base constructor receives only the queue and the service, so the logger is kept
            // here to fulfil `ILoggable`.
            Logging = logging;
        }

        public Task ApplyDeviceDataUpdatePackageAsync(string mediumSessionId, string port, Guid updateToken, DeviceDataUpdatePackage package, IDeviceDataUpdateCallbacks callbacks)
        {
            // `methodName` is captured by the queued lambda and passed to `WaitTask` to label the
            // awaited service task.
            var methodName = this.LogCall(nameof(ApplyDeviceDataUpdatePackageAsync), mediumSessionId, port);

            #pragma warning disable CS0618 // Type or member is obsolete
            return ActionQueue.QueueFunction(PortContext(mediumSessionId, port), async () =>
                {
                    var task = Service.ApplyDeviceDataUpdatePackageAsync(mediumSessionId, port, updateToken, package, callbacks);
                    await WaitTask(this, task, methodName);
                },
                nameof(ApplyDeviceDataUpdatePackageAsync)).Result;
            #pragma warning restore CS0618 // Type or member is obsolete
        }

        public Task<int> GetKeyIdAsync(string mediumSessionId, string port)
        {
            var methodName = this.LogCall(nameof(GetKeyIdAsync), mediumSessionId, port);

            #pragma warning disable CS0618 // Type or member is obsolete
            // This follows the same queued pattern, but the awaited key id is returned from the
            // lambda and becomes the task's int result.
            return ActionQueue.QueueFunction(PortContext(mediumSessionId, port), async () =>
                {
                    var task = Service.GetKeyIdAsync(mediumSessionId, port);
                    return await WaitTask(this, task, methodName);
                },
                nameof(GetKeyIdAsync)).Result;
            #pragma warning restore CS0618 // Type or member is obsolete
        }

        public Task<IReadOnlyDictionary<string, object>> GetCurrentDeviceDataUpdatePackageAsync(string mediumSessionId, string port, PackageCategory packageCategory)
        {
            var methodName = this.LogCall(nameof(GetCurrentDeviceDataUpdatePackageAsync), mediumSessionId, port);

            #pragma warning disable CS0618 // Type or member is obsolete
            // `packageCategory` is forwarded unchanged. The dictionary the service produces is
            // returned from the lambda as the task's result.
            return ActionQueue.QueueFunction(PortContext(mediumSessionId, port), async () =>
                {
                    var task = Service.GetCurrentDeviceDataUpdatePackageAsync(mediumSessionId, port, packageCategory);
                    return await WaitTask(this, task, methodName);
                },
                nameof(GetCurrentDeviceDataUpdatePackageAsync)).Result;
            #pragma warning restore CS0618 // Type or member is obsolete
        }

        public Task<DeviceDataUpdateStatusInformation> GetDeviceDataUpdateStatusAsync(string mediumSessionId, string port)
        {
            var methodName = this.LogCall(nameof(GetDeviceDataUpdateStatusAsync), mediumSessionId, port);

            #pragma warning disable CS0618 // Type or member is obsolete
            // This is the same queued pattern as the other reads, yielding the status object the
            // service returns.
            return ActionQueue.QueueFunction(PortContext(mediumSessionId, port), async () =>
                {
                    var task = Service.GetDeviceDataUpdateStatusAsync(mediumSessionId, port);
                    return await WaitTask(this, task, methodName);
                },
                nameof(GetDeviceDataUpdateStatusAsync)).Result;
            #pragma warning restore CS0618 // Type or member is obsolete
        }
    }
}
