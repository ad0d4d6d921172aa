using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class RemoteAssistanceToggleTests
{
    /// <summary>
    /// A view as the program's WPF views (179/180 pages, registered by their modules) are to the view controller: a named
    /// view without a view model. Stands in for them: the WPF pages cannot be built in this plain net10.0 test.
    /// </summary>
    private sealed class PageStandIn : IView
    {
        public IViewModel ViewModel { get; set; }
        public string Name { get; set; }
        public bool LogicalChildrenHidden { get; set; }
    }

    [Fact]
    public void TheRemoteAssistanceToggleIsUnlockedOnlyInTheFittingStep()
    {
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            // The shell's navigation state: 174's navigation control (a module of the start) over the navigation layout shipped
            // in the program folder, following the views the program's view controller (172) activates for the application's states.
            var navigation = container.Resolve<INavigationControl>();
            ((IPhoenixModule)navigation).Initialize();
            var viewFactories = container.Resolve<IViewFactoryCatalog>();
            viewFactories.Add("ClientView", new ViewFactory((name, state, locale) => new PageStandIn(), RegionNames.MainRegion));
            viewFactories.Add("BasicFittingView", new ViewFactory((name, state, locale) => new PageStandIn(), RegionNames.MainRegion));
            var views = container.Resolve<IViewController>();
            views.ActivateView("ClientView", new[] { "ClientStep", "ClientList" });

            var predicate = new NavigationStepTogglePredicate(container.Resolve<Lazy<IEventAggregator>>(), new Lazy<INavigationControl>(() => navigation));
            var changes = 0;
            predicate.IsLockedChanged += (_, _) => changes++;

            predicate.Initialize();
            Assert.True(predicate.IsLocked);

            views.ActivateView("BasicFittingView", new[] { "FittingStep", "BasicFitting" });
            Assert.Equal("FittingStep", navigation.OrganizerStep);
            Assert.False(predicate.IsLocked);

            views.ActivateView("ClientView", new[] { "ClientStep", "ClientList" });
            Assert.True(predicate.IsLocked);
            Assert.Equal(3, changes);

            predicate.Cleanup();
            views.ActivateView("BasicFittingView", new[] { "FittingStep", "BasicFitting" });
            Assert.True(predicate.IsLocked);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
