/*
 * Checks that a condition registered by a module during Initialize is answered by the shared
 * condition catalog from the module's live state. It also checks that Refresh publishes a refresh
 * event carrying only that condition's id. ModuleSupport is built by hand with just the command
 * catalog, condition catalog and event aggregator, and Initialize must run before the catalog is
 * queried.
 */
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Bootstrapper;
using Galmeria.Phoenix.CommonUI;

namespace Phoenix.UI.Tests;

/// <summary>
/// A module's UI condition (172 Module.RegisterUICondition) is read through the application's condition catalog from
/// the module's own state; Refresh asks the state machine to re-evaluate the transitions of that condition only.
/// </summary>
public class UIConditionTests
{
    private sealed class SaveStatusModule : Module
    {
        public SaveStatusModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public bool ChangesDetected { get; set; }

        public UICondition ChangesDetectedCondition { get; private set; }

        public override void Initialize()
        {
            // The lambda reads the property on each evaluation, so a later change to
            // ChangesDetected shows up without registering again.
            ChangesDetectedCondition = RegisterUICondition("ChangesDetected", () => ChangesDetected);
        }
    }

    [Fact]
    public void Module_condition_follows_the_module_state_and_refresh_names_it_to_the_state_machine()
    {
        var conditionCatalog = new ConditionCatalog();
        var eventAggregator = new EventAggregatorWrapper(new Lazy<Prism.Events.IEventAggregator>(() => new Prism.Events.EventAggregator()));
        var refreshed = new List<string>();
        // Handling on the publisher's thread lets the list be checked right after Refresh without
        // waiting.
        eventAggregator.Subscribe<ApplicationStateTransitionsForConditionRefreshSuggestedEvent>(e => refreshed.Add(e.ConditionId), EventThread.Publisher);
        var moduleSupport = new ModuleSupport(
            null, null, null, null,
            new Lazy<ICommandCatalog>(() => new CommandCatalog()),
            new Lazy<IConditionCatalog>(() => conditionCatalog),
            new Lazy<IEventAggregator>(() => eventAggregator),
            null,
            null);
        var module = new SaveStatusModule(moduleSupport);

        module.Initialize();
        // This read comes before the flag changes, so it sees the bool property's default of
        // false.
        var before = conditionCatalog.IsTrue("ChangesDetected", null);
        module.ChangesDetected = true;
        module.ChangesDetectedCondition.Refresh();

        Assert.False(before);
        Assert.True(conditionCatalog.IsTrue("ChangesDetected", null));
        Assert.Equal(new[] { "ChangesDetected" }, refreshed);
    }
}
