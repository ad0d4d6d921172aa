/*
 * Fitting-graph view model for the transfer-settings panel, where one graph can be marked as the
 * target graph. A target graph starts on its initial session and switches once to the target
 * session when the transfer completes. That can happen in Initialize if the transfer had already
 * finished, or later through the transfer-state event. A latch makes the switch happen at most
 * once. It also lets callers replace the temporary session owners used by the base view model.
 */
using System;

using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(TransferSettingsFittingGraphViewModel), IsSingleton = false)]
    public class TransferSettingsFittingGraphViewModel : FittingGraphViewModel
    {
        private readonly Lazy<ITransferSettingsTargetSessionManager> transferSettingsTargetSessionManager;

        /// <summary>
        /// One-way latch: set when the graph first rebinds to the target session and never cleared,
        /// so later completed events are ignored.
        /// </summary>
        private bool boundToTarget;

        [ImportingConstructor]
        public TransferSettingsFittingGraphViewModel(
            Lazy<ISortingService> sortingService,
            Lazy<BusinessLogic.ProgramManager.IProgramManager> programManagerService,
            Lazy<BusinessLogic.ResponseManager.IResponseManager> responseManager,
            Lazy<IFittingCurveDataProviderFactory> curveDataProviderFactory,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ITransferSettingsTargetSessionManager> transferSettingsTargetSessionManager,
            Lazy<IProgramInfoProvider> programInfoProvider,
            ICurvesProcessorFactory curvesProcessorFactory,
            AxisData.Factory axisDataFactory,
            HasInstrumentStrategy.Factory hasInstrumentStrategyFactory)
        : base(sortingService, programManagerService, responseManager, curveDataProviderFactory, temporarySessionManager, tinnitusSupport, viewModelSupport, selectionSupport, programInfoProvider, curvesProcessorFactory, axisDataFactory, hasInstrumentStrategyFactory, null)
        {
            this.transferSettingsTargetSessionManager = transferSettingsTargetSessionManager;
        }

        /// <summary>
        /// Gets or sets whether this is a target graph in Transfer settings graph panel.
        /// Design implications:
        /// This is a temporary solution until session information bubbles up
        /// through data context to graph controls and
        /// FittingGraphViewModel.SessionId is turned to a true session id.
        /// </summary>
        public bool IsTargetGraph { get; set; }

        /// <summary>
        /// The base initialization runs first, so the later rebind overrides whatever session it
        /// set up.
        /// </summary>
        public override void Initialize(object state, string locale)
        {
            base.Initialize(state, locale);

            // Check if target session is transferred before this component is initialized
            if (IsTargetGraph && transferSettingsTargetSessionManager.Value.TransferState == TransferSettingsState.Completed)
            {
                UpdateTargetBinding(transferSettingsTargetSessionManager.Value.GetSessionId());
            }
        }

        /// <summary>
        /// IsTargetGraph is read when subscribing and again when unsubscribing, so it must hold the
        /// same value at both calls for the subscription to be removed.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            if (IsTargetGraph)
            {
                SubscribeToEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            if (IsTargetGraph)
            {
                UnsubscribeFromEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
            }
        }

        private void OnTransferSettingsStateChanged(TransferSettingsStateChangedEvent e)
        {
            // Only a Completed state triggers the rebind, and only while the graph is not yet
            // bound to the target.
            if (!boundToTarget && e.State == TransferSettingsState.Completed)
            {
                UpdateTargetBinding(transferSettingsTargetSessionManager.Value.GetSessionId());
            }
        }

        /// <summary>
        /// Guards on the latch itself as well, so the two callers cannot rebind twice.
        /// </summary>
        private void UpdateTargetBinding(string sessionId)
        {
            if (!boundToTarget)
            {
                boundToTarget = true;
                // The latch is set before switching, so if ChangeSessionId raises the transfer
                // event again, it does not re-enter.
                ChangeSessionId(sessionId);

                // Reset session id that was set in initialize for source graph
                ExplicitSessionId = null;
            }
        }

        /// <summary>
        /// A null owner is ignored. Otherwise any existing owners are replaced by a one-element
        /// array holding only this owner.
        /// </summary>
        public void ChangeFittingSessionOwner(TemporarySessionOwner tempSessionOwner)
        {
            if (tempSessionOwner != null)
            {
                FriendlyTemporarySessionOwners = new TemporarySessionOwner[] { tempSessionOwner };
            }
        }
    }
}
