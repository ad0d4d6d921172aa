/*
 * Registers the Genie left and right status indicator views and supplies a view model that hides
 * the instrument when CROS is selected for its side. A feature toggle picks the newer or older
 * view class at Initialize, while both branches keep the same names, region and view model. The
 * view model recomputes ShowInstrument after its own Initialize, after session data loads, after
 * connected sides change and when the CROS selection of its session changes.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DemoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.StatusIndicatorWithInstrumentInfo
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class StatusIndicatorWithInstrumentInfoGenieModule : StatusIndicatorWithInstrumentInfoModule
    {
        /// <summary>
        /// Turns on the adaptation manager step that the base module reads from this property.
        /// </summary>
        protected override bool ShowAdaptationManagerStep { get; } = true;

        [ImportingConstructor]
        public StatusIndicatorWithInstrumentInfoGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Only the view class differs between branches; the factory names and side
            // configuration stay identical, so consumers resolve the same names either way.
            if (IsFeatureEnabled(FeatureName.UpdateGenieStatusIndicatorWithInstrumentInfo))
            {
                RegisterViewFactory<StatusIndicatorWithInstrumentInfoView, StatusIndicatorWithInstrumentInfoGenieViewModel>(
                    "StatusIndicatorWithInstrumentInfoLeftView",
                    "ReusablePartRegion",
                    vm => Configure(vm, StrictSide.Left));

                RegisterViewFactory<StatusIndicatorWithInstrumentInfoView, StatusIndicatorWithInstrumentInfoGenieViewModel>(
                    "StatusIndicatorWithInstrumentInfoRightView",
                    "ReusablePartRegion",
                    vm => Configure(vm, StrictSide.Right));
            }
            else
            {
                RegisterViewFactory<StatusIndicatorWithInstrumentInfoOldView, StatusIndicatorWithInstrumentInfoGenieViewModel>(
                    "StatusIndicatorWithInstrumentInfoLeftView",
                    "ReusablePartRegion",
                    vm => Configure(vm, StrictSide.Left));

                RegisterViewFactory<StatusIndicatorWithInstrumentInfoOldView, StatusIndicatorWithInstrumentInfoGenieViewModel>(
                    "StatusIndicatorWithInstrumentInfoRightView",
                    "ReusablePartRegion",
                    vm => Configure(vm, StrictSide.Right));
            }
        }
    }

    /// <summary>
    /// Adds CROS-dependent instrument visibility on top of the base status indicator view model.
    /// </summary>
    [Export(typeof(StatusIndicatorWithInstrumentInfoGenieViewModel), IsSingleton = false)]
    public class StatusIndicatorWithInstrumentInfoGenieViewModel : StatusIndicatorWithInstrumentInfoViewModel
    {
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;

        [ImportingConstructor]
        public StatusIndicatorWithInstrumentInfoGenieViewModel(
            Lazy<IFeedbackLimitManager> feedbackLimitManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<IApplicationStatusController> applicationStatusController,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ICROSSupport> crosSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITaskService> taskService,
            Lazy<IActionBlockTaskService> actionBlockTaskService,
            Lazy<IDemoFlexSupport> demoFlexSupport)
            : base(feedbackLimitManager,
                acousticsManager,
                trimmerManager,
                instrumentSelectionManager,
                instrumentSelectionSupport,
                applicationStatusController,
                temporarySessionManager,
                viewModelSupport,
                selectionSupport,
                taskService,
                actionBlockTaskService,
                demoFlexSupport,
                crosSupport,
                null)
        {
            this.crosSupport = crosSupport;
            this.fittingSupport = fittingSupport;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Runs after base initialisation so the first visibility state uses the current
            // fitting session.
            UpdateInstrumentVisibility(fittingSupport.Value.SessionId);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<IsCrosSelectedChangedEvent>(OnIsCrosSelectedChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<IsCrosSelectedChangedEvent>(OnIsCrosSelectedChanged);
        }

        private void OnIsCrosSelectedChanged(IsCrosSelectedChangedEvent e)
        {
            // Events for other fitting sessions are ignored.
            if (fittingSupport.Value.SessionId != e.FittingSessionId) { return; }

            UpdateInstrumentVisibility(e.FittingSessionId);
        }

        protected override void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            // Base handling runs first; visibility is then recomputed for the loaded session.
            base.OnSessionDataLoaded(e);

            UpdateInstrumentVisibility(e.FittingSessionId);
        }

        protected override void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            base.OnConnectedSidesChanged(e);

            // Side changes can change CROS selection, so visibility is recomputed for the event's
            // session.
            UpdateInstrumentVisibility(e.FittingSessionId);
        }

        /// <summary>
        /// The instrument is shown exactly when CROS is not selected for this view model's Side in
        /// the given session.
        /// </summary>
        private void UpdateInstrumentVisibility(string sessionId)
        {
            var showInstrument = !crosSupport.Value.IsCrosSelected(Side, sessionId);
            // Returning on an unchanged value means the demo command is refreshed only when
            // visibility actually flips.
            if (ShowInstrument == showInstrument) { return; }

            ShowInstrument = showInstrument;

            //Update Demo Flex
            DemoManagerCommand?.Refresh();
        }
    }
}
