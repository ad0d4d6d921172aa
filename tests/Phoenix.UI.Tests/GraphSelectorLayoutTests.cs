using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.UI.Tests;

/// <summary>
/// The graph selector's layouts (179's GraphSelectorManager reads CommonUI.GraphSelectorLayout.&lt;id&gt; for each selector
/// its modules register) through 174's configuration support as the program composes it: its exports registered as the
/// brand composition registers the UI assemblies', the configuration (285) over the program's settings, which name the
/// documents shipped beside the program.
/// </summary>
public class GraphSelectorLayoutTests
{
    private static IConfigurationManagerSupport Compose()
    {
        Phoenix.Application.Tests.StartComposition.UseProgramSettings();
        var container = new Container().WithDependencyInjectionAdapter();
        Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration.RegisterExports(container, [typeof(IConfigurationManagerSupport).Assembly]);
        var services = new ServiceCollection();
        new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
        container.Populate(services);
        return container.Resolve<IConfigurationManagerSupport>();
    }

    /// <summary>
    /// The fitting screen's selector offers the graphs the response manager computes, with the signals, input levels, target
    /// and feedback toggles and frequencies it then turns into the graph's configuration, and stores the selection under the
    /// layout's persistence id;
    /// every other selector the modules register (AutoFit's through the layout it is based on) has its layout.
    /// </summary>
    [Fact]
    public void TheSelectorsLayoutsAreReadFromTheProgramsDocuments()
    {
        var support = Compose();
        GraphSelectorLayout Load(string id) => support.LoadConfigurationDocument<GraphSelectorLayout>($"GraphSelectorLayout.{id}");

        var standard = Load("Standard");

        Assert.Equal("Standard", standard.PersistenceId);
        Assert.Equal(new[] { "InsertionGain", "InSituOutput", "CouplerOutput", "InSituInputOutput" }, standard.CurveTypes.Select(curveType => curveType.Id));
        var insertionGain = standard.CurveTypes[0].OptionGroups.ToDictionary(group => group.Id);
        Assert.Equal(new[] { "PureWarbleTone", "ISTS" }, insertionGain["InputSignals.Technical.Full"].Options.Select(option => option.Id));
        Assert.Equal(SelectionMode.Multiple, insertionGain["InputLevels"].SelectionMode);
        Assert.Equal(new[] { "50", "65", "80" }, insertionGain["InputLevels"].Options.Select(option => option.Id));
        Assert.Equal(SelectionMode.Toggle, insertionGain["TargetCurve.InsertionGain"].SelectionMode);
        Assert.Equal(SelectionMode.Toggle, insertionGain["FeedbackCurve"].SelectionMode);
        Assert.Equal("1000", standard.CurveTypes[3].OptionGroups.Single(group => group.Id == "InputFrequencies").Options[1].Id);
        Assert.All(new[] { "REM", "Acoustics", "TechnicalMeasurements", "Feedback", "Tinnitus", "FrequencyLowering", "Clfs" },
            id => Assert.Equal(id, Load(id).PersistenceId));
        Assert.Equal("AutoFit", Load(Load("AutoFitInsertionGain").BasedOn).PersistenceId);
    }
}
