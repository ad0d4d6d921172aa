/*
 * Runs the application state machine over the standard fitting definition and over an inline
 * nested definition. The first test wires the chain by hand: event aggregator, status controller,
 * command and condition catalogs, a view controller whose factories produce PageStandIn views,
 * then the engine core inside ApplicationStateMachine, and it follows the current state while
 * transitions complete asynchronously. The second test drives the engine core directly, where each
 * request has finished by the time the call returns, and checks that sibling moves do not re-run
 * the parent's enter and leave commands.
 */
using System.Xml.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.StateMachineEngine;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.CommonUI;

namespace Phoenix.Foundation.Tests;

public class StateMachineTests
{
    /// <summary>
    /// A view as the program's WPF views (179/180 pages, registered by their modules) are to the view controller: a named
    /// view without a view model. Stands in for them: the WPF pages cannot be built in this plain net10.0 test.
    /// </summary>
    private sealed class PageStandIn : Galmeria.Phoenix.CommonUI.Core.IView
    {
        public Galmeria.Phoenix.CommonUI.Core.IViewModel ViewModel { get; set; }
        public string Name { get; set; }
        public bool LogicalChildrenHidden { get; set; }
    }

    /// <summary>
    /// Polls every 20 ms for at most 10 seconds and returns silently on timeout, so the asserts
    /// that follow are what fail when the state is never reached.
    /// </summary>
    private static void WaitFor(Func<bool> condition)
    {
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!condition() && DateTime.UtcNow < until)
        {
            Thread.Sleep(20);
        }
    }

    /// <summary>Logging as the program composes it: sensor logging is always there.</summary>
    private static Logging<T> Log<T>() => new(new Lazy<ISensorLogging>(() => new SensorLogging()));

    [Fact]
    public void StandardFittingDefinitionRunsFromClientStepToFittingAndEnd()
    {
        var previousContext = SynchronizationContext.Current;
        // A base SynchronizationContext is installed for this test and the earlier one is restored
        // in finally, so the change does not outlive the test on this thread.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        try
        {
            // One aggregator instance is shared by every component below, which is how view
            // activations reach the subscriber.
            var eventAggregator = new EventAggregatorWrapper(new Lazy<Prism.Events.IEventAggregator>(() => new Prism.Events.EventAggregator()));
            var statusController = new ApplicationStatusController(eventAggregator);
            var commandCatalog = new CommandCatalog();
            // The command the state machine runs when it leaves a view, over the action queue, as the facade (170) registers it.
            commandCatalog.RegisterCommand(new ExecutePendingActionsCommand(new PendingActionExecutor(new ActionQueue(new AsyncCausalityTracer())),
                new FittingContextController(eventAggregator)));
            // The program's view controller (172) over the view factories the modules register (here for the flow's views).
            var viewFactories = new ViewFactoryCatalog();
            foreach (var viewName in new[] { "ClientListView", "InstrumentSelectionView", "BasicFittingView" })
            {
                // Only these three views have factories, and each factory call produces a new
                // PageStandIn in the main region.
                viewFactories.Add(viewName, new ViewFactory((name, state, locale) => new PageStandIn(), RegionNames.MainRegion));
            }
            var views = new ViewController(viewFactories, new PhoenixRegionManager(new Prism.Regions.RegionManager()), eventAggregator);
            var activated = new List<string>();
            // Handled on the publishing thread, so each name is added when its activation is
            // published, in activation order.
            eventAggregator.Subscribe<AfterNewViewActivated>(e => activated.Add(e.ViewName), EventThread.Publisher);
            // The start registers the build's expiry (here a build whose date has not passed); the instrument selection's
            // view model registers whether an instrument is selected.
            var conditions = new ConditionCatalog();
            Galmeria.Phoenix.Application.Bootstrapper.ExpiryDateHandler.RegisterExpiryDateCondition(conditions, DateTime.Today);
            conditions.RegisterCondition("HcpInstrumentSelected", _ => true);
            // The view and flow controllers are passed as Lazy values and are created on first
            // use.
            var core = new ApplicationStateMachineEngineCore(commandCatalog, new GuardEvaluator(conditions), statusController,
                new Lazy<IViewController>(() => views),
                new Lazy<INavigationFlowController>(() => new NavigationFlowController(commandCatalog, conditions, new FittingContextController(eventAggregator), eventAggregator)),
                Log<ApplicationStateMachineEngineCore>());
            using var stateMachine = new ApplicationStateMachine(core, new TaskQueue(statusController, Log<TaskQueue>()), eventAggregator,
                new ActiveViewBusyNotifier(views, eventAggregator), Log<ApplicationStateMachine>());

            var definition = XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData",
                "PlatformConfiguration.ComponentConfiguration.StateMachineEngine.StandardFittingStateMachineDefinition.xml"));
            // Initialize with the definition must come before Start; Start then moves on its own
            // to ClientList, which WaitFor waits for.
            stateMachine.Initialize(definition);
            stateMachine.Start();
            WaitFor(() => stateMachine.CurrentStateId == "ClientList");
            Assert.Equal(StateMachineStatus.Running, stateMachine.Status);
            Assert.Equal("ClientList", stateMachine.CurrentStateId);

            // The requested id is a step, yet the test expects InstrumentSelection to become
            // current, much as the nested test's automatic transition to Fitting settles on First.
            stateMachine.RequestEnterState("InstrumentStep");
            WaitFor(() => stateMachine.CurrentStateId == "InstrumentSelection");
            stateMachine.RequestEnterState("FittingStep");
            WaitFor(() => stateMachine.CurrentStateId == "BasicFitting");
            Assert.Equal("BasicFitting", stateMachine.CurrentStateId);

            stateMachine.RequestEnterState("End");
            WaitFor(() => stateMachine.CurrentStateId == "End");
            // The end shows no view of its own: the last step's view stays.
            Assert.Equal(new[] { "ClientListView", "InstrumentSelectionView", "BasicFittingView" }, activated);
            Assert.Equal("BasicFittingView", views.GetViewInRegion(RegionNames.MainRegion));
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }

    [Fact]
    public void MovingBetweenSiblingsKeepsTheirNestedParentEntered()
    {
        var eventAggregator = new EventAggregatorWrapper(new Lazy<Prism.Events.IEventAggregator>(() => new Prism.Events.EventAggregator()));
        var statusController = new ApplicationStatusController(eventAggregator);
        var commandCatalog = new CommandCatalog();
        // Each command appends its own id when it executes, and its can-execute delegate always
        // returns true.
        var executed = new List<string>();
        foreach (var id in new[] { "EnterTool", "LeaveTool" })
        {
            commandCatalog.RegisterCommand(new PhoenixCommand(_ => executed.Add(id), _ => true) { Id = id });
        }
        var conditions = new ConditionCatalog();
        // An empty view factory catalog is enough here, because no state in the inline definition
        // names a view.
        var views = new ViewController(new ViewFactoryCatalog(), new PhoenixRegionManager(new Prism.Regions.RegionManager()), eventAggregator);
        var core = new ApplicationStateMachineEngineCore(commandCatalog, new GuardEvaluator(conditions), statusController,
            new Lazy<IViewController>(() => views),
            new Lazy<INavigationFlowController>(() => new NavigationFlowController(commandCatalog, conditions, new FittingContextController(eventAggregator), eventAggregator)),
            Log<ApplicationStateMachineEngineCore>());
        // Start's automatic transition enters Fitting, and default="true" picks Tool and then
        // First, which is why First is current right after Start.
        core.Initialize(XElement.Parse(
            """
            <StateMachine>
              <StateDeclaration>
                <State id="Start" type="Initial">
                  <Transition targetState="Fitting" auto="true" />
                </State>
                <State id="Fitting">
                  <State id="Tool" default="true">
                    <OnEnter command="EnterTool" />
                    <OnLeave command="LeaveTool" />
                    <State id="First" default="true" />
                    <State id="Second" />
                  </State>
                </State>
              </StateDeclaration>
            </StateMachine>
            """));
        core.Start();
        Assert.Equal("First", core.CurrentStateId);
        // Start entered Tool and ran EnterTool; clearing the list leaves only commands caused by
        // the sibling move.
        executed.Clear();

        core.RequestEnterState("Second");

        Assert.Equal("Second", core.CurrentStateId);
        // Second shares the parent Tool with First, so neither LeaveTool nor EnterTool runs.
        Assert.Empty(executed);
    }
}
