/*
 * Exported as a singleton module, it implements the notification hooks of BatteryStatusModuleBase
 * and stops battery-state refreshes while navigation to the batteries state is under way. The
 * bad-condition tile goes through the notification center under a string id, while the charging
 * and level-too-low notices go through the notification service under Guid ids. Each id is created
 * once per instance, so repeated show and close calls address the same notice. Initialize must run
 * before CanRefreshBatteryState is read, because it creates the navigation wrapper that this
 * property consults.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support.Batteries;
using Galmeria.Phoenix.CommonUI.Support.Notification;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Batteries
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class BatteryStatusModule : BatteryStatusModuleBase
    {
        /// <summary>
        /// The state the navigation wrapper targets, whose in-progress navigation blocks refreshes.
        /// </summary>
        private const string BatteriesStateId = "Batteries";

        private readonly Lazy<INotificationCenter> notificationCenter;
        private readonly Lazy<INotificationService> notificationService;
        private readonly NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory;
        private readonly string badConditionNotificationId;
        private INavigateToStateCommandWrapper navigationCommandWrapper;

        private readonly Guid batteryChargingNotificationId;
        private readonly Guid levelTooLowForFittingNotificationId;

        [ImportingConstructor]
        public BatteryStatusModule(IModuleSupport moduleSupport,
                                   NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory,
                                   Lazy<IProvideFittingSession> provideFittingSession,
                                   Lazy<IBatteryManager> batteryManager,
                                   Lazy<INotificationCenter> notificationCenter,
                                   Lazy<INotificationService> notificationService)
            : base(moduleSupport, provideFittingSession, batteryManager)
        {
            this.navigateToStateCommandWrapperFactory = navigateToStateCommandWrapperFactory;
            this.notificationCenter = notificationCenter;
            this.notificationService = notificationService;

            // Stored as a string because the notification center's push and remove calls take
            // string ids; the service-based notices below use Guids directly.
            this.badConditionNotificationId = Guid.NewGuid().ToString();
            this.batteryChargingNotificationId = Guid.NewGuid();
            this.levelTooLowForFittingNotificationId = Guid.NewGuid();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The wrapper is given an empty callback and is used here only to ask whether
            // navigation is in progress; until this runs the field is null.
            this.navigationCommandWrapper = this.navigateToStateCommandWrapperFactory(BatteriesStateId, () => { });
        }

        protected override bool CanRefreshBatteryState
        {
            // Refreshes are suppressed while the app is navigating to the batteries state, in
            // addition to any conditions the base applies.
            get { return base.CanRefreshBatteryState && !this.navigationCommandWrapper.IsNavigatingToState; }
        }

        protected override void OnBatteryStatusChanged(BatteryStatusChangedEvent e)
        {
            base.OnBatteryStatusChanged(e);
            // Runs after the base handler, so notifications are decided after the base has
            // processed the event.
            base.HandleNotificationsOnBatteryStatusChanged(e.Status);
        }

        /// <summary>
        /// The abstract member the base calls when a side's battery condition is Fail (the text the batteries
        /// view shows for that condition); the notification center keeps one tile under the id and updates its sides.
        /// </summary>
        protected override void ShowBadConditionNotification(Sideable<bool> affectedSides)
        {
            // Pushing again with the same id targets the same notification, so a change in the
            // affected sides updates one tile.
            this.notificationCenter.Value.PushNotification(new NotificationRequest(this.badConditionNotificationId,
                "String.Batteries.Lifespan.Condition.Bad", null, affectedSides, null));
        }

        protected override void CloseBadConditionNotification()
        {
            if (!string.IsNullOrEmpty(badConditionNotificationId))
            {
                this.notificationCenter.Value.RemoveNotification(badConditionNotificationId);
            }
        }

        protected override void ShowLevelTooLowForFittingNotification()
        {
        }

        protected override void ShowToolsDisabledWhileBatteryIsCharging()
        {
            // The guard in ShowNotificationIfNotOpened keeps repeated status events from stacking
            // duplicate charging notices.
            ShowNotificationIfNotOpened(batteryChargingNotificationId,
                                        "String.Batteries.Charging.ToolsDisabled.Notification.Header",
                                        Severity.Information);
        }

        protected override void CloseToolsDisabledWhileBatteryIsCharging()
        {
            CloseNotificationIfOpened(batteryChargingNotificationId);
        }

        protected override void CloseLevelTooLowForFittingNotification()
        {
            CloseNotificationIfOpened(levelTooLowForFittingNotificationId);
        }

        protected override void CloseNotifications()
        {
            // Closes all three notices in one pass; the service call here does not check first
            // whether they are open, unlike CloseNotificationIfOpened.
            this.notificationCenter.Value.RemoveNotification(this.badConditionNotificationId);
            this.notificationService.Value.CloseNotifications(this.levelTooLowForFittingNotificationId, this.batteryChargingNotificationId);
        }

        private void ShowNotificationIfNotOpened(Guid notificationId, string contentKey, Severity severity)
        {
            // Nothing is requested if a notice with this id is already open.
            if (this.notificationService.Value.IsNotificationOpened(notificationId))
            {
                return;
            }
			
            this.notificationService.Value.RequestNotification(null, contentKey, severity, notificationId);
        }

        private void CloseNotificationIfOpened(Guid notificationId)
        {
            // A close is only issued when the service reports the notice as open.
            if (this.notificationService.Value.IsNotificationOpened(notificationId))
            {
                this.notificationService.Value.CloseNotifications(notificationId);
            }
        }
    }
}
