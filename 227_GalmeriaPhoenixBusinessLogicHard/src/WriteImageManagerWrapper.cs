/*
 * Forwards image writes to the HAL-facing IWriteImageManager after logging them, running each
 * write as work queued under the port context built from sessionId and port. The write is started
 * inside the local function, so it begins only when the queue runs it. WaitTask then logs a HAL
 * fault and lets the returned task complete normally, while a cancellation still surfaces.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.Threading.Tasks;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
    using Galmeria.Phoenix.Composition;

    [Export("ServiceWrapper", typeof(IWriteImageManager), IsSingleton = true)]
    internal class WriteImageManagerWrapper : ServiceWrapperBase<IWriteImageManager>, IWriteImageManager, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public WriteImageManagerWrapper(IActionQueue actionQueue,
            [Instance("HalAccessFacade")] IWriteImageManager service,
            [Instance(IsOptional = true)] ILogging<WriteImageManagerWrapper> logging = null) : base(actionQueue, service)
        {
            this.Logging = logging;
        }

        public Task WriteImageAsync(string sessionId, string port, UpdatePackage package, IWriteImageCallbacks callbacks)
        {
            // Only sessionId is logged, although the queue context also depends on port.
            var methodName = this.LogCall(nameof(this.WriteImageAsync), sessionId);
            Task tmp() => this.WaitTask(this, this.Service.WriteImageAsync(sessionId, port, package, callbacks), methodName);

            // A null queue Result becomes a completed task, so callers cannot tell it from a
            // successful write.
            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.CompletedTask;
        }
    }
}
