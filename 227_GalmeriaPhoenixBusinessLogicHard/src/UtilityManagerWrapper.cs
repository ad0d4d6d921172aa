/*
 * Wraps the HAL utility manager: beep and visual-indicator demonstrations, bonding-list
 * management, battery queries and mute control. Each call is logged and keyed to the port context
 * built from sessionId and port. Most methods queue the HAL call on the ActionQueue directly and
 * unwrap the queued task, so they keep queuing even during connect flow. The battery level and
 * lifespan reads and the mute methods go through the base Run* helpers instead, so they skip the
 * queue while connect flow is active. The class is also exported as an ISupportsNewConnectFlow
 * singleton, which exposes PrepareForConnectFlow and ConnectFlowFinished.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using Galmeria.Phoenix.BusinessLogic.Utility;
    using Galmeria.Phoenix.Composition;

    [Export("ServiceWrapper", typeof(IUtilityManager), IsSingleton = true)]
    [Export(typeof(ISupportsNewConnectFlow), IsSingleton = true)]
    internal sealed class UtilityManagerWrapper : NewConnectServiceWrapperBase<IUtilityManager>, IUtilityManager
    {
        #region Construction
        [ImportingConstructor]
        public UtilityManagerWrapper(IActionQueue actionQueue,
            [Instance("HalAccessFacade")] IUtilityManager service,
            [Instance(IsOptional = true)] ILogging<UtilityManagerWrapper> logging = null)
            : base(actionQueue, service, logging)
        {
        }
        #endregion

        #region IUtilityManager members

        /// <summary>
        /// indicatorName goes to HAL but not into the logged call. WaitTask swallows a HAL fault,
        /// so the returned task completes normally, and a null queue Result becomes a completed
        /// task.
        /// </summary>
        public Task StartBeepsDemonstrationAsync(string sessionId, string port, string indicatorName)
        {
            var methodName = this.LogCall(nameof(this.StartBeepsDemonstrationAsync), sessionId, port);

            Func<Task> tmp = async () => await this.WaitTask(this, this.Service.StartBeepsDemonstrationAsync(sessionId, port, indicatorName), methodName);

            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.CompletedTask;
        }

        public Task StopBeepsDemonstrationAsync(string sessionId, string port)
        {
            var methodName = this.LogCall(nameof(this.StopBeepsDemonstrationAsync), sessionId, port);

            Func<Task> tmp = async () => await this.WaitTask(this, this.Service.StopBeepsDemonstrationAsync(sessionId, port), methodName);

            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.CompletedTask;
        }

        /// <summary>
        /// Follows the same queued pattern as the beep demonstration; the HAL call starts only when
        /// the queue runs the lambda.
        /// </summary>
        public Task StartVisualIndicatorDemonstration(string sessionId, string port, string indicatorName)
        {
            var methodName = this.LogCall(nameof(this.StartVisualIndicatorDemonstration), sessionId, port);

            Func<Task> tmp = async () => await this.WaitTask(this, this.Service.StartVisualIndicatorDemonstration(sessionId, port, indicatorName), methodName);

            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.CompletedTask;
        }

        public Task StopVisualIndicatorDemonstration(string sessionId, string port)
        {
            var methodName = this.LogCall(nameof(this.StopVisualIndicatorDemonstration), sessionId, port);

            Func<Task> tmp = async () => await this.WaitTask(this, this.Service.StopVisualIndicatorDemonstration(sessionId, port), methodName);

            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.CompletedTask;
        }

        /// <summary>
        /// A HAL fault or cancellation makes WaitTask yield null, the same value returned when the
        /// queue yields no task, so callers must treat null as failure.
        /// </summary>
        public Task<BondingList> GetBondingListAsync(string sessionId, string port)
        {
            var methodName = this.LogCall(nameof(this.GetBondingListAsync), sessionId, port);

            var tmp = new Func<Task<BondingList>>(async () => await this.WaitTask(this, this.Service.GetBondingListAsync(sessionId, port), methodName));

            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.FromResult((BondingList)null);
        }

        /// <summary>
        /// bondingIndex is passed to HAL without any check in this wrapper.
        /// </summary>
        public Task DeleteBondingAsync(string sessionId, string port, int bondingIndex)
        {
            var methodName = this.LogCall(nameof(this.DeleteBondingAsync), sessionId, port);

            Func<Task> tmp = async () => await this.WaitTask(this, this.Service.DeleteBondingAsync(sessionId, port, bondingIndex), methodName);

            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.CompletedTask;
        }

        public Task<BondingPreservationInformation> BackupBondingListAsync(string sessionId, string port)
        {
            var methodName = this.LogCall(nameof(this.BackupBondingListAsync), sessionId, port);

            var tmp = new Func<Task<BondingPreservationInformation>>(async () => await this.WaitTask(this, this.Service.BackupBondingListAsync(sessionId, port), methodName));

            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.FromResult((BondingPreservationInformation)null);
        }

        /// <summary>
        /// Takes the kind of object BackupBondingListAsync returns. False comes back for a HAL
        /// fault, a cancellation, or no queued task, so false alone cannot tell failure from a HAL
        /// answer of false.
        /// </summary>
        public Task<bool> RestoreBondingListAsync(string sessionId, string port, BondingPreservationInformation preservationInformation)
        {
            var methodName = this.LogCall(nameof(this.RestoreBondingListAsync), sessionId, port);

            var tmp = new Func<Task<bool>>(async () => await this.WaitTask(this, this.Service.RestoreBondingListAsync(sessionId, port, preservationInformation), methodName));

            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.FromResult(false);
        }

        /// <summary>
        /// No name is passed, so CallerMemberName supplies "GetBatteryLevelAsync" to
        /// RunFunctionAsync. Outside connect flow a failed read yields 0; during connect flow the
        /// failure reaches the caller.
        /// </summary>
        public Task<int> GetBatteryLevelAsync(string sessionId, string port)
        {
            this.LogCall(nameof(this.GetBatteryLevelAsync), sessionId, port);

            return this.RunFunctionAsync(() => this.Service.GetBatteryLevelAsync(sessionId, port), PortContext(sessionId, port));
        }

        public Task<BatteryLifespan> GetBatteryLifespanAsync(string sessionId, string port)
        {
            this.LogCall(nameof(this.GetBatteryLifespanAsync), sessionId, port);

            return this.RunFunctionAsync(() => this.Service.GetBatteryLifespanAsync(sessionId, port), PortContext(sessionId, port));
        }

        /// <summary>
        /// A HAL fault or cancellation makes WaitTask yield null, while string.Empty is returned
        /// only when the queue yields no task.
        /// </summary>
        public Task<string> ResetBatteryLifespanAsync(string sessionId, string port)
        {
            var methodName = this.LogCall(nameof(this.ResetBatteryLifespanAsync), sessionId, port);

            var tmp = new Func<Task<string>>(async () => await this.WaitTask(this, this.Service.ResetBatteryLifespanAsync(sessionId, port), methodName));

            return this.ActionQueue.QueueFunction(PortContext(sessionId, port), tmp).Result ?? Task.FromResult(string.Empty);
        }

        /// <summary>
        /// The methodName from LogCall is passed as caller, overriding the CallerMemberName
        /// default. During connect flow the HAL call runs directly, and its failure reaches the
        /// caller.
        /// </summary>
        public Task SetMuteStateAsync(string sessionId, string port, bool mute)
        {
            var methodName = this.LogCall(nameof(this.SetMuteStateAsync), sessionId, port);

            return this.RunActionAsyncWait(() => this.Service.SetMuteStateAsync(sessionId, port, mute), PortContext(sessionId, port), methodName);
        }

        public Task SetTinnitusMuteStateAsync(string sessionId, string port, bool mute)
        {
            var methodName = this.LogCall(nameof(this.SetTinnitusMuteStateAsync), sessionId, port);

            return this.RunActionAsyncWait(() => this.Service.SetTinnitusMuteStateAsync(sessionId, port, mute), PortContext(sessionId, port), methodName);
        }

        /// <summary>
        /// Cancellation propagation stays off, so outside connect flow a canceled or faulted query
        /// reports false.
        /// </summary>
        public Task<bool> IsTinnitusMutedAsync(string sessionId, string port)
        {
            var methodName = this.LogCall(nameof(this.IsTinnitusMutedAsync), sessionId, port);

            return this.RunFunctionAsync(() => this.Service.IsTinnitusMutedAsync(sessionId, port), PortContext(sessionId, port), methodName);
        }
        #endregion
    }
}
