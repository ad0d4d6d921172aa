/*
 * Runs a hierarchical application state machine that is loaded from an XML definition. Initialize
 * parses nested State elements into a tree indexed by id and expands each explicit transition into
 * implicit ones for substates. It then registers a To_<id> command for every state, plus a
 * To_PreviousState command, in the command catalog. Start enters the initial state; after that,
 * RequestEnterState, RequestTrigger, RequestLeavePopupState and automatic transitions all go
 * through RequestEnterStateImpl, which resolves decision and ancestor targets before EnterState
 * runs leave, transition and enter commands, switches views and follows default or auto
 * transitions. Pop-up states push their return point onto a shared stack. Guard expressions,
 * evaluated against the current state's path, set each command's availability and executability.
 */
namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    #region Using Directives

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using Application.ApplicationCore;
    // using CoreContracts;
    // using CoreContracts.Breadcrumbs;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;

    #endregion

    [Export(typeof(IApplicationStateMachineEngineCore), IsSingleton = false)]
    internal sealed class ApplicationStateMachineEngineCore :
        IApplicationStateMachineEngineCore,
        ILoggable
    {
        #region Constants

        /// <summary>
        /// Passed as the logger name to the explicit LogMessage calls; the other log calls go
        /// through this.Log() without it.
        /// </summary>
        private const string LoggerName = "Galmeria.Phoenix.Application.StateMachineEngine.ApplicationStateMachineEngineCore";

        /// <summary>
        /// Resolved only when a state with at least one navigation action is entered, so
        /// construction does not need the controller to exist yet.
        /// </summary>
        private readonly Lazy<INavigationFlowController> navigationFlowController;

        private readonly IGuardEvaluator guardEvaluator;
        /// <summary>
        /// Read through the ViewController property, whose null-conditional access lets every view
        /// step be skipped when no lazy wrapper was supplied.
        /// </summary>
        private readonly Lazy<IViewController> viewController;

        #endregion

        #region Fields

        /// <summary>
        /// Every distinct non-empty trigger name found while parsing transitions. RequestTrigger
        /// returns without logging for any name that is not in this list, even before it checks the
        /// status.
        /// </summary>
        private List<string> triggerList;
        private readonly ICommandCatalog commandCatalog;
        private readonly IApplicationStatusController statusController;

        /// <summary>
        /// Caps how deep one request can chain default-substate and auto transitions. Each hop adds
        /// 1 to the counter, and a counter above 500 throws InvalidOperationException.
        /// </summary>
        private const int MaxRecursionLevel = 500;
        private const string SensorName = "StateMachineEngine";

        private StateMachineStatus status;

        /// <summary>
        /// Empty before Start and after Stop. The lookups in IsCurrentStatePopup and
        /// CurrentStateHasView check for Running first, so they never look up this empty id.
        /// </summary>
        private string currentStateId = string.Empty;

        /// <summary>
        /// Keyed by the target state id, not by the "To_" command id, so SetCommandGuards can find
        /// a state's command straight from the state.
        /// </summary>
        private Dictionary<string, StateTransitionCommand> transitionCommandsIndex;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationStateMachineEngineCore"/> class.
        /// </summary>
        /// <param name="commandCatalog">Provides access to commands: CommandCatalog</param>
        /// <param name="statusController">Handling of critical failures: Core: ApplicationStatusController</param>
        /// <param name="guardEvaluator">Evaluates guard conditions: Utilities: GuardEvaluator</param>
        /// <param name="logging">Optional Parameter to log progress.</param>
        [ImportingConstructor]
        public ApplicationStateMachineEngineCore(
            ICommandCatalog commandCatalog,
            IGuardEvaluator guardEvaluator,
            IApplicationStatusController statusController,
            Lazy<IViewController> viewController,
            Lazy<INavigationFlowController> navigationFlowController,
            [Instance(IsOptional = true)] ILogging<ApplicationStateMachineEngineCore> logging = null)
        {
            this.commandCatalog = commandCatalog;
            this.navigationFlowController = navigationFlowController;
            this.guardEvaluator = guardEvaluator;
            this.statusController = statusController;
            this.viewController = viewController;

            Logging = logging;

            // The synthetic root owns the top-level states only while they are being parsed;
            // ParseStateMachineDefinition later sets their ParentState to null.
            this.RootState = new ApplicationState { Id = string.Empty };
            this.StateIndex = new Dictionary<string, ApplicationState>();
            this.TransitionCommands = new List<StateTransitionCommand>();
            this.transitionCommandsIndex = new Dictionary<string, StateTransitionCommand>();
            this.PopupStack = new Stack<string>();
            this.triggerList = new List<string>();
        }

        #region Public Events

        /// <summary>
        ///     Occurs when state machine status changed.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged = (e, p) => { };

        /// <summary>
        ///     Occurs when current state changed.
        /// </summary>
        public event EventHandler<StateChangedEventArgs> CurrentStateChanged = (e, p) => { };

        #endregion

        /// <summary>
        /// Copied into every transition command's StateMachine at registration time, so commands
        /// registered before SetParent keep the value this held at that moment.
        /// </summary>
        public IApplicationStateMachineEngine ParentEngine { get; set; }

        /// <summary>
        /// Set after each successful parse, and true when any state in the tree has a transition
        /// with a non-empty trigger.
        /// </summary>
        public bool HasTrigger { get; set; }

        #region IApplicationStateMachineEngineCore Members

        /// <summary>
        ///     Resets all data.
        /// </summary>
        private void Reset()
        {
            // Commands are taken out of the catalog and disabled before the lists are cleared, so
            // nothing outside keeps an enabled command from the old definition.
            foreach (var tmp in this.TransitionCommands)
            {
                this.commandCatalog.UnregisterCommand(tmp);
                tmp.SetGuards(false, false);
            }

            this.RootState = new ApplicationState { Id = string.Empty };
            this.StateIndex.Clear();
            this.TransitionCommands.Clear();
            this.transitionCommandsIndex.Clear();
            this.StateMachineDefinition = null;
            this.CurrentStateId = string.Empty;
            this.Status = StateMachineStatus.Inactive;
            this.InitialState = null;
            this.LeavePopupStateCommand = null;
            this.PopupStack.Clear();
        }

        #endregion

        /// <summary>
        /// Cleared by OnException and restored by OnApplicationStatusChanged. While it is false,
        /// IsStateMachineOk is false and RefreshStateMachine does nothing.
        /// </summary>
        private bool isApplicationOk = true;

        /// <summary>
        /// Gets or sets the logging engine used by the system.
        /// </summary>
        /// <value>
        /// The logging.
        /// </value>
        /// <remarks>
        /// In enterprise systems, this approach (versus dependency
        /// injection) permits a single logging engine service to be
        /// shared by many objects and provides some degree of
        /// optimization in resources needed for logging services.
        /// </remarks>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Gets the current state machine status.
        /// </summary>
        /// <value>
        ///     Current status.
        /// </value>
        public StateMachineStatus Status
        {
            get { return this.status; }

            private set
            {
                // Listeners are notified only on a real change. Setting the same status twice
                // neither logs nor raises StatusChanged.
                if (this.status != value)
                {
                    this.status = value;

                    this.Log().Info("New StateMachineStatus:{0}", this.status);

                    this.StatusChanged(this, new StatusChangedEventArgs(value));
                }
            }
        }

        private IViewController ViewController => this.viewController?.Value;

        /// <summary>
        /// Gets a value indicating whether the engine currently in pop-up state.
        /// </summary>
        /// <value>
        /// <c>true</c> if current state is pop-up state; otherwise, <c>false</c>.
        /// </value>
        public bool IsCurrentStatePopup
        {
            get
            {
                if (this.Status != StateMachineStatus.Running)
                {
                    return false;
                }

                // This throws if currentStateId is not in the index, which the Running check above
                // rules out in normal flow.
                return this.StateIndex[this.currentStateId].IsPopupState;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current state has a view.
        /// </summary>
        /// <value>
        /// <c>true</c> if current state has a view; otherwise, <c>false</c>.
        /// </value>
        public bool CurrentStateHasView
        {
            get
            {
                if (this.Status != StateMachineStatus.Running)
                {
                    return false;
                }

                return this.StateIndex[this.currentStateId].HasView;
            }
        }

        private ApplicationState RootState { get; set; }

        private ApplicationState InitialState { get; set; }

        /// <summary>
        ///     Gets or sets state index.
        /// </summary>
        private Dictionary<string, ApplicationState> StateIndex { get; set; }

        private List<StateTransitionCommand> TransitionCommands { get; set; }

        private StateTransitionCommand LeavePopupStateCommand { get; set; }

        /// <summary>
        ///     Gets or sets state machine definition.
        /// </summary>
        private XElement StateMachineDefinition { get; set; }

        /// <summary>
        /// Combines the application-wide flag with this engine's own status. Parsing, Ready,
        /// Inactive and Running all count as OK here.
        /// </summary>
        private bool IsStateMachineOk =>
            this.isApplicationOk && this.Status != StateMachineStatus.Faulted
            && this.Status != StateMachineStatus.Stopped;

        /// <summary>
        ///     Gets the the current state ID.
        /// </summary>
        /// <value>
        ///     Current state ID.
        /// </value>
        public string CurrentStateId
        {
            get { return this.currentStateId; }

            private set
            {
                // The field changes even when the new id is unknown, such as the empty id set by
                // Stop, but CurrentStateChanged is raised only for ids found in StateIndex. The
                // event carries the state's path from its top-level ancestor down.
                if (this.currentStateId != value)
                {
                    this.currentStateId = value;
                    if (this.StateIndex.ContainsKey(this.currentStateId))
                    {
                        var state = this.StateIndex[this.currentStateId];

                        this.Log().Info("New state:{0}", state);

                        this.CurrentStateChanged(
                            this,
                            new StateChangedEventArgs { CurrentState = value, UserFlow = state.FullPath.ToArray() });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets state machine pop-up stack.
        /// </summary>
        private Stack<string> PopupStack { get; set; }

        #region Public Methods

        /// <summary>
        ///     Initializes state machine according to a string XML definition.
        /// </summary>
        /// <param name="stateMachineDefinition">State machine definition.</param>
        public void Initialize(string stateMachineDefinition)
        {
            using (this.Log().CreatePerformanceSensor(SensorName, "Initialize(string)"))
            {
                // Besides the exceptions that IsKnownException accepts, this handler also catches
                // ArgumentException, which covers a duplicate state id rejected by Dictionary.Add
                // or an unknown enum name in a type attribute.
                try
                {
                    var doc = XDocument.Parse(stateMachineDefinition);

                    this.Initialize(doc.Root);
                }
                catch (Exception ex)
                    when (ex is ArgumentNullException || ex is XmlException || ex is InvalidOperationException || ex is ArgumentException)
                {
                    this.OnException("Initializing state machine produced an exception", ex);
                }
            }
        }

        /// <summary>
        ///     Initializes state machine according to a XML definition.
        /// </summary>
        /// <param name="stateMachineDefinition">State machine definition.</param>
        public void Initialize(XElement stateMachineDefinition)
        {
            using (this.Log().CreatePerformanceSensor(SensorName, "Initialize(XElement)"))
            {   
                try
                {
                    // Ready, Faulted and Stopped first discard the previous definition and
                    // commands. Inactive parses directly. Any other status, such as Running or
                    // Parsing, is refused with only a warning, so a running machine cannot be
                    // re-parsed under itself.
                    switch (this.Status)
                    {
                        case StateMachineStatus.Ready:
                        case StateMachineStatus.Faulted:
                        case StateMachineStatus.Stopped:
                            this.Log().Info("Re-Initialize state machine");
                            this.Reset();
                            this.ParseStateDefinitionAndRegisterTransitionCommands(stateMachineDefinition);
                            break;
                        case StateMachineStatus.Inactive:
                            this.ParseStateDefinitionAndRegisterTransitionCommands(stateMachineDefinition);
                            break;
                        default:
                            this.Log().Warn(
                                "Someone is trying to initialize the state machine which is already running");
                            break;
                    }
                }
                catch (Exception ex)
                    when (IsKnownException(ex))
                {
                    this.OnException("Initializing state machine produced an exception", ex);
                }
            }
        }

        private void ParseStateDefinitionAndRegisterTransitionCommands(XElement stateMachineDefinition)
        {
            this.StateMachineDefinition = stateMachineDefinition;

            // The status stays Parsing while the tree is being built; a failure below turns it
            // into Faulted before the exception is rethrown to the caller's handler.
            this.Status = StateMachineStatus.Parsing;

            try
            {
                this.ParseStateMachineDefinition();

                this.RegisterTransitionCommands();
            }
            catch
            {
                this.Status = StateMachineStatus.Faulted;
                throw;
            }

            // Checked after parsing, because it walks the finished tree including the implicit
            // transitions.
            this.HasTrigger = ApplicationStateMachineEngineCore.HasTriggerTransitions(this.RootState);

            // A definition without any state of type Initial never reaches Ready, so Start can
            // only be reached through a definition that declares one.
            if (this.InitialState != null)
            {
                this.Status = StateMachineStatus.Ready;
            }
            else
            {
                this.EnterFaultedStatus("Invalid state machine definition. No initial state found");
            }
        }

        /// <summary>
        ///     Starts state machine entering initial state.
        /// </summary>
        public void Start()
        {
            try
            {
                // Only Ready starts the machine, and only a successful Initialize sets Ready, so
                // after Stop or a fault the definition must be initialized again before Start has
                // any effect.
                if (this.Status == StateMachineStatus.Ready)
                {
                    this.EnterInitialState();
                }
                else
                {
                    this.Log().Warn("State Machine is in {0}. Start() ignored", this.Status);
                }
            }
            catch (Exception ex)
                when (IsKnownException(ex))
            {
                this.OnException("State Machine starting failed", ex);
            }
        }

        /// <summary>
        ///     Stop state machine.
        /// </summary>
        public void Stop()
        {
            try
            {
                // The status is set before UpdateCommands so that the non-running branch disables
                // every transition command. The empty id is not in the index, so no
                // CurrentStateChanged event is raised.
                this.Status = StateMachineStatus.Stopped;

                this.CurrentStateId = string.Empty;

                this.UpdateCommands();
            }
            catch (Exception ex)
                when (IsKnownException(ex))
            {
                this.OnException("State Machine Stop failed", ex);
            }
        }

        /// <summary>
        ///     Requests state transition to target state.
        /// </summary>
        /// <param name="targetStateId">Target state ID.</param>
        /// <remarks>Called by TransitionCommand.</remarks>
        public void RequestEnterState(string targetStateId)
        {
            try
            {
                // The command id is found before the move, while the current state is still the
                // source, so RequestEnterStateImpl can later execute the command that belongs to
                // the leaving transition.
                var transitionCommandId = this.GetTransitionCommandId(targetStateId);

                this.RequestEnterStateImpl(targetStateId, false, 0, false, transitionCommandId);
            }
            catch (Exception ex)
                when (IsKnownException(ex))
            {
                this.OnException("Entering state " + targetStateId + " failed", ex);
            }
        }

        private string GetTransitionCommandId(string targetStateId)
        {
            string transitionCommand = null;

            // Only the first transition from the current state to the target counts. Its command
            // id is returned only when that transition is both available and executable; otherwise
            // the result is null and no transition command runs.
            var transition = this.StateIndex[this.CurrentStateId].Transitions.FirstOrDefault(x => x.TargetStateId == targetStateId);
            if (transition != null)
            {
                var checkResult = this.CheckTransition(transition);
                if (checkResult.IsAvailable && checkResult.CanExecute)
                {
                    transitionCommand = transition.CommandId;
                }                
            }
            return transitionCommand;            
        }

        /// <summary>
        ///     Do all preparations before leaving current state: notifies blockers, if any, and checks for confirmation, if needed.
        /// </summary>
        /// <param name="statesToEnter">States to leave.</param>
        /// <param name="shouldConfirmClosing">Defines if confirmation shall be requested</param>
        /// <returns><c>true</c> if target state can be entered; otherwise - <c>false</c>.</returns>
        private bool CanLeaveCurrentState(string[] statesToEnter, bool shouldConfirmClosing)
        {
            //Checks if viewController has been imported.
            if (this.ViewController == null)
            {
                return true;
            }

            bool result;

            // Pop-up states and states without a view are only blocked by a busy view. A normal
            // view state must also let the view controller refuse deactivation, unless the target
            // has confirmation turned off.
            if (this.IsCurrentStatePopup || !this.CurrentStateHasView)
            {
                result = !this.IsActiveViewBusy();
            }
            else
            {
                result = !this.IsActiveViewBusy() && (!shouldConfirmClosing || this.ViewController.CanDeactivateActiveView(statesToEnter));
            }

            return result;
        }

        /// <summary>
        ///     Requests pop-up state leaving.
        /// </summary>
        /// <remarks>Called by LeavePopupStateCommand.</remarks>
        public void RequestLeavePopupState()
        {
            this.RequestLeavePopupStateImpl(false, null);
        }

        /// <summary>
        ///     Sets parent state machine engine for current one.
        /// </summary>
        public void SetParent(IApplicationStateMachineEngine parent)
        {
            this.ParentEngine = parent;
        }

        /// <summary>
        ///     Performs transition from current state to the state bound to an event with specified type.
        /// </summary>
        public void RequestTrigger(string triggerName)
        {
            // Unknown trigger names return silently. A known trigger on a machine that is not
            // running is only logged with a warning.
            if (!this.HasEventTrigger(triggerName)) return;

            if (this.Status != StateMachineStatus.Running)
            {
                this.Log().Warn(
                    "Trigger {0} ignored since state machine is {1}", triggerName, this.Status);
                return;
            }

            try
            {
                var state = this.StateIndex[this.CurrentStateId];

                // Explicit transitions declared on the current state take priority; the implicit
                // ones created by expansion are searched only when no explicit transition matches.
                var explicitTransitions = FindExplicitTransition(triggerName, state);

                var transitionCount = explicitTransitions.Length;
                if (transitionCount == 0)
                {
                    // These are the implicit transitions that PopulateTransitions added for
                    // substates and for targets' substates. For example, an explicit P→T with
                    // trigger "t" makes a child of P answer "t" by going to T.
                    explicitTransitions = ApplicationStateMachineEngineCore.FindIndirectTransition(triggerName, state);
                    transitionCount = explicitTransitions.Length;
                }

                TransitionDefinition transition = null;
                if (transitionCount >= 1)
                {
                    transition = explicitTransitions.First();
                    if (transitionCount > 1)
                    {
                        this.Log().Warn($"More than one {(transition.IsExplicit ? "explicit" : "inherited")} transition with trigger {triggerName} found; take the first one to {transition.TargetStateId}");
                    }
                    else
                    {
                        this.Log().LogMessage(LoggerName, Level.Info, $"An {(transition.IsExplicit ? "explicit" : "inherited")} transition to {transition.TargetStateId} with trigger {triggerName} found; try to execute");
                    }
                }
                else
                {
                    this.Log().LogMessage(LoggerName, Level.Info, "No transition with trigger " + triggerName + " found; do nothing");
                }

                if (transition != null)
                {
                    // A toPreviousState transition has no target id of its own, so it returns to
                    // the top of the pop-up stack, passing requestedByTrigger as true for
                    // CheckTrigger.
                    if (transition.ToPreviousState)
                    {
                        this.Log().Debug($"Triggering transition from {this.CurrentStateId} to previous state (requested by {triggerName})");

                        this.RequestLeavePopupStateImpl(true, transition.CommandId);
                    }
                    else
                    {
                        this.Log().Debug($"Triggering transition from {this.CurrentStateId} to {transition.TargetStateId} (requested by {triggerName})");

                        // Passes true for requestedByTrigger so that CheckTrigger in EnterState
                        // accepts only declared transitions that carry a trigger.
                        this.RequestEnterStateImpl(transition.TargetStateId, false, 0, true, transition.CommandId);
                    }
                }
            }
            catch (Exception ex)
                when (IsKnownException(ex))
            {
                this.OnException("Trigger " + triggerName + " failed", ex);
            }
        }

        private static TransitionDefinition[] FindIndirectTransition(string trigger, ApplicationState currentState)
        {
            return currentState.Transitions
                .Where(candidate => candidate.TriggerId == trigger && !candidate.IsExplicit)
                .ToArray();
        }

        private static TransitionDefinition[] FindExplicitTransition(string trigger, ApplicationState currentState)
        {
            return currentState.Transitions
                .Where(candidate => candidate.TriggerId == trigger && candidate.IsExplicit)
                .ToArray();
        }

        /// <summary>
        /// Release states and all command
        /// </summary>
        public void Dispose()
        {
            this.Reset();

            this.Log()
                .Info("StateMachineEngineCore disposed");
        }

        /// <summary>
        /// Called repeatedly from outside, for example from an idle loop. A condition id limits the
        /// refresh to the current state and to transitions whose guards mention that condition.
        /// </summary>
        public void RefreshStateMachine(string conditionId = null)
        {
            try
            {
                if (this.IsStateMachineOk)
                {
                    this.UpdateCommands(conditionId);

                    // On the first successful refresh, every command raises CanExecuteChanged
                    // once, even if SetGuards did not change its values, so bound controls read
                    // their initial state.
                    if (this.firstRefresh)
                    {
                        this.firstRefresh = false;
                        foreach (var command in TransitionCommands)
                        {
                            command.ForceCanExecuteChanged();
                        }
                    }
                }
            }
            catch (Exception ex)
                when (IsKnownException(ex))
            {
                this.OnException("Updating commands on Idle loop generated exception", ex);
            }
        }

        #endregion

        private void ParseStateMachineDefinition()
        {
            var stateMachineDoc = this.StateMachineDefinition;

            // SingleOrDefault throws if there is more than one StateDeclaration; with none, the
            // null element goes on to ParseStates.
            var stateDeclaration = stateMachineDoc.Descendants("StateDeclaration").SingleOrDefault();
            this.ParseStates(stateDeclaration, this.RootState);

            // Top-level states get no parent, so parent-based lookups such as
            // UpdateCurrentStateCommands' parent step treat them as roots.
            foreach (var state in this.RootState.Substates)
            {
                state.ParentState = null;
            }

            // Guards are inherited before transitions are expanded, because CombineGuards in the
            // expansion steps reads the states' already-combined guard strings.
            this.CreateGuardInheritedStateStructure();

            this.PopulateTransitions();

            // Every pair of distinct states under the same ancestor gets a transition in both
            // directions; the SearchableTransitions key sets prevent duplicates across all these
            // passes.
            this.AddTransitionsBetweenSubstates();

            // The key sets are needed only during expansion and are released afterwards, which
            // means they must not be used after parsing.
            Parallel.ForEach(this.StateIndex, state => { state.Value.SearchableTransitions = null; });

            // View mapping runs last, after all states are in the index, so any id can be mapped
            // no matter where it appears in the declaration.
            var stateViewsDeclaration = stateMachineDoc.Descendants("ViewMapping").SingleOrDefault();
            this.ParseStateViews(stateViewsDeclaration);
        }

        private void PopulateTransitions()
        {
            foreach (var stateEntry in this.StateIndex)
            {
                var state = stateEntry.Value;
                var transitionCount = state.Transitions.Count;
                // An indexed loop over the count taken beforehand means implicit transitions added
                // to this same state's list during the loop are not expanded again.
                for (var i = 0; i < transitionCount; i++)
                {
                    var transition = state.Transitions[i];

                    this.PopulateTriggers(transition);

                    // Only explicit, non-auto transitions with a concrete target are expanded;
                    // toOriginalTargetState and toPreviousState transitions have no fixed target
                    // at parse time.
                    if (!transition.IsAuto && transition.IsExplicit && !transition.ToOriginalTargetState && !transition.ToPreviousState)
                    {
                        var itargetState = this.StateIndex[transition.TargetStateId];
                        // For an explicit P→T, where P has child P1 and T has child T1, this adds
                        // P→T1, P1→T and P1→T1; P→T is also checked against the key set, but a
                        // pair with the same id is skipped.
                        foreach (var targetSubstate in GetAllSubstatesAndSelf(itargetState))
                        {
                            this.AddImplicitTransition(state, targetSubstate, transition);

                            foreach (var sourceSubstate in GetAllSubstatesAndSelf(state))
                            {
                                this.AddImplicitTransition(sourceSubstate, targetSubstate, transition);
                            }
                        }
                    }
                }
            }
        }

        private void AddTransitionsBetweenSubstates()
        {
            // For a state A with children B and C, where C has child D, this adds B↔C, B↔D and C↔D
            // in both directions, each carrying the guards of both ends.
            foreach (var item in StateIndex)
            {
                foreach (var sourceSubstate in GetAllSubstates(item.Value))
                {
                    var substates = GetAllSubstates(item.Value).Where(s => s != sourceSubstate);
                    foreach (var targetSubstate in substates)
                    {
                        this.AddTransitionBetweenStates(sourceSubstate, targetSubstate);
                    }
                }
            }
        }

        private void CreateGuardInheritedStateStructure()
        {
            // Every state in the index is processed in insertion order, which is depth-first parse
            // order, so each parent's combined guards are pushed further down through the
            // recursion.
            foreach (var stateEntry in this.StateIndex)
            {
                var state = stateEntry.Value;
                this.InheritGuardsInSubstates(state, state.GuardIds);
                this.InheritAvailableGuardsInSubstates(state, state.AvailableGuardIds);
            }
        }

        private void InheritGuardsInSubstates(ApplicationState parent, string sourceGuardIds)
        {
            // A child without guards takes the parent's string. A child with different guards
            // becomes "child AND parent"; for example, "b" under "a" becomes "b" + AndOperator +
            // "a". An equal string stays unchanged.
            foreach (var child in parent.Substates)
            {
                if (string.IsNullOrEmpty(child.GuardIds))
                {
                    if (!string.IsNullOrEmpty(sourceGuardIds))
                    {
                        child.GuardIds = sourceGuardIds;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(sourceGuardIds) && sourceGuardIds != child.GuardIds)
                    {
                        child.GuardIds = child.GuardIds + this.guardEvaluator.AndOperator + sourceGuardIds;
                    }
                }

                // The recursion passes the child's updated string, so a grandchild without guards
                // under "b" + AndOperator + "a" inherits the whole combination.
                this.InheritGuardsInSubstates(child, child.GuardIds);
            }
        }

        /// <summary>
        /// This follows the same rules as InheritGuardsInSubstates, but applies them to the
        /// availability guards, which decide whether a command is offered at all rather than
        /// whether it can run.
        /// </summary>
        private void InheritAvailableGuardsInSubstates(ApplicationState parent, string sourceAvailableGuardIds)
        {
            foreach (var child in parent.Substates)
            {
                if (string.IsNullOrEmpty(child.AvailableGuardIds))
                {
                    if (!string.IsNullOrEmpty(sourceAvailableGuardIds))
                    {
                        child.AvailableGuardIds = sourceAvailableGuardIds;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(sourceAvailableGuardIds) && sourceAvailableGuardIds != child.AvailableGuardIds)
                    {
                        child.AvailableGuardIds = child.AvailableGuardIds + this.guardEvaluator.AndOperator + sourceAvailableGuardIds;
                    }
                }

                this.InheritAvailableGuardsInSubstates(child, child.AvailableGuardIds);
            }
        }

        private void PopulateTriggers(TransitionDefinition transition)
        {
            // Null or empty triggers are not recorded, and duplicates are skipped, which keeps
            // HasEventTrigger's lookups to distinct names.
            if (!string.IsNullOrEmpty(transition.TriggerId))
            {
                if (!this.triggerList.Contains(transition.TriggerId))
                {
                    this.triggerList.Add(transition.TriggerId);
                }
            }
        }

        private static bool CheckTransitions(ApplicationState state)
        {
            if (state.Transitions != null)
            {
                foreach (var transition in state.Transitions)
                {
                    if (!string.IsNullOrEmpty(transition.TriggerId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An iterative depth-first search with an explicit stack: each pass pushes the current
        /// state's substates and pops one to check, and it stops at the first state that has a
        /// triggered transition.
        /// </summary>
        private static bool HasTriggerTransitions(ApplicationState state)
        {
            if (ApplicationStateMachineEngineCore.CheckTransitions(state))
            {
                return true;
            }
            var subStack = new Stack<ApplicationState>();
            var currentState = state;
            do
            {
                if (currentState.Substates != null)
                {
                    foreach (var substate in currentState.Substates)
                    {
                        subStack.Push(substate);
                    }
                }

                if (subStack.Count > 0)
                {
                    currentState = subStack.Pop();
                    if (ApplicationStateMachineEngineCore.CheckTransitions(currentState))
                    {
                        return true;
                    }
                }
            }
            while (subStack.Count != 0 || (currentState.Substates != null && currentState.Substates.Any()));

            return false;
        }

        private void AddImplicitTransition(ApplicationState sourceState, ApplicationState targetState, TransitionDefinition baseTrasition)
        {
            //Prevent loops creation.
            if (sourceState.Id == targetState.Id) { return; }

            // Implicit transitions carry the target's guards ANDed after the base transition's
            // guards, with null replaced by empty so that the dedupe key is always built from
            // strings.
            var combinedGuardIds = this.CombineGuards(targetState.GuardIds, baseTrasition.GuardIds) ?? string.Empty;
            var combinedAvailableGuardIds = this.CombineGuards(targetState.AvailableGuardIds, baseTrasition.AvailableGuardIds) ?? string.Empty;
            var lookupTargetState = targetState.Id ?? string.Empty;
            var lookupTriggerId = baseTrasition.TriggerId ?? string.Empty;
            var lookupCommandId = baseTrasition.CommandId ?? string.Empty;

            // The key set belongs to the source state, so the same target reached from several
            // explicit transitions with the same guards, trigger, command and availability is
            // added only once.
            if (ApplicationStateMachineEngineCore.CreateNewState(sourceState, combinedGuardIds, combinedAvailableGuardIds, lookupTargetState, lookupTriggerId, lookupCommandId))
            {
                var transition = new TransitionDefinition
                {
                    TargetStateId = targetState.Id,

                    GuardIds = combinedGuardIds,
                    IsAuto = baseTrasition.IsAuto,
                    TriggerId = baseTrasition.TriggerId,
                    CommandId = baseTrasition.CommandId,
                    IsExplicit = false,
                    DecisionStateId = baseTrasition.DecisionStateId,
                    AvailableGuardIds = combinedAvailableGuardIds
                };

                sourceState.Transitions.Add(transition);
            }

            // A second implicit transition, targeting the base transition's decision state, is
            // deduplicated through the same key set.
            var lookupDecisionStateId = baseTrasition.DecisionStateId ?? string.Empty;

            if (ApplicationStateMachineEngineCore.CreateNewState(sourceState, combinedGuardIds, combinedAvailableGuardIds, lookupDecisionStateId, lookupTriggerId, lookupCommandId))
            {
                var transition = new TransitionDefinition
                {
                    TargetStateId = baseTrasition.DecisionStateId,

                    GuardIds = combinedGuardIds,
                    IsAuto = baseTrasition.IsAuto,
                    TriggerId = baseTrasition.TriggerId,
                    CommandId = baseTrasition.CommandId,
                    IsExplicit = false,
                    DecisionStateId = baseTrasition.DecisionStateId,
                    AvailableGuardIds = combinedAvailableGuardIds
                };

                sourceState.Transitions.Add(transition);
            }
        }

        private static bool CreateNewState(ApplicationState sourceState, string combinedGuardIds, string combinedAvailableGuardIds, string lookupTargetState, string lookupTriggerId, string lookupCommandId)
        {
            // The key joins target, guards, trigger, command and availability guards with "|";
            // HashSet-style Add returns false when an identical key was already recorded.
            var str = lookupTargetState + "|" + combinedGuardIds + "|" + lookupTriggerId + "|" + lookupCommandId + "|" + combinedAvailableGuardIds;

            return sourceState.SearchableTransitions.Add(str);
        }

        private void AddTransitionBetweenStates(ApplicationState sourceState, ApplicationState targetState)
        {
            //Prevent loops creation.
            if (sourceState.Id == targetState.Id) { return; }

            // The target's guards are combined with the source state's own guards, and the trigger
            // and command are empty, so these transitions serve plain entry requests only.
            var combinedGuardIds = this.CombineGuards(targetState.GuardIds, sourceState.GuardIds);
            var combinedAvailableGuardIds = this.CombineGuards(targetState.AvailableGuardIds, sourceState.AvailableGuardIds);
            var lookupTargetState = targetState.Id ?? string.Empty;

            if (ApplicationStateMachineEngineCore.CreateNewState(sourceState, combinedGuardIds, combinedAvailableGuardIds, lookupTargetState, string.Empty, string.Empty))
            {
                var transition = new TransitionDefinition
                {
                    TargetStateId = targetState.Id,
                    IsExplicit = false,
                    GuardIds = combinedGuardIds,
                    AvailableGuardIds = combinedAvailableGuardIds
                };

                sourceState.Transitions.Add(transition);
            }
        }

        private string CombineGuards(string targetStateGuardIds, string sourceStateGuardIds)
        {
            // An empty target guard returns the source as it is, which may be null. Different
            // non-empty guards give "source AND target": source "g2" and target "g1" give "g2" +
            // AndOperator + "g1". Equal strings are not doubled.
            if (string.IsNullOrEmpty(targetStateGuardIds))
            {
                return sourceStateGuardIds;
            }
            if (!string.IsNullOrEmpty(sourceStateGuardIds) && sourceStateGuardIds != targetStateGuardIds)
            {
                return sourceStateGuardIds + this.guardEvaluator.AndOperator + targetStateGuardIds;
            }
            return targetStateGuardIds;
        }

        private static IEnumerable<ApplicationState> GetAllSubstatesAndSelf(ApplicationState parent)
        {
            // The parent comes first, followed by all its descendants in depth-first order.
            return (new[] { parent }).Concat(GetAllSubstates(parent));
        }

        private static IEnumerable<ApplicationState> GetAllSubstates(ApplicationState parent)
        {
            // A lazy iterator, re-run by every enumeration, so each call walks the live Substates
            // lists.
            foreach (var substate in parent.Substates)
            {
                yield return substate;
                foreach (var substateOflastSubsate in ApplicationStateMachineEngineCore.GetAllSubstates(substate))
                {
                    yield return substateOflastSubsate;
                }
            }
        }

        private void ParseStates(XElement stateDeclaration, ApplicationState parentState)
        {
            // Only State elements directly inside the given element are taken; nested State
            // elements are handled by the recursive call at the end.
            foreach (var state in stateDeclaration.Elements("State"))
            {
                var appState = ParseState(parentState, state);
                // Only the first state of type Initial found in document order becomes the initial
                // state; later ones are only logged.
                if (appState.StateType == ApplicationStateType.Initial)
                {
                    if (this.InitialState == null)
                    {
                        this.InitialState = appState;
                    }
                    else
                    {
                        this.Log().Warn("Multiply initial states detected:{0}", appState.Id);
                    }
                }
                parentState.Substates.Add(appState);
                // Dictionary.Add throws ArgumentException on a repeated id, so state ids must be
                // unique across the whole definition, not just among siblings.
                this.StateIndex.Add(appState.Id, appState);

                ParseAndAddTransitions(state, appState);

                ParseAndAddCommands(state, appState);

                ParseAndAddNavigationFlow(state, appState);

                // Recursion happens after this state's transitions and commands are parsed, so
                // parents always come before their children in StateIndex.
                this.ParseStates(state, appState);
            }
        }

        private void ParseAndAddNavigationFlow(XElement state, ApplicationState appState)
        {
            // Only the first NavigationFlow element is read; its Execute children become actions,
            // with missing action or guard attributes turned into empty strings.
            var execute = state.Element("NavigationFlow");
            if (execute == null)
            {
                return; // no navigation flow here
            }

            foreach (var mainElement in execute.Elements("Execute"))
            {
                appState.NavigationFlow.NavigationActions.Add(
                    new NavigationAction { Action = Parse(mainElement, "action", ""), Guard = Parse(mainElement, "guard", "") });
            }
        }

        private static void ParseAndAddCommands(XElement state, ApplicationState appState)
        {
            // Parse and add <OnEnterRequested>
            foreach (var cmdElement in state.Elements("OnEnterRequested"))
            {
                // OnEnterRequested, OnEnter and OnLeave elements without a command attribute or
                // with an empty one are skipped rather than stored as empty ids.
                var commandId = Parse(cmdElement, "command", "");
                if (!string.IsNullOrEmpty(commandId))
                {
                    appState.OnEnterRequestedCommands.Add(commandId);
                }
            }

            // Parse and add <OnEnter>
            foreach (var cmdElement in state.Elements("OnEnter"))
            {
                var commandId = Parse(cmdElement, "command", "");
                if (!string.IsNullOrEmpty(commandId))
                {
                    appState.OnEnterCommands.Add(commandId);
                }
            }

            // Parse and add <OnLeave>
            foreach (var cmdElement in state.Elements("OnLeave"))
            {
                var commandId = Parse(cmdElement, "command", "");
                if (!string.IsNullOrEmpty(commandId))
                {
                    appState.OnLeaveCommands.Add(commandId);
                }
            }
        }

        private static void ParseAndAddTransitions(XElement state, ApplicationState appState)
        {

            foreach (var transitionElement in state.Elements("Transition"))
            {

                var decisionStateId = Parse(transitionElement, "decisionState", "");
                // Interning makes the many copies of the same id or guard string that implicit
                // expansion creates share one instance.
                decisionStateId = decisionStateId == null ? null : String.Intern(decisionStateId);

                var guardIds = Parse(transitionElement, "guards", "");
                guardIds = guardIds == null ? null : String.Intern(guardIds);

                // The trigger defaults to null rather than empty, so a transition without a
                // trigger attribute has a null TriggerId.
                var triggerId = Parse(
                                transitionElement,
                                "trigger",
                                (string)null);
                triggerId = triggerId == null ? null : String.Intern(triggerId);

                var commandId = Parse(transitionElement, "command", "");
                commandId = commandId == null ? null : string.Intern(commandId);

                var to = new TransitionDefinition
                {
                    ToOriginalTargetState = Parse(transitionElement, "toOriginalTargetState", false),
                    ToPreviousState = Parse(transitionElement, "toPreviousState", false),
                    DecisionStateId = decisionStateId,
                    GuardIds = guardIds,
                    IsAuto = Parse(transitionElement, "auto", false),
                    TriggerId = triggerId,
                    CommandId = commandId,
                    IsExplicit = true
                };

                // Apart from toOriginalTargetState and toPreviousState transitions, every
                // transition must name its target; when it does not, InvalidOperationException
                // fails the whole parse.
                if (!to.ToOriginalTargetState && !to.ToPreviousState)
                {
                    var targetAttribute = transitionElement.Attribute("targetState")?.Value ?? throw new InvalidOperationException();
                    to.TargetStateId = string.Intern(targetAttribute);
                }

                // IsPopupState is read from the freshly built state, so a toPreviousState
                // transition is accepted only inside a pop-up state.
                if (to.ToPreviousState && !appState.IsPopupState)
                {
                    throw new InvalidOperationException(appState.Id + " is not a pop-up state so 'toPreviousState' transition is forbidden");
                }

                appState.ExplicitTransitions.Add(to);
                appState.Transitions.Add(to);
            }
        }

        private static ApplicationState ParseState(ApplicationState parentState, XElement state)
        {

            // Missing guard attributes become empty strings, and shouldConfirmClosing defaults to
            // true, so view states ask before closing unless they opt out.
            var guardIds = Parse(state, "guards", "");
            guardIds = guardIds == null ? null : String.Intern(guardIds);

            var availableStates = Parse(state, "available_guards", "");
            availableStates = availableStates == null ? null : String.Intern(availableStates);

            var appState = new ApplicationState
            {
                ParentState = parentState,

                Id = String.Intern(state.Attribute("id").Value),

                StateType = ParseEnum(state, "type", ApplicationStateType.Normal),

                IsDefault = Parse(state, "default", false),

                GuardIds = guardIds,

                AvailableGuardIds = availableStates,

                ShouldConfirmClosing = Parse(state, "shouldConfirmClosing", true)
            };

            // The path is the parent's path followed by this state's id, which gives the id chain
            // that FindPath, HaveCommonParent and the guard evaluator compare.
            appState.FullPath.AddRange(parentState.FullPath);
            appState.FullPath.Add(appState.Id);

            return appState;
        }

        private void ParseStateViews(XElement stateViewsDeclaration)
        {
            if (stateViewsDeclaration == null)
            {
                return;
            }

            // Mappings for unknown ids or with an empty view are ignored; a state whose view is
            // mapped twice keeps the last view name.
            foreach (var state in stateViewsDeclaration.Elements("State"))
            {
                var id = Parse(state, "id");

                var view = Parse(state, "view");
                if (this.StateIndex.ContainsKey(id) && !string.IsNullOrEmpty(view))
                {
                    this.StateIndex[id].ViewName = view;
                }
            }
        }

        private TransitionCheckResult CanTransitionDirectly(ApplicationState fromState, ApplicationState toState, bool isActiveViewBusy)
        {
            // This checks only the transitions from fromState, without the pop-up stack fallback
            // that CanTransition adds.
            var result = this.CanTransiteBasic(fromState, toState, isActiveViewBusy);

            this.Log().LogMessage(LoggerName, Level.Info,
                $"Checking direct transition from {fromState.Id} to {toState.Id}; {(result.IsTrue ? "can" : "cannot")} transite");

            return result;
        }

        private TransitionCheckResult CanTransition(ApplicationState fromState, ApplicationState toState, bool isActiveViewBusy)
        {
            var checkResult = this.CanTransiteBasic(fromState, toState, isActiveViewBusy);

            // From a pop-up, when the current state offers nothing, the states on the pop-up stack
            // are tried from the most recently pushed down, and the first result that is available
            // or executable wins.
            if (this.IsCurrentStatePopup && !checkResult.IsAvailable && !checkResult.CanExecute)
            {
                foreach (var stateId in this.PopupStack)
                {
                    var parentState = this.StateIndex[stateId];

                    var newResult = this.CanTransiteBasic(parentState, toState, isActiveViewBusy);
                    if (newResult.IsAvailable || newResult.CanExecute)
                    {
                        checkResult = newResult;
                        break;
                    }
                }
            }

            this.Log().LogMessage(LoggerName, Level.Info,
                $"Checking indirect transition from {fromState.Id} to {toState.Id}; {(checkResult.IsTrue ? "can" : "cannot")} transite");

            return checkResult;
        }

        private TransitionCheckResult CanTransiteBasic(
            ApplicationState fromState,
            ApplicationState toState,
            bool isActiveViewBusy)
        {
            var result = new TransitionCheckResult();

            var transitionFound = false;
            // Of several transitions to the same target, the first whose check is fully true is
            // used; when none passes, the last one checked decides.
            foreach (var transition in fromState.Transitions.Where(transition => transition.TargetStateId == toState.Id))
            {
                transitionFound = true;

                result = this.CheckTransition(transition);

                if (result.IsTrue)
                {
                    break;
                }
            }

            if (transitionFound)
            {
                // Inside one top-level tree, a busy view on the current non-pop-up state can still
                // offer the command but not let it run.
                if (ApplicationStateMachineEngineCore.HaveCommonParent(fromState, toState) && this.CurrentStateId == fromState.Id && !this.IsCurrentStatePopup)
                {
                    result.CanExecute &= !isActiveViewBusy;
                }

                return result;
            }

            // Without a transition but within the same tree, the target's own availability and
            // state guards decide, so related states stay reachable without declared transitions.
            if (ApplicationStateMachineEngineCore.HaveCommonParent(fromState, toState))
            {
                result.IsAvailable = this.CheckAvailableGuards(toState);
                result.CanExecute = result.IsAvailable && this.CheckStateGuards(toState);
            }

            // Whatever was decided above, a busy active view stops execution from the current
            // state.
            if (fromState.Id == this.CurrentStateId && isActiveViewBusy)
            {
                result.CanExecute = false;
            }

            return result;
        }

        private TransitionCheckResult CheckTrigger(ApplicationState fromState, ApplicationState toState, bool requestedByTrigger)
        {
            var result = new TransitionCheckResult();

            // When no explicit transition leads to the target, every request is accepted; this
            // covers implicit and default-substate entries.
            var existingTrasitions = fromState.ExplicitTransitions.Where(transition => transition.TargetStateId == toState.Id).ToArray();
            if (existingTrasitions.Length == 0)
            {
                result.IsAvailable = true;
                result.CanExecute = true;
                return result;
            }

            var found = false;
            foreach (var transition in existingTrasitions)
            {
                // A declared transition counts only when its trigger-ness matches the request. For
                // example, if A→B exists only with trigger "t", RequestEnterState(B) is refused,
                // while RequestTrigger("t") passes.
                var triggered = 
                    !(string.IsNullOrWhiteSpace(transition.TriggerId) || string.IsNullOrEmpty(transition.TriggerId));
                found |= (triggered == requestedByTrigger);
            }

            result.IsAvailable = found;
            result.CanExecute = found;

            if (!result.IsTrue)
            {
                this.Log().Warn(
                    $"Attempt to make illegal triggered transition from {fromState} to {toState}; transition was not requested by trigger; do nothing");
            }

            return result;
        }

        private void EnterInitialState()
        {
            // This guards Start against a definition that parsed without an initial state.
            if (this.InitialState == null)
            {
                this.EnterFaultedStatus("Can not enter initial state since it is not defined in the state machine definition");
                return;
            }

            // Running is set before the auto transition, because RequestEnterStateImpl refuses
            // every request while the machine is not running.
            this.CurrentStateId = this.InitialState.Id;
            this.Status = StateMachineStatus.Running;

            this.ExecuteNavigationFlow(this.InitialState.NavigationFlow);
            this.ExecuteCommands(this.InitialState.OnEnterCommands);

            // Only the initial state's own navigation flow and OnEnter commands run here, not
            // those of its ancestors; the counter starts at 0.
            this.ExecuteAutoTransition(0);

            this.UpdateCommands();
        }

        private void UpdateCommands(string conditionId = null)
        {
            // Outside Running, every command, including To_PreviousState, is made non-executable,
            // and no guards are evaluated.
            if (this.Status != StateMachineStatus.Running)
            {
                foreach (var transitionCommand in this.TransitionCommands)
                {
                    transitionCommand.Executable = false;
                }
            }
            else
            {
                var currentState = this.StateIndex[this.CurrentStateId];

                var isActiveViewBusy = this.IsActiveViewBusy();

                // Without a condition, each state's command is recomputed from the current state,
                // which costs one CanTransition check per state.
                if (string.IsNullOrEmpty(conditionId))
                {
                    foreach (var stateItem in this.StateIndex)
                    {
                        this.SetCommandGuards(currentState, isActiveViewBusy, stateItem.Value);
                    }
                }
                else
                {
                    // A condition matches when it equals a state's or transition's guard string or
                    // appears in it as one of several combined guards.
                    if (this.CheckForCondition(conditionId, currentState.GuardIds, currentState.AvailableGuardIds))
                    {
                        this.SetCommandGuards(currentState, isActiveViewBusy, currentState);
                    }

                    var availableTransitions = currentState.Transitions.Where(t =>
                            !string.IsNullOrEmpty(t.TargetStateId) && CheckForCondition(conditionId, t.GuardIds, t.AvailableGuardIds));

                    foreach (var t in availableTransitions)
                    {
                        this.SetCommandGuards(currentState, isActiveViewBusy, this.StateIndex[t.TargetStateId]);
                    }
                }

                // To_PreviousState is offered only in a pop-up state and can run only while the
                // active view is not busy.
                this.LeavePopupStateCommand.SetGuards(this.IsCurrentStatePopup, !isActiveViewBusy);
            }
        }

        private void UpdateCurrentStateCommands()
        {
            if (this.Status != StateMachineStatus.Running)
            {
                foreach (var cmd in this.TransitionCommands)
                {
                    cmd.Executable = false;
                }
            }
            else
            {
                // After each completed transition, this narrower refresh replaces UpdateCommands'
                // pass over all states.
                var currentState = this.StateIndex[this.CurrentStateId];

                var isActiveViewBusy = this.IsActiveViewBusy();

                // Update guards defined for outgoing transitions from current sub-states
                this.UpdateStateCommandsInCurrentStateTree(currentState, isActiveViewBusy);

                // Update guards defined for outgoing transitions from parent state
                var parentState = currentState.ParentState;
                if (parentState != null)
                {
                    var availableTransitions = parentState.ExplicitTransitions.Where(t =>
                            !string.IsNullOrEmpty(t.TargetStateId));

                    foreach (var t in availableTransitions)
                    {
                        this.SetCommandGuards(currentState, isActiveViewBusy, this.StateIndex[t.TargetStateId]);
                    }
                }

                this.LeavePopupStateCommand.SetGuards(this.IsCurrentStatePopup, !isActiveViewBusy);
            }
        }

        private void UpdateStateCommandsInCurrentStateTree(
            ApplicationState currentState,
            bool isActiveViewBusy)
        {
            var traverse = new ApplicationStatesTraverse();

            // The refresh covers the whole tree under the current state's topmost ancestor, not
            // only the current state's own substates.
            var topMostParentState = traverse.GetTopMostParentState(currentState, this.Log());

            this.UpdateCurrentStateCommandsForAllSubstates(currentState, topMostParentState, isActiveViewBusy);
        }

        private void UpdateCurrentStateCommandsForAllSubstates(
            ApplicationState currentState,
            ApplicationState startState,
            bool isActiveViewBusy)
        {
            var traverse = new ApplicationStatesTraverse();

            var allSubstates = traverse.GetAllSubStates(startState, this.Log());

            foreach (var targetState in allSubstates.entries)
            {
                this.UpdateCurrentStateCommandsForTargetSubState(targetState, currentState, isActiveViewBusy);
            }
        }

        private void UpdateCurrentStateCommandsForTargetSubState(
            ApplicationState targetState,
            ApplicationState currentState,
            bool isActiveViewBusy)
        {
            // The target commands of each substate's explicit transitions are computed from that
            // substate, not from the current state.
            var availableTransitions = targetState.ExplicitTransitions.Where(t => !string.IsNullOrEmpty(t.TargetStateId));

            foreach (var t in availableTransitions)
            {
                this.SetCommandGuards(targetState, isActiveViewBusy, this.StateIndex[t.TargetStateId]);
            }

            // Then the substate's own command is computed from the current state, so a later call
            // for the same command replaces the value set above.
            this.SetCommandGuards(currentState, isActiveViewBusy, targetState);
        }

        private void SetCommandGuards(ApplicationState currentState, bool isActiveViewBusy, ApplicationState applicationState)
        {
            // The index lookup throws if a state has no registered command;
            // RegisterTransitionCommands creates one for every state in the index.
            var command = this.transitionCommandsIndex[applicationState.Id];

            var checkResult = this.CanTransition(currentState, applicationState, isActiveViewBusy);

            command.SetGuards(checkResult.IsAvailable, checkResult.CanExecute);
        }

        private bool IsActiveViewBusy()
        {
            var isBusy = false;
            try
            {
                // Any failure of the view controller is wrapped, so OnException can tell it apart
                // from the engine's own errors and leave the status as it is.
                isBusy = this.ViewController != null && this.ViewController.IsActiveViewBusy();
            }
            catch (Exception e)
            {
                throw new StateMachineEngineExternalException("Failed to check if the active view busy", e);
            }
            return isBusy;
        }

        private void ExecuteAutoTransition(int counter)
        {
            // After Stop the current id is empty, so there is nothing to follow.
            if (string.IsNullOrEmpty(this.CurrentStateId))
            {
                return;
            }

            // Transitions are checked in list order, explicit ones first, and only the first
            // passing auto transition is taken.
            foreach (var transition in this.StateIndex[this.CurrentStateId].Transitions)
            {
                if (transition.IsAuto && this.CheckTransition(transition).IsTrue)
                {
                    if (transition.ToPreviousState)
                    {
                        this.Log().Debug("Executing auto-transition from " + this.CurrentStateId + " to previous state");
                        this.RequestLeavePopupStateImpl(false, transition.CommandId);
                    }
                    else
                    {
                        this.Log().Debug("Executing auto-transition from " + this.CurrentStateId + " to " + transition.TargetStateId);
                        this.RequestEnterStateImpl(transition.TargetStateId, false, counter, false, transition.CommandId);
                    }
                    break;
                }
            }
        }

        private TransitionCheckResult CheckTransition(TransitionDefinition transition)
        {
            var result = new TransitionCheckResult();

            // A return to the previous state is always available, and only its own guards decide
            // whether it runs.
            if (transition.ToPreviousState)
            {
                result.IsAvailable = true;
                result.CanExecute = this.guardEvaluator.EvaluateGuards(transition.GuardIds, this.GetFullPath());
            }
            else
            {
                // A normal transition is available when the target's availability guards pass, and
                // it can run only if the transition's guards and the target's state guards pass as
                // well, all evaluated against the current state's path.
                var targetState = this.StateIndex[transition.TargetStateId];

                result.IsAvailable = this.CheckAvailableGuards(targetState);
                result.CanExecute = result.IsAvailable && this.guardEvaluator.EvaluateGuards(transition.GuardIds, this.GetFullPath()) && this.CheckStateGuards(targetState);
            }

            return result;
        }

        private void RegisterTransitionCommands()
        {
            foreach (var stateItem in this.StateIndex)
            {
                // Every state gets a command whose id is "To_" followed by the state id, so a
                // state id that repeats a command already in the catalog depends on how
                // RegisterCommand handles it.
                var cmdId = "To_" + stateItem.Value.Id;
                var transitionCommand = new StateTransitionCommand
                {
                    StateMachine = this.ParentEngine,
                    Id = cmdId,
                    TargetStateId = stateItem.Value.Id,
                    TargetStateFullName = stateItem.Value.ToString()
                };

                this.commandCatalog.RegisterCommand(transitionCommand);
                this.TransitionCommands.Add(transitionCommand);
                this.transitionCommandsIndex.Add(stateItem.Value.Id, transitionCommand);
            }

            // This single shared command returns from a pop-up; it has no target id and is not in
            // transitionCommandsIndex.
            this.LeavePopupStateCommand = new StateTransitionCommand
            {
                StateMachine = this.ParentEngine,
                Id = "To_PreviousState",
                IsLeavePopup = true
            };
            this.commandCatalog.RegisterCommand(this.LeavePopupStateCommand);
            this.TransitionCommands.Add(this.LeavePopupStateCommand);
        }

        private void RequestEnterStateImpl(string targetStateId, bool isLeavePopup, int counter, bool requestedByTrigger, string transitionCommand)
        {

            this.Log().Debug("Request enter state from " + this.CurrentStateId + " to " + targetStateId);

            if (this.Status != StateMachineStatus.Running)
            {
                this.Log()
                        .Warn($"Cannot enter state {targetStateId} since state machine is {this.Status}");

                return;
            }

            if (!this.StateIndex.ContainsKey(targetStateId))
            {
                this.Log().Warn("Cannot enter state " + targetStateId + " since it is unknown");
                return;
            }

            // A request for the current state changes nothing and runs no commands.
            if (targetStateId == this.CurrentStateId)
            {
                this.Log().Warn("State machine is already in " + targetStateId);
                return;
            }

            var currentState = this.StateIndex[this.CurrentStateId];

            // The check happens before any state change, so the request that exceeds the limit
            // runs none of its commands.
            ThrowIfExceedsMaximumRecursionLevel(counter);


            // A decision transition from the current state to the target, whose guards pass,
            // redirects the request to the decision state.
            var decisionTransition = currentState.Transitions.FirstOrDefault(
                t => t.TargetStateId == targetStateId && !string.IsNullOrEmpty(t.DecisionStateId) && CheckTransition(t).IsTrue);

            if (decisionTransition != null)
            {
                // The decision state's toOriginalTargetState transitions are rewritten to point at
                // the requested target. For example, a request A→C via decision D makes D's return
                // transitions lead to C, and then D is entered.
                if (decisionTransition.DecisionStateId != currentState.Id)
                {
                    var decisionTransitions = this.StateIndex[decisionTransition.DecisionStateId].Transitions.Where(t => t.ToOriginalTargetState);

                    foreach (var t in decisionTransitions)
                    {
                        t.TargetStateId = targetStateId;
                    }

                    targetStateId = decisionTransition.DecisionStateId;
                    this.Log().Debug("Decision state detected; it is " + targetStateId);
                }
            }

            var targetState = this.StateIndex[targetStateId];

            
            // A request for an ancestor of the current state. From a pop-up with a non-empty
            // stack, the request is ignored, and the current state stays the same.
            if (targetState.IsParentFor(currentState))
            {
                if (this.StateIndex[this.currentStateId].IsPopupState && PopupStack.Count > 0)
                {
                    this.Log().Debug("Request to enter parent state " + targetStateId + " from pop-up state ignored");
                    return;
                }
                else
                {
                    // Entering an ancestor goes on only when it has a default substate that is
                    // neither the current state nor one of its ancestors. For example, from P/A
                    // with default B, a request for P leaves A and then enters B.
                    var defaultSubstate = targetState.Substates.FirstOrDefault(s => s.IsDefault);
                    if (defaultSubstate == null || defaultSubstate.Id == currentState.Id || defaultSubstate.IsParentFor(currentState))
                    {
                        return;
                    }
                }
            }

            EnterState(targetStateId, isLeavePopup, counter, currentState, targetState, requestedByTrigger, transitionCommand);
        }

        private void EnterState(string targetStateId, bool isLeavePopup, int counter, ApplicationState currentState, ApplicationState targetState, bool requestedByTrigger, string transitionCommand)
        {
            // The busy flag is read once, before any command runs, and the same value is used for
            // the direct transition check.
            var isActiveViewBusy = this.IsActiveViewBusy();

            // The paths are computed from the state before the move, so OnLeave and OnEnter lists
            // match the exact states being crossed.
            this.FindPath(currentState, targetState, out var statesToLeave, out var statesToEnter);

            // The current state's view is blocked while the transition is decided, and then either
            // unblocked at the end on refusal or replaced when the target's view is activated.
            this.BlockView(currentState, statesToEnter);

            // OnEnterRequested commands run before any checks, so they run even when the
            // transition is later refused.
            foreach (var state in statesToEnter)
            {
                this.ExecuteCommands(this.StateIndex[state].OnEnterRequestedCommands);
            }

            //isLeavePopup comes from the command or auto transition.
            if ((this.CanTransitionDirectly(currentState, targetState, isActiveViewBusy).IsTrue | isLeavePopup)
                && this.CanLeaveCurrentState(statesToEnter, targetState.ShouldConfirmClosing))
            {
                // This is reached only when the direct check passed or the request is a pop-up
                // return, and CanLeaveCurrentState agreed. The single | evaluates the direct
                // check, and its log entry, even for pop-up returns.
                if (this.CheckTrigger(currentState, targetState, requestedByTrigger).IsTrue)
                {
                    if (isLeavePopup)
                    {
                        this.Log().Debug(
                            "However " + currentState.Id + " is a pop-up state; can transite");
                    }

                    //Waits for pending actions only if from current state leavaing to another requires View to closed.
                    this.WaitForPendingActions(currentState, targetState);

                    this.Log().Debug("Enter " + targetStateId + " state");

                    // statesToLeave runs from innermost outwards, and the commands still see the
                    // old path, because CurrentStateId has not changed yet.
                    foreach (var state in statesToLeave)
                    {
                        var eventList = this.StateIndex[state].OnLeaveCommands;
                        this.ExecuteCommands(eventList);
                    }

                    if (!string.IsNullOrEmpty(transitionCommand))
                    {
                        // The transition's own command runs between leaving and entering, with the
                        // source state's path.
                        this.ExecuteCommand(transitionCommand, this.GetCurrentStateFullPath());
                    }

                    // The pop-up stack must be updated before CurrentStateId changes, because
                    // EnterPopup reads the old current state.
                    this.EnterPopup(targetStateId, isLeavePopup);

                    this.CurrentStateId = targetStateId;

                    this.ActivateAndUnblockView(targetState, statesToEnter);

                    // statesToEnter runs from outermost inwards, so a parent's navigation flow and
                    // OnEnter commands run before its child's, with the new path.
                    foreach (var state in statesToEnter)
                    {
                        var flow = this.StateIndex[state].NavigationFlow;
                        this.ExecuteNavigationFlow(flow);

                        var eventList = this.StateIndex[state].OnEnterCommands;
                        this.ExecuteCommands(eventList);
                    }

                    // A Final state stops the machine, and the following command refresh then
                    // disables every command.
                    if (targetState.StateType == ApplicationStateType.Final)
                    {
                        this.Status = StateMachineStatus.Stopped;
                    }

                    this.UpdateCurrentStateCommands();

                    // A default substate takes priority over auto transitions; both continue with
                    // the counter increased by one toward the recursion limit.
                    var defaultState = targetState.Substates.FirstOrDefault(s => s.IsDefault);
                    if (defaultState != null)
                    {
                        this.Log().Debug("Executing default transition from " + this.CurrentStateId + " to " + defaultState.Id);
                        this.RequestEnterStateImpl(defaultState.Id, isLeavePopup, counter + 1, false, null);
                    }
                    else
                    {
                        this.ExecuteAutoTransition(counter + 1);
                    }
                    return;
                }
            }

            // A refused transition releases the view blocked above and leaves the state, stack and
            // commands as they were.
            this.UnblockView(currentState, statesToEnter);
        }

        private void EnterPopup(string targetStateId, bool isLeavePopup)
        {
            // Entering a pop-up normally pushes the state it was opened from, which becomes the
            // return point. For example, N→P1 pushes N, and P1→P2 pushes P1.
            if (this.StateIndex[targetStateId].IsPopupState && !isLeavePopup)
            {
                this.PopupStack.Push(this.currentStateId);
                return;
            }

            // Leaving a pop-up for another pop-up pops one level: the return from P2 to P1 leaves
            // [N]. Leaving it for a normal state clears the whole stack.
            if (this.StateIndex[this.currentStateId].IsPopupState && this.PopupStack.Count > 0)
            {
                if (this.StateIndex[targetStateId].IsPopupState)
                {
                    this.PopupStack.Pop();
                }
                else
                {
                    this.PopupStack.Clear();
                }
            }
        }

        private void RequestLeavePopupStateImpl(bool requestedByTrigger, string transitionCommandId)
        {
            try
            {
                // The pop-up check comes first, because IsCurrentStatePopup is false whenever the
                // machine is not running.
                if (!this.IsCurrentStatePopup)
                {
                    this.Log().Warn(
                        "Request leave pop-up state but current state " + this.CurrentStateId + " is not a pop-up state; do nothing");
                    return;
                }

                // An empty stack in a pop-up state is treated as an error and reported through
                // OnException.
                if (this.PopupStack.Count == 0)
                {
                    throw new InvalidOperationException(
                        "Current state " + this.CurrentStateId + " is a pop-up state but the pop-up stack is empty");
                }

                // Peek leaves the entry on the stack. EnterPopup removes it once the return
                // succeeds.
                var parentStateId = this.PopupStack.Peek();

                if (this.Status != StateMachineStatus.Running)
                {
                    this.Log()
                        .Warn(
                        $"Can not leave pop-up state {parentStateId} since state machine is {this.Status}");
                    return;
                }

                this.RequestEnterStateImpl(parentStateId, true, 0, requestedByTrigger, transitionCommandId);
            }
            catch (Exception ex)
                when (IsKnownException(ex))
            {
                this.OnException("Leave pop-up state failed", ex);
            }
        }

        private void ThrowIfExceedsMaximumRecursionLevel(int counter)
        {
            // A definition whose default or auto transitions keep chaining, for example A auto→B
            // auto→A, reaches 501 hops and throws; the public entry point then logs it and sets
            // Faulted.
            if (counter > MaxRecursionLevel)
            {
                this.Log()
                    .Error("It seems state machine definition has an endless loop. Please verify the definition");
                throw new InvalidOperationException(string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Maximum recursion level {0} exceeded. Change the state machine definition to avoid loops",
                    MaxRecursionLevel));
            }
        }

        private void ExecuteNavigationFlow(NavigationFlow flow)
        {
            if (flow == null || flow.NavigationActions == null || flow.NavigationActions.Count == 0)
            {
                return;
            }

            this.Log().Debug("Navigation flow detected; executing");

            // The controller is resolved from the Lazy only here, after empty or missing flows
            // have already returned.
            var navigationFlow = flow.NavigationActions.Select(x => new NavigationFlowAction { ActionName = x.Action, GuardId = x.Guard }).ToArray();

            this.navigationFlowController.Value.Execute(navigationFlow);

            this.Log().Debug("Navigation flow executed");
        }

        private string[] GetCurrentStateFullPath()
        {
            string[] userFlow = null;
            if (this.StateIndex.ContainsKey(this.CurrentStateId))
            {
                userFlow = this.StateIndex[this.CurrentStateId].FullPath.ToArray();
            }
            return userFlow;
        }

        private void ExecuteCommands(IEnumerable<string> commandIds)
        {
            if (commandIds == null)
            {
                //nothing to do
                return;
            }

            // The path is read once, so every command in the list sees the same state even if one
            // of them changes the machine.
            var fullPath = this.GetCurrentStateFullPath();
            foreach (var cmdId in commandIds)
            {
                this.ExecuteCommand(cmdId, fullPath);
            }
        }

        private void ExecuteCommand(string cmdId, string[] fullPath)
        {
            // Missing commands are only warned about, and commands whose CanExecute is false are
            // skipped, but an exception from a command is wrapped so that OnException keeps the
            // status as it is.
            if (this.commandCatalog.TryGetCommand(cmdId, out var cmd))
            {
                try
                {
                    if (cmd.CanExecute(fullPath))
                    {
                        cmd.Execute(fullPath);
                    }
                    else
                    {
                        this.Log().Info("Cannot execute command: '" + cmdId + "'");
                    }
                }
                catch (Exception e)
                {
                    throw new StateMachineEngineExternalException("Failed to call the commands", e);
                }
            }
            else
            {
                this.Log().Warn("Command '" + cmdId + "' not found");
            }
        }

        private void FindPath(ApplicationState currentState, ApplicationState targetState, out string[] statesToLeave, out string[] statesToEnter)
        {
            // The longest prefix on which both paths agree gives the innermost shared state. When
            // the states are in different top-level trees, the result is null and the whole paths
            // are used.
            var commonParendIfAny = this.FindCommonParent(currentState, targetState);

            var buffer = new LinkedList<string>();
            var commonParentIfAny = commonParendIfAny == null ? string.Empty : commonParendIfAny.Id;
            
            buffer.Clear();
            // Walks the current path from its end back to the shared ancestor: from A/B/C to A/D
            // this gives [C, B], and to A/B it gives [C].
            for (var i = currentState.FullPath.Count - 1; i >= 0; i--)
            {
                var state = currentState.FullPath[i];
                if (state == commonParentIfAny)
                {
                    break;
                }
                buffer.AddLast(state);
            }

            statesToLeave = buffer.ToArray();

            buffer.Clear();

            // AddFirst turns the backward walk into top-down order: from A/B/C to A/D/E this gives
            // [D, E], and to the ancestor A/B it gives an empty array.
            for (var i = targetState.FullPath.Count - 1; i >= 0; i--)
            {
                var state = targetState.FullPath[i];
                if (state == commonParentIfAny)
                {
                    break;
                }
                buffer.AddFirst(state);
            }

            statesToEnter = buffer.ToArray();
        }

        private void UnblockView(ApplicationState targetState, string[] statesToEnter)
        {
            if (targetState == null)
            {
                throw new ArgumentNullException(nameof(targetState));
            }

            //If targetState doesn't have a view  
            var viewName = targetState.ViewName;
            if (string.IsNullOrEmpty(viewName))
            {
                return;
            }

            this.Log().LogMessage(LoggerName, Level.Info, $"Request to unblock {viewName} view");

            // With no view controller, nothing is unblocked, although the request is still logged.
            this.ViewController?.UnblockView(viewName, statesToEnter);
        }

        private void BlockView(ApplicationState targetState, string[] statesToEnter)
        {
            //If targetState doesn't have a view  
            if (string.IsNullOrEmpty(targetState.ViewName))
            {
                return;
            }

            if (this.ViewController == null)
            {
                return;
            }

            this.Log().LogMessage(LoggerName, Level.Info, $"Request to block {targetState.ViewName} view");
            // The blocking call is timed by a performance sensor named after the view.
            using (this.Log().CreatePerformanceSensor(SensorName, targetState.ViewName))
            {
                this.ViewController.BlockView(targetState.ViewName,
                    statesToEnter);
            }
        }

        private void ActivateAndUnblockView(ApplicationState targetState, string[] statesToEnter)
        {
            if (string.IsNullOrEmpty(targetState.ViewName))
            {
                return;
            }

            if (this.ViewController == null)
            {
                return;
            }

            this.Log().LogMessage(LoggerName, Level.Info, $"Request to activate and unblock {targetState.ViewName} view");
            using (this.Log().CreatePerformanceSensor(SensorName, targetState.ViewName))
            {
                // The view is activated with the target's path and then unblocked for the states
                // that were entered.
                var fullPath = targetState.FullPath.ToArray();
                this.ViewController.ActivateView(targetState.ViewName, fullPath);
                this.ViewController.UnblockView(targetState.ViewName, statesToEnter);
            }
        }

        private void OnException(string context, Exception ex)
        {
            this.Log()
                .Error(context, ex);

            // The flag turns off RefreshStateMachine until OnApplicationStatusChanged reports a
            // status other than Faulted.
            this.isApplicationOk = false;

            this.statusController.ChangeToFaulted(ex);

            // Wrapped failures from commands or the view controller fault the application, but
            // they leave the engine's own status as it was.
            if (!(ex is StateMachineEngineExternalException))
            {
                this.Status = StateMachineStatus.Faulted;
            }
        }

        private void EnterFaultedStatus(string errorMessage)
        {
            this.Log().Error(errorMessage);
            // The message is wrapped in a plain Exception so the status controller receives an
            // exception like the one OnException passes.
            this.statusController.ChangeToFaulted(new Exception(errorMessage));
            this.Status = StateMachineStatus.Faulted;
        }

        private static bool HaveCommonParent(ApplicationState state1, ApplicationState state2)
        {
            var haveParent = false;

            var minCount = System.Math.Min(state1.FullPath.Count, state2.FullPath.Count);
            // The update clause sets the flag and then moves on, so the loop ends after the first
            // index whose ids match. Because ids are unique, a match anywhere implies the same
            // top-level ancestor.
            for (int i = 0; !haveParent && i < minCount; haveParent = state1.FullPath[i] == state2.FullPath[i], i++)
            {
                ;
            }

            return haveParent;
        }

        private ApplicationState FindCommonParent(ApplicationState state1, ApplicationState state2)
        {
            ApplicationState parent = null;

            var minCount = System.Math.Min(state1.FullPath.Count, state2.FullPath.Count);
            // Keeps the deepest state on the shared prefix: A/B/C and A/B/D give B, and the result
            // is null when the first ids differ.
            for (var i = 0; i < minCount && state1.FullPath[i] == state2.FullPath[i]; ++i)
            {
                parent = this.StateIndex[state1.FullPath[i]];
            }

            return parent;
        }

        private static string Parse(XElement element, string attrName, string defaultValue = "")
        {
            var attr = element.Attribute(attrName);
            return attr == null ? defaultValue : attr.Value;
        }

        private static TEnumType ParseEnum<TEnumType>(XElement element, string attrName, TEnumType defaultValue)
        {
            var attr = element.Attribute(attrName);
            // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name.
            return attr == null ? defaultValue : (TEnumType)Enum.Parse(typeof(TEnumType), attr.Value);
        }

        private static bool Parse(XElement element, string attrName, bool defaultValue)
        {
            var attr = element.Attribute(attrName);
            if (attr == null)
            {
                return defaultValue;
            }

            // XmlConvert accepts "true", "false", "1" and "0". Its FormatException falls back to
            // bool.Parse, which also accepts "True" or "FALSE"; any other value throws from
            // bool.Parse.
            try
            {
                return XmlConvert.ToBoolean(attr.Value);
            }
            catch (FormatException)
            {
                return bool.Parse(attr.Value);
            }
        }

        private bool CheckStateGuards(ApplicationState state)
        {
            if (state == null)
            {
                return true;
            }

            // A null state passes without checks; otherwise the state's guard string is evaluated
            // against the current state's path.
            var isPassing = this.guardEvaluator.EvaluateGuards(state.GuardIds, this.GetFullPath());
            return isPassing;
        }

        private bool CheckAvailableGuards(ApplicationState state)
        {
            if (state == null)
            {
                return true;
            }

            var isPassing = this.guardEvaluator.EvaluateGuards(state.AvailableGuardIds, this.GetFullPath());
            return isPassing;
        }

        private static bool IsKnownException(Exception ex)
        {
            // Only these types are handled by the public entry points; other exception types
            // thrown there propagate to their callers.
            return ex is InvalidOperationException ||
                    ex is XmlException ||
                    ex is ArgumentNullException;
        }

        private void WaitForPendingActions(ApplicationState currentState, ApplicationState targetState)
        {
            // This waits only when leaving a state that has a view, and never when the target is
            // an Initial state.
            if (currentState.HasView && targetState.StateType != ApplicationStateType.Initial)
            {
                var command = this.commandCatalog.GetCommand("WaitForPendingActionsInActionQueue");
                command.Execute(null);
            }
        }

        private string[] GetFullPath()
        {
            string[] fullPath = null;

            // The path is null when no state is current, for example after Stop.
            if (this.StateIndex.ContainsKey(this.CurrentStateId))
            {
                fullPath = this.StateIndex[this.CurrentStateId].FullPath.ToArray();
            }

            return fullPath;
        }

        private bool HasEventTrigger(string eventType)
        {
            if (this.triggerList.Contains(eventType))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Cleared by the first successful RefreshStateMachine, so CanExecuteChanged is forced on
        /// all commands only once per instance.
        /// </summary>
        private bool firstRefresh = true;

        private bool CheckForCondition(string conditionToCheck, string guardIds, string availableGuardIds)
        {
            // The guard evaluator decides whether the condition is one part of a combined guard
            // expression; an exact match on either guard string also counts.
            return (guardIds == conditionToCheck || this.guardEvaluator.CheckForMultipleGuardCondition(guardIds, conditionToCheck) || availableGuardIds == conditionToCheck || this.guardEvaluator.CheckForMultipleGuardCondition(availableGuardIds, conditionToCheck));
        }

        public void OnApplicationStatusChanged(ApplicationStatus appStatus)
        {
            // Only the Faulted application status turns the flag off; any other status turns it
            // back on, re-enabling refreshes but leaving the engine's own status unchanged.
            this.isApplicationOk = appStatus != ApplicationStatus.Faulted;
        }
    }
}
