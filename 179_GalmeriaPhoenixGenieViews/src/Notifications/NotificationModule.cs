/*
 * Sets up the notification bar and the rules for when some notifications close. NotificationModule
 * uses the FirmwareUpgrade feature toggle to choose between the new and old view class. It
 * registers that view under two names in NotificationBarRegion. After UserFlowReadyEvent it
 * installs a comparer that orders notifications newest first. The two lifetime managers pass their
 * dependencies to shared base classes and register closing events. Those events are filtered by
 * FittingSessionId, so events from another fitting session are ignored.
 */
namespace Galmeria.Phoenix.GenieViews.Notifications
{
    using System;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.ClientManager;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Core;
    using Galmeria.Phoenix.CommonUI.NotificationCenter;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using GenieCommonUI = Galmeria.Phoenix.CommonUI.Support.Notifications;

    /// <summary>
    /// Handles the notification of hazards warning messages
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class NotificationModule : Module
    {
        public const string NotificationViewForIsSituPreferencesChanged = "NotificationViewForIsSituPreferencesChanged";
        /// <summary>
        /// Used as the second view-factory name in Initialize, so the same view and view model pair
        /// can also be requested under this name as well as "NotificationView".
        /// </summary>
        public const string NotificationViewForDefaultTrialPeriodApplied = "NotificationViewForDefaultTrialPeriodApplied";

        /// <summary>
        /// Lazy, so the service is only resolved when InitializeNotificationViewsSorting first
        /// reads Value, not when the module is constructed.
        /// </summary>
        private readonly Lazy<INotificationService> notificationService;

        [ImportingConstructor]
        public NotificationModule(Lazy<INotificationService> notificationService, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.notificationService = notificationService;
        }

        /// <inheritdoc/>
        public override void Initialize()
        {
            // Both branches register the same two names in the same region with
            // NotificationViewModel; only the view class differs, NotificationView when the toggle
            // is on and NotificationViewOld otherwise.
            if (this.IsFeatureEnabled(FeatureName.FirmwareUpgrade))
            {
                this.RegisterViewFactory<NotificationView, NotificationViewModel>("NotificationView", "NotificationBarRegion");
                this.RegisterViewFactory<NotificationView, NotificationViewModel>(NotificationViewForDefaultTrialPeriodApplied, "NotificationBarRegion");
            }
            else
            {
                this.RegisterViewFactory<NotificationViewOld, NotificationViewModel>("NotificationView", "NotificationBarRegion");
                this.RegisterViewFactory<NotificationViewOld, NotificationViewModel>(NotificationViewForDefaultTrialPeriodApplied, "NotificationBarRegion");
            }

            // on user "sign in" subscribe for sorting notifications
            this.SubscribeToEvent<UserFlowReadyEvent>(this.OnUserFlowReady, EventThread.PublisherThread);
        }

        /// <summary>
        /// Executed when the application is fully initialized and setup.
        /// </summary>
        /// <param name="obj">The event argument.</param>
        protected void OnUserFlowReady(UserFlowReadyEvent obj)
        {
            this.InitializeNotificationViewsSorting();
        }

        /// <summary>
        /// Determines the order in which messages are sorted in notification area.
        /// </summary>
        private void InitializeNotificationViewsSorting()
        {
            // Hands the method group to the service as its comparison; the service decides when
            // and how often it is applied.
            this.notificationService.Value.SetNotificationSortComparison(this.NotificationOrderComparer);
        }

        /// <summary>
        /// Determines order in which messages will by displayed in notification area.
        /// </summary>
        /// <param name="x">Validator 1</param>
        /// <param name="y">Validator 2</param>
        /// <returns>Order</returns>
        private int NotificationOrderComparer(object x, object y)
        {
            // Yields null for an argument that is not an IView, whose ViewModel is null, or whose
            // view model is some other type.
            var xvm = (x as IView)?.ViewModel as NotificationViewModel;
            var yvm = (y as IView)?.ViewModel as NotificationViewModel;

            // Any such item compares equal to everything, so the sort gives it no position of its
            // own relative to the others.
            if (xvm == null || yvm == null)
            {
                return 0;
            }

            // The operands are swapped to sort newest first: if y was created after x,
            // y.CreationDate.CompareTo(x.CreationDate) is positive, so x is placed after y.
            return yvm.CreationDate.CompareTo(xvm.CreationDate);
        }
    }

    /// <summary>
    /// Controls the lifetime of all audiogram notifications, automatically showing/hiding
    /// them based on conditions of the application.
    /// </summary>
    [Export(typeof(GenieCommonUI.INotificationLifetimeManager), IsSingleton = true)]
    public class AudiogramNotificationLifetimeManager : GenieCommonUI.NotificationLifetimeManagerBase
    {
        /// <summary>
        /// Compared with NavigationChangedEvent.Task to detect when the user leaves this task.
        /// </summary>
        private const string NavigationClientAudiogramTask = "ClientAudiogram";

        /// <summary>
        /// Task of the previous navigation; null until the first NavigationChangedEvent arrives, so
        /// the first event never closes anything.
        /// </summary>
        private string lastNavigationTask;

