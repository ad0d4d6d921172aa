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
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.Application.BusinessTierFacade.Conditions.Common;

namespace Phoenix.Application.Tests;

public class FacadeTests
{
    /// <summary>The UI host: records the views the state machine shows and the regions it closes.</summary>
    private sealed class RecordingViewController : IViewController
    {
        public List<string> Activated { get; } = new();
        public List<string> ClosedRegions { get; } = new();
        public IRegionResolver RegionResolver { get; set; }
        public bool CanDeactivateActiveView(string[] statesToEnter) => true;
        public void CloseViewInRegion(string regionName) => ClosedRegions.Add(regionName);
        public string GetViewInRegion(string regionName) => null;
        public bool IsActiveViewBusy() => false;
        public void ActivateView(string viewName) => Activated.Add(viewName);
        public Task ActivateViewAsync(string viewName) { ActivateView(viewName); return Task.CompletedTask; }
        public Task ActivateViewAsync(string viewName, object state) => ActivateViewAsync(viewName);
        public void ActivateView(string viewName, string[] applicationState, object state = null) => ActivateView(viewName);
        public void CloseView(string viewName) { }
        public void Shutdown() { }
        public void ShutdownDispatchers() { }
        public bool IsInActiveViews(string viewName) => Activated.LastOrDefault() == viewName;
        public bool IsInActiveNewUIThreadViewModels(string viewName) => false;
        public bool IsAnyPopupActive() => false;
        public void BlockView(string viewName, string[] statesToEnter) { }
        public void UnblockView(string viewName, string[] statesToEnter) { }
    }

    private sealed class NoBusyWatcher : IActiveViewBusyWatcher
    {
        public void Start() { }
        public void Dispose() { }
    }

