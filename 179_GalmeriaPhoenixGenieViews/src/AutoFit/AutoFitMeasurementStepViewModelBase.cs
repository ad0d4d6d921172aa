/*
 * Abstract base for AutoFit steps that run a measurement. It treats a measurement as running
 * whenever the "CloseAutoFit" command exists but can't execute. Refresh uses that state to choose
 * between the two abstract hooks, RefreshAllCommands and HandleButtons. An active step also
 * listens for AutoFitConnectedEvent on the main thread and calls HandleButtons when the event is
 * for its own fitting session. The left and right graph names are plain stored properties.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    public abstract class AutoFitMeasurementStepViewModelBase : AutoFitStepViewModelBase, IRefreshable, IAutoFitGraphPresenter
    {
        protected AutoFitMeasurementStepViewModelBase(Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IMuteSupport> muteSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IAutoFitStepNumberResolver> stepNumberResolver,
            AutoFitStep stepId) : base(temporarySessionManager, fittingSupport, selectionSupport, muteSupport, viewModelSupport, stepNumberResolver, stepId)
        {
        }

        protected override void SubscribeToEvents()
        {
            // An inactive step subscribes to nothing, including the base class's events.
            if (!IsActive)
            {
                return;
            }
            base.SubscribeToEvents();
            SubscribeToEvent<AutoFitConnectedEvent>(OnAutoFitRemConnected, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            // Unsubscribing runs whether or not the step is active.
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<AutoFitConnectedEvent>(OnAutoFitRemConnected);
        }

        private void OnAutoFitRemConnected(AutoFitConnectedEvent e)
        {
            // Connection events for other fitting sessions are ignored.
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                HandleButtons();
            }
        }

        public bool IsMeasuring
        {
            get
            {
                var command = GetCommand("CloseAutoFit");
                // If no such command exists, the step counts as not measuring.
                return command != null && !command.CanExecute(null);
            }
        }
        protected void StartMeasurementSession()
        {
            // The temporary session is started and its id stored before the start command runs.
            MeasurementSessionId = TemporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.AutoFitMeasurement, false, null);
            GetCommand("StartMeasurementAutoFit").Execute(null);
        }

        public void Refresh()
        {
            if (IsMeasuring)
            {
                RefreshAllCommands();
            }
            else
            {
                HandleButtons();
            }
        }

        protected abstract void RefreshAllCommands();

        protected abstract void HandleButtons();

        public virtual GraphName LeftGraphName
        {
            get { return GetBackingValue<GraphName>(); }
            set { SetBackingValue(value); }
        }

        public virtual GraphName RightGraphName
        {
            get { return GetBackingValue<GraphName>(); }
            set { SetBackingValue(value); }
        }
    }
}
