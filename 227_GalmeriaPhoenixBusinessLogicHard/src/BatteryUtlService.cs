/*
 * Sends battery requests for one instrument side to the MfD service manager, always under the
 * FittingInTheCharger feature context and with the callbacks imported as
 * BatteryUtlServiceCallbacks. Each public method first takes the semaphore for the given side and
 * releases it in a finally block, so calls for the same side run one at a time while left and
 * right can proceed together. Fast battery reads go through the battery info factory, and its
 * validation errors are logged and turned into a null result. Subscribing and unsubscribing accept
 * only the event paths listed in eventsForSubscription.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Utility;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    ///     Generic facade implementation for accessing the battery UTL functions.
    /// </summary>
    [Export(typeof(IBatteryUtlService), IsSingleton = true)]
    internal sealed class BatteryUtlService: IBatteryUtlService, ILoggable
    {
        /// <summary>
        /// Event paths shared with the callbacks and the facade; the callbacks match incoming
        /// notification names against these same strings.
        /// </summary>
        internal static class KnownEvents
        {
            public const string ChangedBatteryState = "battery.changedBatteryState";
        }

        private readonly IPhoenixMfDServiceManager mfDServiceManager;
        private readonly IMfDServiceCallbacks mfDServiceCallbacks;
        private readonly MfDServiceFeatureContext mfDServiceFeatureContext;
        private readonly IBatteryInfoFactory batteryInfoFactory;
        /// <summary>
        /// Checked before every subscribe or unsubscribe; it holds only ChangedBatteryState.
        /// </summary>
        private readonly string[] eventsForSubscription;
        private readonly Sideable<SemaphoreSlim> semaphore;

        public ILogging Logging { get; }

        [ImportingConstructor]
        public BatteryUtlService(
            IPhoenixMfDServiceManager mfDServiceManager,
            [Instance("BatteryUtlServiceCallbacks")] IMfDServiceCallbacks mfDServiceCallbacks,
            IBatteryInfoFactory batteryInfoFactory,
            ILogging<IBatteryUtlService> logging)
        {
            this.mfDServiceManager = mfDServiceManager;
            this.mfDServiceCallbacks = mfDServiceCallbacks;
            mfDServiceFeatureContext = MfDServiceFeatureContext.FittingInTheCharger;
            this.batteryInfoFactory = batteryInfoFactory;
            Logging = logging;
            eventsForSubscription = new[]
            {
                KnownEvents.ChangedBatteryState
            };
            
            // An initial count of 1 makes each semaphore a per-side mutual-exclusion lock that
            // spans the awaited calls.
            semaphore = new Sideable<SemaphoreSlim>
            {
                Left = new SemaphoreSlim(1),
                Right = new SemaphoreSlim(1)
            };
        }

        /// <summary>
        ///     <see cref="IGetFastChangingBatteryInfoUtlService.GetFastChangingBatteryInfo(MediumConnectionSession, StrictSide)" />
        /// </summary>
        public async Task<FastChangingBatteryInfo> GetFastChangingBatteryInfo(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            // The wait sits before the try, so the finally only releases a semaphore this call
            // actually acquired.
            await semaphore.Value(side).WaitAsync();
            FastChangingBatteryInfo batteryInfo = null;
            try
            {
                var result = await mfDServiceManager.ExecuteMethodAsync(
                    mfDServiceFeatureContext, "battery.getInfoFast", mediumConnectionSession,
                    side, mfDServiceCallbacks, null).ConfigureAwait(false);
                // A null operation result returns null, and the finally block still releases the
                // semaphore.
                if (result == null)
                {
                    return null;
                }

                try
                {
                    batteryInfo = batteryInfoFactory.CreateFastChangingBatteryInfo(result);
                }
                catch (System.Exception ex) when (ex is System.ArgumentException || ex is System.InvalidCastException)
                {
                    this.Log().Error(ex.Message);
                }
            }
            finally
            {
                semaphore.Value(side).Release();
            }

            return batteryInfo;
        }
        
        /// <summary>
        ///     <see cref="ISubscribeToBatteryChangedStateEventUtlService.SubscribeToEventAsync" />
        /// </summary>
        public async Task SubscribeToEventAsync(MediumConnectionSession mediumConnectionSession, string eventPath, StrictSide side)
        {
            await semaphore.Value(side).WaitAsync();
            try
            {
                // An unsupported path is logged and ignored rather than thrown, so the caller gets
                // a completed task either way.
                if (!eventsForSubscription.Contains(eventPath))
                {
                    this.Log().Error($"{nameof(SubscribeToEventAsync)} unsuccessful - {nameof(BatteryUtlService)} does not support subscriptions to \"{eventPath}\" event.");
                    return;
                }

                await mfDServiceManager.SubscribeAsync(mfDServiceFeatureContext, eventPath, mediumConnectionSession, side, mfDServiceCallbacks)
                    .ConfigureAwait(false);
            }
            finally
            {
                semaphore.Value(side).Release();
            }
        }

        /// <summary>
        ///     <see cref="ISubscribeToBatteryChargingStateEventUtlService.UnsubscribeFromEventAsync" />
        /// </summary>
        public async Task UnsubscribeFromEventAsync(MediumConnectionSession mediumConnectionSession, string eventPath, StrictSide side)
        {
            await semaphore.Value(side).WaitAsync();
            try
            {
                if (!eventsForSubscription.Contains(eventPath))
                {
                    this.Log().Error($"{nameof(UnsubscribeFromEventAsync)} unsuccessful - {nameof(BatteryUtlService)} does not support subscriptions to \"{eventPath}\" event.");
                    return;
                }

                // Unlike SubscribeAsync, this call passes no callbacks object.
                await mfDServiceManager.UnsubscribeAsync(mfDServiceFeatureContext, eventPath, mediumConnectionSession, side).ConfigureAwait(false);
            }
            finally
            {
                semaphore.Value(side).Release();
            }
        }
    }
}
