using System.Xml.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache;
using Galmeria.Phoenix.Application.StateMachineEngine;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using DryIoc;
using Galmeria.Phoenix.Application.BusinessTierFacade.Conditions.Common;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator and log files with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class FacadeTests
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
    /// Polls every 20 ms for up to 10 seconds and returns quietly on timeout, so a condition that
    /// never holds shows up as a failed assertion after the call.
    /// </summary>
    private static void WaitFor(Func<bool> condition)
    {
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!condition() && DateTime.UtcNow < until)
        {
            Thread.Sleep(20);
        }
    }

    private static Logging<T> Log<T>() => new(new Lazy<ISensorLogging>(() => new SensorLogging()));

    private static EventAggregatorWrapper NewEventAggregator() => new(new Lazy<Prism.Events.IEventAggregator>(() => new Prism.Events.EventAggregator()));

    /// <summary>
    /// Start moves into ClientStep on its own. ClientStep's Transition has no auto flag, so the
    /// machine stays there and End and its view are never reached. The flow's actions run in order:
    /// first the wait for the queue, then the guarded close.
    /// </summary>
    private const string Workflow = @"
<StateMachine>
  <StateDeclaration>
    <State id=""Start"" type=""Initial"">
      <Transition targetState=""ClientStep"" auto=""true"" />
    </State>
    <State id=""ClientStep"">
      <NavigationFlow>
        <Execute action=""WaitForPendingActionsInActionQueue"" />
        <Execute action=""CloseDefaultRegionView"" guard=""NoahDataLoaded"" />
      </NavigationFlow>
      <Transition targetState=""End"" />
    </State>
    <State id=""End"" type=""Final"" shouldConfirmClosing=""false"" />
  </StateDeclaration>
  <ViewMapping>
    <State id=""ClientStep"" view=""ClientView"" />
    <State id=""End"" view=""EndView"" />
  </ViewMapping>
