using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Bootstrapper;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.StateMachineEngine;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Phoenix.Application.Tests;

/// <summary>
/// The state machine's standard fitting definition as the start loads it from the program folder, with the start's
/// composition: the steps' commands the program's code asks for, the expired build, opening a client, the tools and the
/// organizer's task pane, shutting down.
/// </summary>
[Collection("Start")]
public class StateMachineDefinitionTests
{
    /// <summary>A step's view as the state machine has the view controller show it (the WPF views do not run here).</summary>
    internal sealed class StepView : IView
    {
        public IViewModel ViewModel { get; set; }
        public string Name { get; set; }
        public bool LogicalChildrenHidden { get; set; }
    }

    private static void WaitFor(Func<bool> condition, string what)
    {
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, what);
            Thread.Sleep(20);
        }
    }

    private static IApplicationStateMachineEngine LoadDefinition(IContainer container)
    {
        var engine = container.Resolve<IApplicationStateMachineEngine>();
        engine.Initialize(container.Resolve<IQueryComponentConfiguration>().GetConfigurationDocument("StateMachineEngine", "StandardFittingStateMachineDefinition"));
        WaitFor(() => engine.Status == StateMachineStatus.Ready, "The definition is not loaded");
        return engine;
    }

    [Fact]
    public void EveryStepCommandTheProgramsCodeAsksForIsThereOnceTheDefinitionIsLoaded()
    {
        // The "To_<state>" literals of the Windows program's own assemblies (103's output).
        var files = Directory.GetFiles(WindowsCompositionTests.WindowsProgramFolder(), "*.dll")
            .Where(file => Path.GetFileName(file).StartsWith("Galmeria.Phoenix.", StringComparison.Ordinal) || Path.GetFileName(file).StartsWith("Phoenix.", StringComparison.Ordinal)).ToList();
        var asked = files.SelectMany(UserStrings).Where(s => s.StartsWith("To_", StringComparison.Ordinal) && s.Length > 3).ToHashSet();
        Assert.Contains("To_OpenSessionAtAppropriateStep", asked);
        // The states 174's NavigateToStateCommandWrapper is made with (it runs "To_" + the state id): the first string given
        // to its factory, and the tool names the spoken notifications hand to it.
        asked.UnionWith(files.SelectMany(file => WindowsCompositionTests.Calls(file, _ => true))
            .SelectMany(call => call.Method.EndsWith("NavigateToStateCommandWrapper+Factory::Invoke", StringComparison.Ordinal) ? call.Strings.Take(1)
                : call.Method.EndsWith("::set_NavigateToToolName", StringComparison.Ordinal) ? call.Strings : Enumerable.Empty<string>())
            .Select(state => "To_" + state));
        Assert.Contains("To_ProgramManager", asked);

        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            using var engine = LoadDefinition(container);
            var commands = container.Resolve<ICommandCatalog>();
            Assert.Empty(asked.Where(id => !commands.TryGetCommand(id, out _)));
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    /// <summary>
    /// The start's order: the modules, the expiry condition of the build's expiry date (PhoenixBootstrapper), the definition
    /// loaded and started; the views the definition shows, as their modules register them.
    /// </summary>
    private static IApplicationStateMachineEngine Start(IContainer container, DateTime expiryDate, params string[] views)
    {
        foreach (var module in container.Resolve<IEnumerable<IPhoenixModule>>())
        {
            module.Initialize();
        }

        var factories = container.Resolve<IViewFactoryCatalog>();
        foreach (var view in views)
        {
            factories.Add(view, new ViewFactory((name, state, locale) => new StepView(), RegionNames.MainRegion));
        }

        ExpiryDateHandler.RegisterExpiryDateCondition(container.Resolve<IConditionCatalog>(), expiryDate);
        var engine = LoadDefinition(container);
        engine.Start();
        return engine;
    }

    /// <summary>Runs a state's command and waits for the state it ends in (the state itself unless named) and its view.</summary>
    private static void Enter(IContainer container, IApplicationStateMachineEngine engine, string state, string view, string? endState = null)
    {
        container.Resolve<ICommandCatalog>().GetCommand("To_" + state).Execute(null);
        var activeView = container.Resolve<IActiveViewProvider>();
        WaitFor(() => engine.CurrentStateId == (endState ?? state) && activeView.ActiveView?.Name == view, $"Not in {endState ?? state} with {view}");
    }

    [Fact]
    public void OpeningTheSelectedClientFromTheClientListRunsTheSessionLoadAndMovesToItsStep()
    {
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            var flowsFinished = 0;
            container.Resolve<IEventAggregator>().Subscribe<NotifyNavigationFlowFinishedEvent>(e => flowsFinished++, EventThread.Publisher);
            using var engine = Start(container, container.Resolve<IPhoenixVersion>().ExpiryDate, "ClientListView", "InstrumentSelectionView");
            WaitFor(() => engine.CurrentStateId == "ClientList", "Not in the client step's client list");

            // As the client list opens the selected client (here the start's fitting context, without instruments): its
            // session is loaded through the navigation flow, then the instrument step is shown.
            // The step's view is shown after the engine has entered the step.
            Enter(container, engine, "OpenSessionAtAppropriateStep", "InstrumentSelectionView", "InstrumentSelection");
            Assert.Equal(1, flowsFinished);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    [Fact]
    public void AnExpiredBuildShowsTheExpiredVersionDialogAndNoStepAndABuildNotExpiredStartsAtTheClientList()
    {
        foreach (var (expiryDate, expired) in new[] { (DateTime.Today.AddDays(-1), true), (DateTime.Today, false) })
        {
            StartComposition.UseProgramSettings();
            var container = StartComposition.Compose();
            try
            {
                using var engine = Start(container, expiryDate, "ClientListView", "SoftwareVersionExpiredView");
                var activeView = container.Resolve<IActiveViewProvider>();
                WaitFor(() => activeView.ActiveView != null, "No view shown");
                Assert.Equal(expired ? "SoftwareVersionExpiredView" : "ClientListView", activeView.ActiveView!.Name);
                if (expired)
                {
                    // No step past the dialog: the steps' commands do not run, the dialog's Ok (To_End) ends the program.
                    var commands = container.Resolve<ICommandCatalog>();
                    Assert.Empty(new[] { "To_ClientStep", "To_OpenSessionAtAppropriateStep", "To_FittingStep", "To_QuickTools" }.Where(id => commands.GetCommand(id).CanExecute(null)));
                    commands.GetCommand("To_ClientStep").Execute(null);
                    Thread.Sleep(200);
                    Assert.Equal("SoftwareVersionExpired", engine.CurrentStateId);
                    Assert.True(commands.GetCommand("To_End").CanExecute(null));
                }
            }
            finally
            {
                ServiceLocator.SetLocatorProvider(null);
            }
        }
    }

    [Fact]
    public void EachToolIsReachedByItsStateAndListedInItsStepsTaskPane()
    {
        var clientTools = new[] { ("ClientAudiogram", "ClientAudiogramView") };
        var fittingTools = new[]
        {
            ("FittingAcoustics", "AcousticsView"), ("FeedbackManager", "FeedbackManagerView"), ("FineTuningAssistant", "FineTuningAssistantView"),
            ("Automatics", "AutomaticsView"), ("Bimodal", "BimodalView"), ("FrequencyLowering", "FrequencyLoweringView"),
            ("AutomaticAdaptationManager", "AutomaticAdaptationManagerView"), ("ReplacementHistory", "ReplacementHistoryView"),
            ("TrialPeriodViewer", "TrialPeriodViewerView"), ("AutoFitReport", "AutoFitReportView"), ("SpeechmappingReport", "SpeechmappingReportView"),
        };
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            using var engine = Start(container, container.Resolve<IPhoenixVersion>().ExpiryDate, clientTools.Concat(fittingTools).Select(t => t.Item2)
                .Concat(new[] { "ClientListView", "FamilySelectionView", "InstrumentSelectionView", "BasicFittingView" }).ToArray());
            var navigation = container.Resolve<INavigationControl>();
            void ReachTools(string step, (string State, string View)[] tools)
            {
                foreach (var (state, view) in tools)
                {
                    Enter(container, engine, state, view);
                    Assert.Equal((step, state), (navigation.OrganizerStep, navigation.Task));
                    Assert.Contains(state, navigation.TaskPaneGroups.SelectMany(group => group.Tasks).Select(task => task.Id));
                }
            }

            WaitFor(() => engine.CurrentStateId == "ClientList", "Not in the client step's client list");
            ReachTools("ClientStep", clientTools);
            Enter(container, engine, "FamilyStep", "FamilySelectionView");
            Assert.Equal("FamilyStep", navigation.OrganizerStep);
            Enter(container, engine, "ClientStep", "ClientListView", "ClientList");
            Enter(container, engine, "OpenSessionAtAppropriateStep", "InstrumentSelectionView", "InstrumentSelection");
            Assert.Equal(("InstrumentStep", "InstrumentSelection"), (navigation.OrganizerStep, navigation.Task));

            // The fitting step once the fitter has selected an instrument (the instrument selection's view model registers
            // the condition; it does not run here).
            container.Resolve<IConditionCatalog>().RegisterCondition("HcpInstrumentSelected", _ => true);
            Enter(container, engine, "FittingStep", "BasicFittingView", "BasicFitting");
            ReachTools("FittingStep", fittingTools);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    [Fact]
    public void ShuttingTheViewsDownTellsTheApplicationsSubscribers()
    {
        var container = StartComposition.Compose();
        try
        {
            var shutDown = 0;
            container.Resolve<IEventAggregator>().Subscribe<ApplicationShutdownEvent>(e => shutDown++, EventThread.Publisher);
            container.Resolve<IViewController>().Shutdown();
            Assert.Equal(1, shutDown);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    private static IEnumerable<string> UserStrings(string file)
    {
        using var pe = new PEReader(File.OpenRead(file));
        if (!pe.HasMetadata)
        {
            yield break;
        }

        var reader = pe.GetMetadataReader();
        for (var handle = MetadataTokens.UserStringHandle(1); reader.GetHeapSize(HeapIndex.UserString) > 1 && !handle.IsNil; handle = reader.GetNextHandle(handle))
        {
            yield return reader.GetUserString(handle);
        }
    }
}