    /// <summary>The business-logic program manager behind the cache (no part ships one): counts the calls that reach it.</summary>
    private sealed class ProgramManagerService : IProgramManager
    {
        public int Calls { get; private set; }
        public ProgramSlot GetActiveProgram(string fittingSessionId) { Calls++; return ProgramSlot.Program1; }
        public void SetActiveProgram(string fittingSessionId, ProgramSlot slotId) { }
        public Sideable<InstrumentPrograms> GetCurrentConfiguration(string fittingSessionId) { Calls++; return new Sideable<InstrumentPrograms>(); }
        public ProgramConfig[] GetAvailablePrograms(string fittingSessionId) { Calls++; return Array.Empty<ProgramConfig>(); }
        public bool GetProgramLinking(string fittingSessionId) => false;
        public void SetProgramLinking(string fittingSessionId, bool linkPrograms) { }
        public SlotDescription[] GetSlotDescriptions(string fittingSessionId, bool standardProgramsOnly = false) => Array.Empty<SlotDescription>();
        public bool SetSlotDescriptions(string fittingSessionId, params SlotDescription[] slotDescriptions) => false;
        public bool SetDefaultLabel(string fittingSessionId, string label) => false;
        public Sideable<SlotDescription[]> GetProgramLabelMismatch(string fittingSessionId, bool standardProgramsOnly) => new();
        public void Add(string fittingSessionId, Sideable<SlotConfiguration> configuration, ProgramSlot baseProgram = ProgramSlot.None) { }
        public bool Edit(string fittingSessionId, Sideable<SlotConfiguration> configuration, ProgramSlot slotId, ProgramSlot? baseProgram = null) => false;
        public bool Copy(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => false;
        public bool Delete(string fittingSessionId, ProgramSlot slotId) => false;
        public bool Swap(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => false;
        public bool Move(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => false;
        public bool CanCopy(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => false;
        public bool CanDelete(string fittingSessionId, ProgramSlot slotId) => false;
        public bool CanSwap(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => false;
        public bool CanMove(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => false;
    }

    /// <summary>The business-logic tinnitus manager (no part ships one).</summary>
    private sealed class TinnitusManagerService : ITinnitusManager
    {
        public bool Supported { get; set; }
        public bool IsTinnitusSupported(string fittingSessionId) => Supported;
        public bool IsTinnitusConfigurable() => true;
        public bool IsTinnitusReadOnly(string fittingSessionId) => false;
        public bool IsTinnitusOn(string fittingSessionId) => Supported;
        public void SetTinnitusMutedState(string fittingSessionId, bool muted) { }
        public bool IsTinnitusMuted(string fittingSessionId) => false;
        public bool IsTinnitusSupportedInProgram(string fittingSessionId, ProgramSlot programSlot) => Supported;
        public bool IsTinnitusSupportedOnSide(string fittingSessionId, StrictSide side) => Supported;
        public bool DoesAnyInstrumentSupportTinnitus(string fittingSessionId) => Supported;
        public Sideable<bool> IsSafetyLevelExceeded(string fittingSessionId, ProgramSlot programSlot, bool atMaxVolumeControl = false) => new();
        public bool IsTinnitusFSVMReadOnly() => false;
        public void PerformMandatoryTinnitusAdjustment(string fittingSessionId) { }
        public string[] GetNatureSounds(string fittingSessionId) => Array.Empty<string>();
        public string[] GetBroadbandSounds(string fittingSessionId) => Array.Empty<string>();
    }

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
        var previousContext = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        try
        {
            var eventAggregator = NewEventAggregator();
            var statusController = new ApplicationStatusController(eventAggregator);
            var actionQueue = new ActionQueue(new AsyncCausalityTracer(), Log<ActionQueue>());
            var fittingContext = new FittingContextController(eventAggregator);
            fittingContext.SetNewContext(new FittingContext(new OfficeConnectionKey { ConnectionData = "standalone", ModuleId = 1 }, null, "session-1"));
            var views = new RecordingViewController();
            var commandCatalog = new CommandCatalog();
            var conditionCatalog = new ConditionCatalog();
            commandCatalog.RegisterCommand(new ExecutePendingActionsCommand(new PendingActionExecutor(actionQueue), fittingContext));
            commandCatalog.RegisterCommand(new CloseDefaultRegionView(views));
            var navigationFlow = new NavigationFlowController(commandCatalog, conditionCatalog, fittingContext, eventAggregator);

            var sessionWorkDone = false;
            var sessionWorkDoneWhenFlowFinished = (bool?)null;
            eventAggregator.Subscribe<NotifyNavigationFlowFinishedEvent>(_ => sessionWorkDoneWhenFlowFinished = sessionWorkDone, EventThread.Publisher);
            actionQueue.QueueAction("session-1", () => { Thread.Sleep(300); sessionWorkDone = true; });

            var core = new ApplicationStateMachineEngineCore(commandCatalog, new GuardEvaluator(conditionCatalog), statusController,
                new Lazy<IViewController>(() => views), new Lazy<INavigationFlowController>(() => navigationFlow), Log<ApplicationStateMachineEngineCore>());
            using var stateMachine = new ApplicationStateMachine(core, new TaskQueue(statusController, Log<TaskQueue>()), eventAggregator,
                new NoBusyWatcher(), Log<ApplicationStateMachine>());
            stateMachine.Initialize(XElement.Parse(Workflow));
            stateMachine.Start();
            WaitFor(() => sessionWorkDoneWhenFlowFinished.HasValue);

            Assert.Equal("ClientStep", stateMachine.CurrentStateId);
            Assert.True(sessionWorkDoneWhenFlowFinished);
            // The guard names no registered condition, so its action is skipped.
            Assert.Empty(views.ClosedRegions);
            Assert.Equal(new[] { "ClientView" }, views.Activated);
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }

    [Fact]
    public void BusinessLogicEventsReachTheApplicationThroughTheCacheControllerAndKeepTheCachedProgramCurrent()
    {
        var eventAggregator = NewEventAggregator();
        var storage = new ApplicationCacheDataStorage();
        var programCache = new ProgramManagerCacheDataAccessor(storage);
        var controller = new ApplicationCacheController(new FittingEngineEventBrokerCallback(eventAggregator), storage,
            new[]
            {
                new Lazy<IApplicationCacheDataAccessor>(() => programCache),
                new Lazy<IApplicationCacheDataAccessor>(() => new ResponseManagerCacheDataAccessor(storage)),
                new Lazy<IApplicationCacheDataAccessor>(() => new TrimmerManagerCacheDataAccessor(storage)),
            });
        var broker = new AggregatingFittingEngineEventBroker(controller);
        var service = new ProgramManagerService();
        var programManager = new ProgramManagerCached(new Lazy<IProgramManager>(() => service), programCache);
        var published = new List<ProgramManagerStateChangedEvent>();
        eventAggregator.Subscribe<ProgramManagerStateChangedEvent>(published.Add, EventThread.Publisher);

        Assert.Equal(ProgramSlot.Program1, programManager.GetActiveProgram("session-1"));
        Assert.Equal(ProgramSlot.Program1, programManager.GetActiveProgram("session-1"));
        Assert.Equal(1, service.Calls);

        broker.ActiveProgramChanged("session-1", ProgramSlot.Program3);
        Assert.Equal(ProgramSlot.Program3, programManager.GetActiveProgram("session-1"));
        Assert.Equal(1, service.Calls);
        Assert.True(Assert.Single(published).IsActiveProgramChanged);

        broker.ProgramManagerStateChanged("session-1", null);
        Assert.Equal(ProgramSlot.Program1, programManager.GetActiveProgram("session-1"));
        Assert.Equal(2, service.Calls);
        Assert.Equal("session-1", published.Last().FittingSessionId);
    }

    [Fact]
    public void AConditionKeepsItsValueUntilABusinessLogicEventOfItsSessionInvalidatesIt()
    {
        var eventAggregator = NewEventAggregator();
        var catalog = new ConditionCatalog();
        var support = new ConditionSupport(catalog, eventAggregator, null, new ConditionInvalidatingEventHandler(eventAggregator));
        var tinnitus = new TinnitusManagerService();
        var context = new FittingContext(new OfficeConnectionKey { ConnectionData = "standalone" }, null, "session-1");
        new TinnitusSupportedCondition(support, tinnitus).Register(() => context);
        var businessLogicEvents = new FittingEngineEventBrokerCallback(eventAggregator);

        Assert.False(catalog.IsTrue("IsTinnitusSupported", null));
        tinnitus.Supported = true;
        Assert.False(catalog.IsTrue("IsTinnitusSupported", null));

        // Conditions are invalidated off the publishing thread; each invalidation announces itself.
        var refreshes = new List<string>();
        eventAggregator.Subscribe<ApplicationStateTransitionsForConditionRefreshSuggestedEvent>(e => { lock (refreshes) refreshes.Add(e.ConditionId); }, EventThread.Publisher);
        businessLogicEvents.ActiveProgramChanged("session-2", ProgramSlot.Program2);
        businessLogicEvents.ActiveProgramChanged("session-1", ProgramSlot.Program2);
        WaitFor(() => { lock (refreshes) return refreshes.Count > 0; });
        Thread.Sleep(200);

        Assert.Equal(new[] { "IsTinnitusSupported" }, refreshes);
        Assert.True(catalog.IsTrue("IsTinnitusSupported", null));
    }
}
