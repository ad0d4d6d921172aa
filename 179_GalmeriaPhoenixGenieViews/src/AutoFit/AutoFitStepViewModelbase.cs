/*
 * Base view model for one step of an auto-fit wizard. It tracks activation and, while active,
 * turns measurement-state and connection-lost events for the current fitting session into virtual
 * hooks that subclasses override. Setting IsActive to true subscribes to events and may apply a
 * mute state; setting it to false after an activation unsubscribes. A measurement's temporary
 * session is held in MeasurementSessionId. Ending it closes that session, and on abort, tube pinch
 * or lost connection it first copies data between that session and the fitting session.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Prism;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    public abstract class AutoFitStepViewModelBase : PhoenixViewModelBase, IActiveAware, IWasActiveAware, IStepNavigationAware, IStepPropertiesResolver
    {
        private readonly Lazy<ICommandCatalog> _commandCatalog;
        private readonly AutoFitStep _stepId;
        /// <summary>
        /// Only cleared in this class. While it is null, EndMeasurementSession does nothing.
        /// </summary>
        protected TemporarySessionId MeasurementSessionId;

        /// <summary>
        /// Null leaves the mute state untouched on activation. True or false is passed to
        /// SetMuteState for the current fitting session.
        /// </summary>
        protected abstract bool? MuteInstrumentsOnStepActivation { get; }

        protected Lazy<ITemporarySessionManager> TemporarySessionManager { get; }
        protected Lazy<IFittingSupport> FittingSupport { get; }
        protected Lazy<ISelectionSupport> SelectionSupport { get; }
        protected Lazy<IMuteSupport> MuteSupport { get; }
        protected Lazy<IAutoFitStepNumberResolver> StepNumberResolver { get; }

        public event EventHandler IsActiveChanged = delegate { };

        protected AutoFitStepViewModelBase(Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IMuteSupport> muteSupport,
            IViewModelSupport viewModelSupport, Lazy<IAutoFitStepNumberResolver> stepNumberResolver, AutoFitStep stepId) : base(viewModelSupport)
        {
            _commandCatalog = viewModelSupport.CommandCatalog;
            StepNumberResolver = stepNumberResolver;
            _stepId = stepId;

            TemporarySessionManager = temporarySessionManager;
            FittingSupport = fittingSupport;
            SelectionSupport = selectionSupport;
            MuteSupport = muteSupport;
        }

        public bool WasActivated { get; set; }

        [Obsolete("Is not used by the new UI anymore")]
        public IUICommand HeaderCommand { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            // The command's action does nothing. Its can-execute state follows the CanExecute of
            // the "CloseAutoFit" command.
            HeaderCommand = new AutoFitHeaderCommand(static () => { }, StepNumberResolver.Value, _stepId,
                () => ((ICommand)GetCommand("CloseAutoFit")).CanExecute(null));
        }

        protected bool HasInstrument(Side side)
        {
            // True only when every strict side that the side expands to has an instrument. If the
            // expansion is empty, All returns true.
            return side.ToStrictSides().All(HasInstrument);
        }

        protected bool HasInstrument(StrictSide side)
        {
            return SelectionSupport.Value.HasInstrument(side);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged, EventThread.MainThread);
            SubscribeToEvent<AutoFitConnectionLostEvent>(OnAutoFitConnectionLost, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged);
            UnsubscribeFromEvent<AutoFitConnectionLostEvent>(OnAutoFitConnectionLost);
        }

        private void EndMeasurementSession(bool restoreTemporarySession)
        {
            if (MeasurementSessionId != null)
            {
                if (restoreTemporarySession)
                {
                    // Runs before CloseTemporarySession, so the data is copied while the
                    // measurement session is still open and its id is still set.
                    TemporarySessionManager.Value.CopyData(MeasurementSessionId.SessionId, FittingSupport.Value.SessionId);
                }

                TemporarySessionManager.Value.CloseTemporarySession(MeasurementSessionId);
                // Clearing the id makes a later call a no-op. For example, after Stopped has
                // closed the session, an Aborted event only runs the stopped hook.
                MeasurementSessionId = null;
            }
        }

        private void OnMeasurementStateChanged(MeasurementStateChangedEvent e)
        {
            // Events that belong to any other fitting session are ignored.
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                switch (e.MeasurementState)
                {
                    case RemMeasurementState.Initializing:
                        OnMeasurementInitializing();
                        break;
                    case RemMeasurementState.Started:
                        OnMeasurementStarted();
                        break;
                    case RemMeasurementState.Stopped:
                        // A normal stop closes the session without copying data, and then runs the
                        // finished hook.
                        EndMeasurementSession(false);
                        OnMeasurementFinished();
                        break;
                    case RemMeasurementState.Aborted:
                        RecoverToStartState();
                        break;
                    case RemMeasurementState.MeasurementTubePinch:
                        // Subscribes before recovering. The pinched-tube hook then runs on the
                        // next TemporarySessionEndedEvent, whichever session raised it.
                        SubscribeToEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded, EventThread.MainThread);
                        RecoverToStartState();
                        break;
                }
            }
        }

        private void OnAutoFitConnectionLost(AutoFitConnectionLostEvent e)
        {
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                OnConnectionLost();
            }
        }

        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            OnMeasurementStoppedOnPinchedTube();
            // Unsubscribes after the hook has run, so each subscription made on a pinch fires the
            // hook once.
            UnsubscribeFromEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
        }

        /// <summary>
        /// Shared by abort, tube pinch and the default lost-connection path. The measurement
        /// session is closed with data copied, and then the stopped hook runs.
        /// </summary>
        private void RecoverToStartState()
        {
            EndMeasurementSession(true);
            OnMeasurementStopped();
        }

        protected virtual void OnMeasurementInitializing()
        {
        }

        protected virtual void OnMeasurementStarted()
        {
        }

        protected virtual void OnMeasurementStopped()
        {
        }

        protected virtual void OnMeasurementFinished()
        {
        }

        protected virtual void OnMeasurementStoppedOnPinchedTube()
        {
        }

        protected virtual void OnConnectionLost()
        {
            // By default a lost connection is treated like an aborted measurement.
            RecoverToStartState();
        }

        protected virtual void OnActivate()
        {
            // Set before subscribing, so that a later IsActive = false will call OnDeactivate.
            WasActivated = true;
            SubscribeToEvents();
            if (MuteInstrumentsOnStepActivation.HasValue)
            {
                MuteSupport.Value.SetMuteState(FittingSupport.Value.SessionId, MuteInstrumentsOnStepActivation.Value);
            }
        }

        protected virtual void OnDeactivate()
        {
            UnsubscribeFromEvents();
        }

        protected int ResolveStepNumber(AutoFitStep step)
        {
            return StepNumberResolver.Value.GetStepNumber(step);
        }

        public virtual void ResolveProperties()
        {
        }

        public virtual void OnStepEnter(string previousStepName)
        {
        }

        public virtual void OnStepExit(string targetStepName)
        {
            // A null target skips graph closing. Only view models that also implement
            // IAutoFitGraphPresenter have their left and right floating graphs closed through the
            // command catalog.
            if (targetStepName != null && this is IAutoFitGraphPresenter graphPresenter)
            {
                AutoFitHelper.CloseFloatingGraph(graphPresenter.LeftGraphName, _commandCatalog.Value);
                AutoFitHelper.CloseFloatingGraph(graphPresenter.RightGraphName, _commandCatalog.Value);
            }
        }

        public bool IsActive
        {
            get => GetBackingValue<bool>();
            set
            {
                SetBackingValue(value);
                // Reads back the value just stored. Every true assignment runs OnActivate,
                // including a repeated one.
                if (IsActive)
                {
                    OnActivate();
                }
                else if (WasActivated)
                {
                    // Skipped when the step was never activated, so an initial false does not
                    // unsubscribe events that were never subscribed here.
                    OnDeactivate();
                }
            }
        }
    }
}
