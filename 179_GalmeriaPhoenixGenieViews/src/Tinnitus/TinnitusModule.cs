/*
 * Registers the tinnitus main view and shows a warning notification when validation changes the
 * tinnitus shaping level. The view class registered under "TinnitusView" in MainRegion depends on
 * whether the VolumeViewControl feature is enabled; both variants share TinnitusViewModel. While a
 * navigation flow is running, the warning is held back with two flags and shown once, after the
 * flow finishes. All three event subscriptions run on a background thread.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Tinnitus
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TinnitusModule : Module
    {
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<Galmeria.Phoenix.BusinessLogic.Office.IOfficeSystemManager> officeSystemManager;
        private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;
        private readonly Lazy<IFittingSupport> fittingSupport;
        /// <summary>
        /// Set between NotifyNavigationFlowStartedEvent and NotifyNavigationFlowFinishedEvent.
        /// While it is set, warnings are deferred instead of shown.
        /// </summary>
        private bool isVerificationFlowOngoing;
        /// <summary>
        /// Records that at least one warning arrived during the flow. Several changes in one flow
        /// still produce a single notification.
        /// </summary>
        private bool isNotificationRequestedByVerificationFlow;

        [ImportingConstructor]
        public TinnitusModule(Lazy<INotificationService> notificationService, Lazy<IConnectManager> connectManager,
                              Lazy<Galmeria.Phoenix.BusinessLogic.Office.IOfficeSystemManager> officeSystemManager, Lazy<IFittingSupport> fittingSupport,
                              Lazy<INotificationTokensProvider> notificationTokensProvider, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.notificationService = notificationService;
            this.connectManager = connectManager;
            this.officeSystemManager = officeSystemManager;
            this.notificationTokensProvider = notificationTokensProvider;
            this.fittingSupport = fittingSupport;
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.VolumeViewControl))
            {
                RegisterViewFactory<TinnitusView, TinnitusViewModel>("TinnitusView", "MainRegion");
            }
            else
            {
                RegisterViewFactory<TinnitusOldView, TinnitusViewModel>("TinnitusView", "MainRegion");
            }

            SubscribeToEvent<TinnitusShapingLevelChangedOnValidationEvent>(OnTinnitusShapingLevelChangedOnValidation,
                                                                           EventThread.Background);

            SubscribeToEvent<NotifyNavigationFlowStartedEvent>(OnNavigationFlowStarted, EventThread.Background);
            SubscribeToEvent<NotifyNavigationFlowFinishedEvent>(OnNavigationFlowFinished, EventThread.Background);
        }

        /// <summary>
        /// Clears the flow state first. It then shows the deferred warning and clears the request,
        /// so a later flow does not show it again.
        /// </summary>
        private void OnNavigationFlowFinished(NotifyNavigationFlowFinishedEvent e)
        {
            isVerificationFlowOngoing = false;
            if (isNotificationRequestedByVerificationFlow)
            {
                isNotificationRequestedByVerificationFlow = false;
                ShowNotification();
            }
        }

        private void OnNavigationFlowStarted(NotifyNavigationFlowStartedEvent e)
        {
            isVerificationFlowOngoing = true;
        }

        private void OnTinnitusShapingLevelChangedOnValidation(TinnitusShapingLevelChangedOnValidationEvent e)
        {
            // Changes from other fitting sessions produce no warning, deferred or immediate.
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }
            if (isVerificationFlowOngoing)
            {
                isNotificationRequestedByVerificationFlow = true;
                return;
            }

            ShowNotification();
        }

        private void ShowNotification()
        {
            // The notification is shown with its token from the tokens provider.
            notificationService.Value.RequestNotification(null, "String.Tinnitus.ShapingLevelChangedOnValidation.Description", Severity.Warning, notificationTokensProvider.Value.ShapingLevelChangedOnValidationToken);
        }
    }
}
