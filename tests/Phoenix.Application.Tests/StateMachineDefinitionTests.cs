using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.StateMachineEngine;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Phoenix.Application.Tests;

/// <summary>
/// The state machine's standard fitting definition as the start loads it from the program folder, with the start's
/// composition: the steps' commands the program's code asks for, opening a client, shutting down.
/// </summary>
[Collection("Start")]
public class StateMachineDefinitionTests
{
    /// <summary>A step's view as the state machine has the view controller show it (the WPF views do not run here).</summary>
    private sealed class StepView : IView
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

    [Fact]
    public void OpeningTheSelectedClientFromTheClientListRunsTheSessionLoadAndMovesToItsStep()
    {
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            foreach (var module in container.Resolve<IEnumerable<IPhoenixModule>>())
            {
                module.Initialize();
            }

            // The views the definition shows, as their modules register them.
            var views = container.Resolve<IViewFactoryCatalog>();
            foreach (var view in new[] { "ClientListView", "InstrumentSelectionView" })
            {
                views.Add(view, new ViewFactory((name, state, locale) => new StepView(), RegionNames.MainRegion));
            }

            var flowsFinished = 0;
            container.Resolve<IEventAggregator>().Subscribe<NotifyNavigationFlowFinishedEvent>(e => flowsFinished++, EventThread.Publisher);
            using var engine = LoadDefinition(container);
            engine.Start();
            WaitFor(() => engine.CurrentStateId == "ClientStep", "Not in the client step");

            // As the client list opens the selected client (here the start's fitting context, without instruments): its
            // session is loaded through the navigation flow, then the instrument step is shown.
            container.Resolve<ICommandCatalog>().GetCommand("To_OpenSessionAtAppropriateStep").Execute(null);
            // The step's view is shown after the engine has entered the step.
            var activeView = container.Resolve<IActiveViewProvider>();
            WaitFor(() => engine.CurrentStateId == "InstrumentStep" && activeView.ActiveView?.Name == "InstrumentSelectionView", "Not in the instrument step's view");
            Assert.Equal(1, flowsFinished);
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
