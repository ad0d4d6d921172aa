/*
 * Forwards each medium-detection and upgrade call to the HAL-facing IMediumDetectionManager after
 * logging it. Each HAL call runs as work queued on the ActionQueue under the session context
 * "hal:{sessionId}". The Task-returning methods read Result of what QueueFunction returns and hand
 * that inner task back. That inner task comes from WaitTask, so a HAL fault is logged through
 * HandleException and the task then completes normally, while a cancellation still surfaces as a
 * canceled task. The monitoring methods only queue their call and return without waiting.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using Galmeria.Phoenix.BusinessLogic.MediumDetection;
    using Galmeria.Phoenix.Composition;

    [Export("ServiceWrapper", typeof(IMediumDetectionManager), IsSingleton = true)]
    internal sealed class MediumDetectionManagerWrapper : ServiceWrapperBase<IMediumDetectionManager>, IMediumDetectionManager, IDisposable, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public MediumDetectionManagerWrapper(IActionQueue actionQueue,
            [Instance("HalAccessFacade")] IMediumDetectionManager service,
            [Instance(IsOptional = true)] ILogging<MediumDetectionManagerWrapper> logging = null)
            : base(actionQueue, service)
        {
            this.Logging = logging;
        }

        #region IDisposable members

        /// <summary>
        /// Disposing forwards to the wrapped service, which must implement IDisposable or the cast
        /// throws InvalidCastException.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)this.Service).Dispose();
        }
        #endregion

        #region IMediumDetectionManager members

        public Task DetectMediumsAsync(string sessionId, IMediumDetectionCallbacks detectionCallbacks, DetectionScanMethod detectionScanMethod, params string[] mediums)
        {
            var methodName = this.LogCall(nameof(this.DetectMediumsAsync), sessionId);

            // The HAL method is called inside the lambda, so detection starts only when the queue
            // runs this work, not when the caller invokes the wrapper.
            var task = this.ActionQueue.QueueFunction(SessionContext(sessionId), async () => { await this.WaitTask(this, this.Service.DetectMediumsAsync(sessionId, detectionCallbacks, detectionScanMethod, mediums), methodName); });

            // A null Result means the queued work produced no inner task. The other methods fall
            // back to a completed task here, but detection reports a faulted task, so the caller
            // sees the failure.
            if (task.Result == null)
            {
                var msg = $"{nameof(this.DetectMediumsAsync)} failed";
                this.Logging.Error(msg);

                return Task.FromException(new Exception(msg));
            }

            return task.Result;
        }

        public Task AbortDetectionAsync(string sessionId)
        {
            var methodName = this.LogCall(nameof(this.AbortDetectionAsync), sessionId);

            return this.ActionQueue.QueueFunction(SessionContext(sessionId), async () => { await this.WaitTask(this, this.Service.AbortDetectionAsync(sessionId), methodName); }).Result ?? Task.CompletedTask;
        }

        public Task UpgradeMediumAsync(string sessionId, IMediumUpgradeCallbacks upgradeCallbacks, ProgrammingMedium programmingMedium)
        {
            var methodName = this.LogCall(nameof(this.UpgradeMediumAsync), sessionId);

            return this.ActionQueue.QueueFunction(SessionContext(sessionId), async () =>
            {
                await this.WaitTask(this, this.Service.UpgradeMediumAsync(sessionId, upgradeCallbacks, programmingMedium), methodName);
            }).Result ?? Task.CompletedTask;
        }

        public void StartMonitoringAvailableMediums(string sessionId, IMediumAvailabilityCallbacks availabilityCallback)
        {
            this.LogCall(nameof(this.StartMonitoringAvailableMediums), sessionId);

            // Fire-and-forget: the caller returns before HAL starts monitoring. No WaitTask wraps
            // this call, so an exception it throws is not passed through HandleException here.
            this.ActionQueue.QueueAction(SessionContext(sessionId), () =>
            {
                this.Service.StartMonitoringAvailableMediums(sessionId, availabilityCallback);
            });
        }

        public void StopMonitoringAvailableMediums(string sessionId)
        {
            this.LogCall(nameof(this.StopMonitoringAvailableMediums), sessionId);

            // Uses the same session context as StartMonitoringAvailableMediums and, like it,
            // returns without waiting for HAL.
            this.ActionQueue.QueueAction(SessionContext(sessionId), () =>
            {
                this.Service.StopMonitoringAvailableMediums(sessionId);
            });
        }
        #endregion
    }
}
