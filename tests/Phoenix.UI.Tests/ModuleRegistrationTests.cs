/*
 * Wires a DryIoc container, a view-factory catalog and a condition catalog into a ModuleSupport,
 * then runs a sample module through it. The module's Initialize registers a view factory, a
 * condition and an event subscription. The test then builds the view by name from the catalog,
 * publishes an event through the module, and checks each registration from the shell's side.
 */
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Bootstrapper;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using System.ComponentModel;

namespace Phoenix.UI.Tests;

/// <summary>
/// A UI module registers its views, conditions and event handlers through ModuleSupport into the application's
/// catalogs (168's condition catalog and event aggregator, 172's view-factory catalog and view creator, 176's view-model
/// resolver over the container); the shell later builds a view by name from the catalog.
/// </summary>
public class ModuleRegistrationTests
{
    /// <summary>
    /// A view model that does nothing: its events have empty accessors, so handlers attached to
    /// them are never called.
    /// </summary>
    private sealed class SampleViewModel : IViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public event EventHandler Closed { add { } remove { } }
        public string Title { get; set; }
        public string ParentViewName { get; set; }
        public void Initialize(object state, string locale) { }
        public bool TryClose() => true;
        public bool IsBusy() => false;
        public bool CanClose(string[] statesToEnter = null) => true;
        public void CleanupAfterClosing() { }
    }

    private sealed class SampleView : IView
    {
        public IViewModel ViewModel { get; set; }
        public string Name { get; set; }
        public bool LogicalChildrenHidden { get; set; }
    }

    private sealed class SampleEvent : PhoenixEvent<SampleEvent>
    {
    }

    /// <summary>
    /// EventsSeen counts the SampleEvent notifications the module's own subscription receives;
    /// Announce publishes one through the base class.
    /// </summary>
    private sealed class SampleModule : Module
    {
        public int EventsSeen { get; private set; }

        public SampleModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The configure callback sets Title to "configured"; the test later reads that value
            // off the built view's view model, which shows the callback ran on it.
            RegisterViewFactory<SampleView, SampleViewModel>("SampleView", "MainRegion", vm => vm.Title = "configured");
            // Uses object.Equals, so only the string "on" makes the condition true; "off" or null
            // makes it false.
            RegisterCondition("Sample.IsOn", parameter => Equals(parameter, "on"));
            // The handler runs on the publisher's thread, so the test can expect a count of 1
            // right after Announce without waiting.
            SubscribeToEvent<SampleEvent>(_ => EventsSeen++, EventThread.Publisher);
        }

        public void Announce() => PublishEvent(new SampleEvent());
    }

    [Fact]
    public void Module_registers_views_conditions_and_events_that_the_shell_then_uses()
    {
        var container = new DryIoc.Container();
        // The view-model resolver below is built over this container, so SampleViewModel must be
        // registered here.
        container.Register<SampleViewModel>();
        var viewFactoryCatalog = new ViewFactoryCatalog();
        var conditionCatalog = new ConditionCatalog();
        var moduleSupport = new ModuleSupport(
            null,
            new Lazy<IViewCreator>(() => new ViewCreator()),
            new Lazy<IViewFactoryCatalog>(() => viewFactoryCatalog),
            new Lazy<IViewModelResolver>(() => new ViewModelResolver(container)),
            new Lazy<ICommandCatalog>(() => new CommandCatalog()),
            new Lazy<IConditionCatalog>(() => conditionCatalog),
            new Lazy<IEventAggregator>(() => new EventAggregatorWrapper(new Lazy<Prism.Events.IEventAggregator>(() => new Prism.Events.EventAggregator()))),
            null,
            null);
        var module = new SampleModule(moduleSupport);

        module.Initialize();
        var factory = viewFactoryCatalog["SampleView"];
        // Passes the view name, no state and a locale, as the shell would when it opens the view.
        var view = factory.Constructor("SampleView", null, "en-US");
        module.Announce();

        Assert.Equal("MainRegion", factory.RegionId);
        Assert.IsType<SampleView>(view);
        Assert.Equal("SampleView", view.Name);
        Assert.Equal("configured", Assert.IsType<SampleViewModel>(view.ViewModel).Title);
        Assert.True(conditionCatalog.IsTrue("Sample.IsOn", "on"));
        Assert.False(conditionCatalog.IsTrue("Sample.IsOn", "off"));
        Assert.Equal(1, module.EventsSeen);
        // A second Initialize registers the same names again, which the test expects to throw
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => module.Initialize());
    }
}