        /// <inheritdoc cref="GenieCommonUI.NotificationLifetimeManagerBase.NotificationToken"/>
        protected override Guid NotificationToken
        {
            get
            {
                // Identifies the notifications that CloseNotifications removes in
                // OnNavigationChanged.
                return this.NotificationTokensProvider.AudiogramToken;
            }
        }

        [ImportingConstructor]
        public AudiogramNotificationLifetimeManager(
            Lazy<INotificationTokensProvider> notificationTokensProvider,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<INotificationService> notificationService)
                : base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService)
        {
        }

        /// <summary>
        /// Register to events used for finding out when to close this notification
        /// </summary>
        protected override void RegisterClosingEvents()
        {
            // Each predicate only accepts events for the currently open fitting session, so
            // audiogram changes in another session leave this notification open.
            this.CloseOn<InSituAudiogramRemovedEvent>(e => e.FittingSessionId == this.FittingSupport.SessionId);
            this.CloseOn<UseInSituAudiogramClearedEvent>(e => e.FittingSessionId == this.FittingSupport.SessionId);
            this.CloseOn<UseInSituAudiogramSettingChangedEvent>(e => e.FittingSessionId == this.FittingSupport.SessionId);
            this.CloseOn<SessionClosedEvent>(e => e.FittingSessionId == this.FittingSupport.SessionId);
        }

        /// <summary>
        /// Subscribes to events, overriding the behaviour in the base class.
        /// </summary>
        public override void SubscribeToEvents()
        {
            // Keeps the base subscriptions and adds navigation tracking on top of them.
            base.SubscribeToEvents();

            this.SubscribeToEvent<NavigationChangedEvent>(this.OnNavigationChanged);
        }

        private void OnNavigationChanged(NavigationChangedEvent e)
        {
            // Tests the previous task, not the new one, so notifications close when navigation
            // leaves ClientAudiogram; a move into ClientAudiogram closes nothing, while
            // ClientAudiogram followed again by ClientAudiogram does close.
            if (this.lastNavigationTask == NavigationClientAudiogramTask)
            {
                this.notificationService.Value.CloseNotifications(this.NotificationToken);
            }

            // Updated after the check, so the next event is compared against this task.
            this.lastNavigationTask = e.Task;
        }

        /// <inheritdoc cref="GenieCommonUI.NotificationLifetimeManagerBase.ShouldCloseNotification"/>
        protected override bool ShouldCloseNotification()
        {
            // Returns false in every case, so closing is driven by the events registered above and
            // by navigation.
            return false;
        }
    }

    /// <summary>
    /// Controls the lifetime of all child safety hazard warning notifications, automatically showing/hiding
    /// them based on conditions of the application.
    /// </summary>
    [Export(typeof(GenieCommonUI.INotificationLifetimeManager), IsSingleton = false)]
    public class ChildSafetyNotificationLifetimeManager : GenieCommonUI.HazardNotificationLifetimeManagerBase
    {
        protected override Guid NotificationToken
        {
            get
            {
                return this.NotificationTokensProvider.ChildSafetyToken;
            }
        }

        /// <summary>
        /// Passes every dependency straight to the hazard base class; the export is not a
        /// singleton, so each import gets its own instance.
        /// </summary>
        [ImportingConstructor]
        public ChildSafetyNotificationLifetimeManager(
            Lazy<INotificationTokensProvider> notificationTokensProvider,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<INotificationService> notificationService,
            Lazy<IInstrumentHazardsWarningValidator> instrumentHazardsWarningValidator,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<ICROSSupport> crosSupport)
                : base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService, instrumentHazardsWarningValidator, clinicalDataManager, instrumentSelectionManager, crosSupport)
        {
        }

        /// <summary>
        /// Register to events used for finding out when to close this notification
        /// </summary>
        protected override void RegisterClosingEvents()
        {
            // Has no session filter, so a validity check request from any session triggers the
            // relevance check.
            this.CloseIfNotRelevantOn<InstrumentHazardWarningsValidityCheckRequestedEvent>();
            this.CloseIfNotRelevantOn<ClientAgeChangedEvent>(e => e.FittingSessionId == this.FittingSupport.SessionId);
            this.CloseIfNotRelevantOn<UiConnectFlowCompletedEvent>(e => e.FittingSessionId == this.FittingSupport.SessionId);
            // Session close uses CloseOn rather than the relevance check, so ending the current
            // session closes the warning whether or not the hazard still applies.
            this.CloseOn<SessionClosedEvent>(e => e.FittingSessionId == this.FittingSupport.SessionId);
        }

        /// <summary>
        /// The only hazard-specific rule in this manager: the base supplies instrument keys and the
        /// child-safety and CROS flags, and this method asks the validator for the child-safety
        /// verdict.
        /// </summary>
        protected override bool IsHazard(IInstrumentHazardsWarningValidator validator, InstrumentKey[] instrumentKeys, bool childSafetyApplicable, bool hasCros)
        {
            return validator.IsChildSafetyHazard(instrumentKeys, childSafetyApplicable, hasCros);
        }
    }
}