</StateMachine>";

    [Fact]
    public void EnteringAStepRunsItsNavigationFlowThroughTheFacadeAfterTheSessionsPendingActions()
    {
        // The previous context is saved and put back in finally, so later tests on this thread
        // keep theirs. While the test runs, anything posted to the current context goes to the
        // thread pool.
        var previousContext = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        try
        {
            var eventAggregator = NewEventAggregator();
            var statusController = new ApplicationStatusController(eventAggregator);
            var actionQueue = new ActionQueue(new AsyncCausalityTracer(), Log<ActionQueue>());
            var fittingContext = new FittingContextController(eventAggregator);
            // The session id must be the key the work is queued under below, because the
            // pending-actions command waits for the current context's session.
            fittingContext.SetNewContext(new FittingContext(new OfficeConnectionKey { ConnectionData = "standalone", ModuleId = 1 }, null, "session-1"));
            // The program's view controller (172) over the view factories the modules register (here for the flow's views).
            var viewFactories = new Galmeria.Phoenix.CommonUI.ViewFactoryCatalog();
            foreach (var viewName in new[] { "ClientView", "EndView" })
            {
                viewFactories.Add(viewName, new Galmeria.Phoenix.CommonUI.ViewFactory((name, state, locale) => new PageStandIn(), Galmeria.Phoenix.CommonUI.RegionNames.MainRegion));
            }
            var views = new Galmeria.Phoenix.CommonUI.ViewController(viewFactories,
                new Galmeria.Phoenix.CommonUI.PhoenixRegionManager(new Prism.Regions.RegionManager()), eventAggregator);
            var activated = new List<string>();
            var closedRegions = new List<string>();
            // Publisher-thread handlers record each event synchronously, on whichever thread
            // publishes it.
            eventAggregator.Subscribe<Galmeria.Phoenix.CommonUI.AfterNewViewActivated>(e => activated.Add(e.ViewName), EventThread.Publisher);
            eventAggregator.Subscribe<Galmeria.Phoenix.CommonUI.ViewDeactivatedEvent>(e => closedRegions.Add(e.RegionName), EventThread.Publisher);
            var commandCatalog = new CommandCatalog();
            var conditionCatalog = new ConditionCatalog();
            // Registers exactly the two actions the workflow's Execute elements name. The
            // pending-actions command reaches the queue through the executor, for the context's
            // session.
            commandCatalog.RegisterCommand(new ExecutePendingActionsCommand(new PendingActionExecutor(actionQueue), fittingContext));
            commandCatalog.RegisterCommand(new CloseDefaultRegionView(views));
            var navigationFlow = new NavigationFlowController(commandCatalog, conditionCatalog, fittingContext, eventAggregator);

            var sessionWorkDone = false;
            // Null until the flow finishes. It then holds whatever the session work flag was at
            // that moment, so false means the flow finished before the queued work did.
            var sessionWorkDoneWhenFlowFinished = (bool?)null;
            eventAggregator.Subscribe<NotifyNavigationFlowFinishedEvent>(_ => sessionWorkDoneWhenFlowFinished = sessionWorkDone, EventThread.Publisher);
            // The 300 ms sleep makes the work outlast the state machine's start, so a flow that
            // did not wait would record false.
            actionQueue.QueueAction("session-1", () => { Thread.Sleep(300); sessionWorkDone = true; });

            var core = new ApplicationStateMachineEngineCore(commandCatalog, new GuardEvaluator(conditionCatalog), statusController,
                new Lazy<IViewController>(() => views), new Lazy<INavigationFlowController>(() => navigationFlow), Log<ApplicationStateMachineEngineCore>());
            using var stateMachine = new ApplicationStateMachine(core, new TaskQueue(statusController, Log<TaskQueue>()), eventAggregator,
                new Galmeria.Phoenix.CommonUI.ActiveViewBusyNotifier(views, eventAggregator), Log<ApplicationStateMachine>());
            stateMachine.Initialize(XElement.Parse(Workflow));
            stateMachine.Start();
            // Waits for the flow-finished event rather than for the state, because the state
            // changes before the flow's actions have run.
            WaitFor(() => sessionWorkDoneWhenFlowFinished.HasValue);

            Assert.Equal("ClientStep", stateMachine.CurrentStateId);
            Assert.True(sessionWorkDoneWhenFlowFinished);
            // The guard names no registered condition, so its action is skipped.
            Assert.Empty(closedRegions);
            // Only ClientView is activated, which also confirms that End was never entered.
            Assert.Equal(new[] { "ClientView" }, activated);
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }

    /// <summary>A fitting session of the business logic's session storage, open in the program's fitting context.</summary>
    private static void OpenSession(IContainer container, string fittingSessionId, Action<SessionData> data)
    {
        // The write transaction is committed before the fitting context points at the session, so
        // anything reacting to the new context finds the data already stored.
        Assert.True(container.Resolve<ISessionStorage>().TryGetOrCreateSessionForWrite(fittingSessionId, out var create));
        using (create)
        {
            create.Session.SessionId = fittingSessionId;
            data(create.Session);
            create.Commit();
        }
        container.Resolve<IFittingContextController>().SetNewContext(new FittingContext(new OfficeConnectionKey { ConnectionData = "standalone" }, null, fittingSessionId));
    }

    /// <summary>Changes the session in the business logic's storage without telling the application.</summary>
    private static void ChangeSession(IContainer container, string fittingSessionId, Action<SessionData> change)
    {
        // Writes straight to the storage and raises no broker event, so application caches keep
        // their old values.
        using var transaction = container.Resolve<ISessionStorage>().GetSessionForWrite(fittingSessionId);
        change(transaction.Session);
        transaction.Commit();
    }

    [Fact]
    public void BusinessLogicEventsReachTheApplicationThroughTheCacheControllerAndKeepTheCachedProgramCurrent()
    {
        var container = StartComposition.Compose();
        try
        {
            // The application's program manager (the cached layer over 855's) and the broker the business logic reports to.
            var programManager = container.Resolve<IProgramManager>();
            var broker = container.Resolve<IFittingEngineEventBroker>();
            var published = new List<ProgramManagerStateChangedEvent>();
            container.Resolve<IEventAggregator>().Subscribe<ProgramManagerStateChangedEvent>(published.Add, EventThread.Publisher);
            OpenSession(container, "session-1", session =>
            {
                session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData() };
                session.FittingControlState = new FittingControlState { ActiveProgram = ProgramId.P1 };
            });

            // The first read loads the stored ProgramId.P1 and caches it as ProgramSlot.P1.
            Assert.Equal(ProgramSlot.P1, programManager.GetActiveProgram("session-1"));
            // Cached: a change the business logic does not report is not seen.
            ChangeSession(container, "session-1", session => session.FittingControlState.ActiveProgram = ProgramId.P2);
            Assert.Equal(ProgramSlot.P1, programManager.GetActiveProgram("session-1"));

            // The storage now holds P2, but the broker reports P3. The cache takes the reported
            // value without reading storage, and publishes exactly one state-changed event flagged
            // as an active program change.
            broker.ActiveProgramChanged("session-1", ProgramSlot.P3);
            Assert.Equal(ProgramSlot.P3, programManager.GetActiveProgram("session-1"));
            Assert.True(Assert.Single(published).IsActiveProgramChanged);

            // A changed program state empties the session's cache: the program is read from the business logic again.
            broker.ProgramManagerStateChanged("session-1", null);
            // After the state change, the read returns P2 from storage. The cache was emptied
            // rather than updated, since the event carried no program.
            Assert.Equal(ProgramSlot.P2, programManager.GetActiveProgram("session-1"));
            Assert.Equal("session-1", published.Last().FittingSessionId);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    [Fact]
    public void AConditionKeepsItsValueUntilABusinessLogicEventOfItsSessionInvalidatesIt()
    {
        var container = StartComposition.Compose();
        try
        {
            OpenSession(container, "session-1", _ => { });
            // The façade module is initialized after the session is open and before any condition
            // is read.
            container.Resolve<IEnumerable<IPhoenixModule>>().OfType<BusinessTierFacadeModule>().Single().Initialize();
            var catalog = container.Resolve<IConditionCatalog>();
            var broker = container.Resolve<IFittingEngineEventBroker>();

            // This first read happens while the session has no instrument selection, so false is
            // the value the catalog keeps.
            Assert.False(catalog.IsTrue("InstrumentSelected", null));
            ChangeSession(container, "session-1", session => session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData() });

            // Conditions are invalidated off the publishing thread; each invalidation announces itself.
            var refreshes = new List<string>();
            container.Resolve<IEventAggregator>().Subscribe<ApplicationStateTransitionsForConditionRefreshSuggestedEvent>(e => { lock (refreshes) refreshes.Add(e.ConditionId); }, EventThread.Publisher);
            // An event for another session must neither invalidate the condition nor announce a
            // refresh. The 200 ms sleep gives a wrongly triggered invalidation time to show.
            broker.SelectionChanged("session-2", new[] { StrictSide.Left }, null);
            Thread.Sleep(200);
            Assert.False(catalog.IsTrue("InstrumentSelected", null));
            lock (refreshes) Assert.Empty(refreshes);

            broker.SelectionChanged("session-1", new[] { StrictSide.Left }, null);
            // The refresh announcement for InstrumentSelected marks the moment the cached value
            // has been dropped, so the next read sees the stored selection.
            WaitFor(() => { lock (refreshes) return refreshes.Contains("InstrumentSelected"); });

            Assert.True(catalog.IsTrue("InstrumentSelected", null));
        }
        finally
        {
            // Resets the program-wide locator that composing set, so the next test in the
            // collection composes from a clean state.
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
