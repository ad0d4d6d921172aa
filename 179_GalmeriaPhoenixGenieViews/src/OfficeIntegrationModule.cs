using System;
using System.Collections.Generic;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
#if WINDOWS
using Galmeria.Phoenix.GenieViews.Confirmation;
#endif

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// One instance serves as office module, Phoenix module and office event handler, so all three
    /// roles share the same switch state and entertainment flags.
    /// </summary>
    [Export(typeof(IOfficeIntegrationModule), typeof(IPhoenixModule), typeof(IOfficeEventHandler), IsSingleton = true)]
    public class OfficeIntegrationModule : OfficeIntegrationModuleBase
    {
        private readonly Lazy<IPhoenixCommand> switchClientEntertainmentCommand;
        /// <summary>
        /// One flags object is handed to the entertainment command and changed later; the open
        /// waiting screen reads these flags to know when to close and whether to show a wait
        /// indicator.
        /// </summary>
        private readonly ShouldManuallyCloseEntertainment shouldCloseEntertainment;

        [ImportingConstructor]
        public OfficeIntegrationModule(
            IModuleSupport moduleSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IOfficeSystemManager> officeSystemManager,
            Lazy<IOfficeErrorManager> officeErrorManager,
            IActiveViewProvider activeViewProvider,
            Lazy<IBringApplicationToFront> bringApplicationToFront,
            Lazy<IViewController> viewController,
            IEnumerable<IOfficeErrorHandler> officeErrorHandlers,
            Lazy<IUsageLoggingCommon> usageLogger,
            ShouldManuallyCloseEntertainment.Factory shouldCloseEntertainmentFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<OfficeIntegrationModule>?>? logging = null)
            : base(moduleSupport, fittingSupport, confirmationService, officeSystemManager, officeErrorManager, activeViewProvider, bringApplicationToFront, viewController, officeErrorHandlers, usageLogger, logging?.Value)
        {
            // The command lookup is deferred until the first switch request, after command
            // registration has had a chance to run.
            switchClientEntertainmentCommand = new Lazy<IPhoenixCommand>(() => GetCommand("OpenSwitchClientEntertainment"));
            shouldCloseEntertainment = shouldCloseEntertainmentFactory();
        }

        public override void Initialize()
        {
            base.Initialize();

#if WINDOWS // the plain build holds no WPF views: the office error view is registered by the Windows build only
            // Both branches register under the same view name and region, so callers need not know
            // which confirmation design is active.
            if (IsFeatureEnabled(FeatureName.ConfirmationViewDesign2025))
            {
                RegisterViewFactory<ConfirmationView, OfficeErrorViewModel>("OfficeErrorView", "ModalDialogRegion");
            }
            else
            {
                RegisterViewFactory<ConfirmationOldView, OfficeErrorViewModel>("OfficeErrorView", "ModalDialogRegion");
            }
#endif
        }
        /// <summary>
        /// The waiting screen opens only after the base accepts the request; a refused request
        /// leaves no subscription or screen behind.
        /// </summary>
        protected override bool OnNoahSwitchPatientRequestInternal()
        {
            if (!base.OnNoahSwitchPatientRequestInternal())
            {
                return false;
            }

            // Subscribed before the switch starts, so the first new view activated during the
            // switch can close the waiting screen.
            SubscribeToEvent<BeforeNewViewActivatedEvent>(OnBeforeNewViewActivated, EventThread.UI);
            // Flags are reset here because the same object is reused across switches and may still
            // hold values from the last one.
            shouldCloseEntertainment.ShouldClose = false;
            shouldCloseEntertainment.UseWaitIndicator = false;
            switchClientEntertainmentCommand.Value.Execute(shouldCloseEntertainment);
            ExecuteSwitchClient();

            return true;
        }

        /// <summary>
        /// The subscription is removed first so a view activated after completion cannot close the
        /// screen again.
        /// </summary>
        protected override void OnNoahSwitchPatientCompleted(NoahSwitchPatientCompletedEvent e)
        {
            UnsubscribeFromEvent<BeforeNewViewActivatedEvent>(OnBeforeNewViewActivated);

            if (e.ContinueWithSwitch)
            {
                SwitchClientProcessStatus = SwitchClientProcessStatus.Completed;
            }
            else
            {
                // On a cancelled switch no new view may appear, so the screen is told to close
                // directly.
                shouldCloseEntertainment.ShouldClose = true;
                SwitchClientProcessStatus = SwitchClientProcessStatus.Cancelled;
            }

            base.OnNoahSwitchPatientCompleted(e);
        }

        public override void ReplyShouldSwitchPatient(bool shouldSwitch)
        {
            if (shouldSwitch)
            {
                // Confirmed switches may take a while, so the waiting screen shows a wait
                // indicator until the new view arrives.
                shouldCloseEntertainment.UseWaitIndicator = true;
            }
            else
            {
                SwitchClientProcessStatus = SwitchClientProcessStatus.Cancelled;
                shouldCloseEntertainment.ShouldClose = true;
            }

            base.ReplyShouldSwitchPatient(shouldSwitch);
        }

        /// <summary>
        /// Only while a switch is in progress does a new view end the waiting screen; the handler
        /// then unsubscribes so it acts once per switch.
        /// </summary>
        protected void OnBeforeNewViewActivated(BeforeNewViewActivatedEvent e)
        {
            if (SwitchClientProcessStatus == SwitchClientProcessStatus.InProgress)
            {
                UnsubscribeFromEvent<BeforeNewViewActivatedEvent>(OnBeforeNewViewActivated);
                shouldCloseEntertainment.ShouldClose = true;
            }
        }
    }
}
