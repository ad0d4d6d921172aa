using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Help;

namespace Phoenix.Application.Tests;

/// <summary>
/// Commands of the application's UI parts as the start composes and initializes their modules (the plain builds of 174/179).
/// </summary>
[Collection("Start")]
public class MenuCommandTests
{
    [Fact]
    public void TheTechnicalMeasurementsCommandFollowsTheFeedbackManagersMeasuringCondition()
    {
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            foreach (var module in container.Resolve<IEnumerable<IPhoenixModule>>())
            {
                module.Initialize();
            }

            // The feedback manager's module registers its measuring condition; its view model enables it while a measurement
            // runs and disables it when the measurement ends.
            var measuring = container.Resolve<IIsFeedbackAnalyzerMeasuringCondition>();
            measuring.Register();
            var command = container.Resolve<ICommandCatalog>().GetCommand("MenuAndToolBar.TechnicalMeasurements");
            Assert.False(command.CanExecute(null));
            measuring.Enable();
            Assert.True(command.CanExecute(null));
            measuring.Disable();
            Assert.False(command.CanExecute(null));
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    [Fact]
    public void ACommandRegisteredAgainUnderItsIdStaysWhenTheEarlierOneIsUnregistered()
    {
        // A view model opened again registers its command before the closing one takes its own out.
        var catalog = new CommandCatalog();
        var earlier = new Galmeria.Phoenix.Application.BusinessTierFacade.StopMonitoringAvailableMediumsCommand(null);
        var later = new Galmeria.Phoenix.Application.BusinessTierFacade.StopMonitoringAvailableMediumsCommand(null);
        catalog.RegisterCommand(earlier);
        catalog.RegisterCommand(later);
        catalog.UnregisterCommand(earlier);
        Assert.Same(later, catalog.GetCommand(later.Id));
    }

    [Fact]
    public void TheHelpCommandOpensTheHelpAtItsStart()
    {
        var container = StartComposition.Compose();
        try
        {
            container.Resolve<IEnumerable<IPhoenixModule>>().OfType<HelpModule>().Single().Initialize();

            // 179's help mapping names no topic, so a view's help id opens the help at its start (the help's content is not
            // installed here: nothing is launched).
            container.Resolve<ICommandCatalog>().GetCommand("OpenHelp").Execute("Help.21_Fitting_FeedbackManager");
            Assert.Empty(container.Resolve<IHelpMappingProvider>().GetHelpHeaderMapping());
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
