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
    /// Records the views the state machine asks the UI host to show. The view controller is the WPF program's user
    /// interface, handed in from outside; no part of the project implements it.
    /// </summary>
    private sealed class RecordingViewController : IViewController
    {
        public List<string> Activated { get; } = new();
        public IRegionResolver RegionResolver { get; set; }
        public bool CanDeactivateActiveView(string[] statesToEnter) => true;
        public void CloseViewInRegion(string regionName) { }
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
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        try
        {
            var eventAggregator = new EventAggregatorWrapper(new Lazy<Prism.Events.IEventAggregator>(() => new Prism.Events.EventAggregator()));
            var statusController = new ApplicationStatusController(eventAggregator);
            var commandCatalog = new CommandCatalog();
            // The command the state machine runs when it leaves a view, over the action queue, as the facade (170) registers it.
            commandCatalog.RegisterCommand(new ExecutePendingActionsCommand(new PendingActionExecutor(new ActionQueue(new AsyncCausalityTracer())),
                new FittingContextController(eventAggregator)));
            var views = new RecordingViewController();
            var core = new ApplicationStateMachineEngineCore(commandCatalog, new GuardEvaluator(new ConditionCatalog()), statusController,
                new Lazy<IViewController>(() => views), new Lazy<INavigationFlowController>(() => null), Log<ApplicationStateMachineEngineCore>());
            using var stateMachine = new ApplicationStateMachine(core, new TaskQueue(statusController, Log<TaskQueue>()), eventAggregator,
                new ActiveViewBusyNotifier(views, eventAggregator), Log<ApplicationStateMachine>());

            var definition = XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData",
                "PlatformConfiguration.ComponentConfiguration.StateMachineEngine.StandardFittingStateMachineDefinition.xml"));
            stateMachine.Initialize(definition);
            stateMachine.Start();
            WaitFor(() => stateMachine.CurrentStateId == "ClientStep");
            Assert.Equal(StateMachineStatus.Running, stateMachine.Status);
            Assert.Equal("ClientStep", stateMachine.CurrentStateId);

            stateMachine.RequestEnterState("InstrumentStep");
            WaitFor(() => stateMachine.CurrentStateId == "InstrumentStep");
            stateMachine.RequestEnterState("FittingStep");
            WaitFor(() => stateMachine.CurrentStateId == "BasicFitting");
            Assert.Equal("BasicFitting", stateMachine.CurrentStateId);

            stateMachine.RequestEnterState("End");
            WaitFor(() => stateMachine.CurrentStateId == "End" && views.Activated.Contains("EndView"));
            Assert.Equal(new[] { "ClientView", "InstrumentSelectionView", "BasicFittingView", "EndView" }, views.Activated);
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }
}
