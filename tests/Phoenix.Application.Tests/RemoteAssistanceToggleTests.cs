using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;

namespace Phoenix.Application.Tests;

public class RemoteAssistanceToggleTests
{
    /// <summary>The shell's navigation state (the UI host).</summary>
    private sealed class Navigation : INavigationControl
    {
        public IList<OrganizerStep> OrganizerSteps { get; } = new List<OrganizerStep>();
        public IList<TaskPaneGroup> TaskPaneGroups { get; } = new List<TaskPaneGroup>();
        public string OrganizerStep { get; set; }
        public string TaskGroup => null;
        public string Task => null;
        public string[] Overlays => Array.Empty<string>();
        public string ActiveOverlay => null;
        public string Panel => null;
    }

    [Fact]
    public void TheRemoteAssistanceToggleIsUnlockedOnlyInTheFittingStep()
    {
        var eventAggregator = new EventAggregatorWrapper(new Lazy<Prism.Events.IEventAggregator>(() => new Prism.Events.EventAggregator()));
        var navigation = new Navigation { OrganizerStep = "ClientStep" };
        var predicate = new NavigationStepTogglePredicate(new Lazy<IEventAggregator>(() => eventAggregator), new Lazy<INavigationControl>(() => navigation));
        var changes = 0;
        predicate.IsLockedChanged += (_, _) => changes++;

        predicate.Initialize();
        Assert.True(predicate.IsLocked);

        navigation.OrganizerStep = "FittingStep";
        eventAggregator.Publish(new NavigationChangedEvent { OrganizerStep = "FittingStep" });
        Assert.False(predicate.IsLocked);

        navigation.OrganizerStep = "fittingstep";
        eventAggregator.Publish(new NavigationChangedEvent { OrganizerStep = "fittingstep" });
        Assert.True(predicate.IsLocked);
        Assert.Equal(3, changes);

        predicate.Cleanup();
        navigation.OrganizerStep = "FittingStep";
        eventAggregator.Publish(new NavigationChangedEvent { OrganizerStep = "FittingStep" });
        Assert.True(predicate.IsLocked);
    }
}
