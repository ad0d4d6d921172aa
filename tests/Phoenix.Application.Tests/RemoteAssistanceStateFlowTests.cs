using System.Configuration;
using CcsCapabilityService.StandIn;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Phoenix.Application.Tests;

/// <summary>
/// The remote fitting session's state flow (181's state controller over 182's states and events, from the start's
/// container, over 255's remote-assistance manager): an answer for another request is ignored. The whole flow against the
/// cloud stand-ins runs in tests/Phoenix.RemoteAssistance.Tests (RemoteFittingSessionFlowTests).
/// </summary>
[Collection("Start")]
public class RemoteAssistanceStateFlowTests
{
    [Fact]
    public void AConfigurationAnswerForAnotherRequestIsIgnoredAndOnOffIsReportedOnlyWhenLeavingOff()
    {
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        configuration.AppSettings.Settings.Remove("CcsEnvironment");
        configuration.AppSettings.Settings.Add("CcsEnvironment", "Local");
        configuration.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
        var container = StartComposition.Compose();
        try
        {
            // The capability service of the environment publishes no remote-assistance capabilities: the business logic's
            // configuration update for the controller's request fails. The cloud session client is the brand's cloud plug-in's.
            using var ccs = new CapabilityServer(container.Resolve<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value);
            var modules = container.Resolve<IEnumerable<IPhoenixModule>>().ToList();
            modules.OfType<BusinessTierFacadeModule>().Single().Initialize();
            var controller = modules.OfType<RemoteAssistanceStateControllerModule>().Single();
            var events = container.Resolve<IEventAggregator>();
            var ui = container.Resolve<IProvideUiSynchronizationContext>();
            var states = new List<string>();
            var onOff = new List<bool>();
            events.Subscribe<RemoteAssistanceStateChangedEvent>(e => states.Add(e.NewState.GetType().Name), EventThread.Publisher);
            events.Subscribe<RemoteAssistanceOnOffChangedEvent>(e => onOff.Add(e.IsRemoteAssistanceOff), EventThread.Publisher);
            controller.Initialize();

            controller.TurnOn();
            controller.ExecuteLogin();
            // A successful answer for another request: were it taken, the controller would go on to log in.
            events.Publish(new RemoteAssistanceUpdateConfigurationCompletedEvent { Result = new RemoteAssistanceUpdateConfigurationCompleted(Guid.NewGuid(), true) });
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (states.LastOrDefault() != "ErrorState")
            {
                Assert.True(DateTime.UtcNow < deadline, "Stuck in " + states.LastOrDefault());
                // The state changes are published on the UI thread (this test's thread).
                ui.SynchronizationContext.Send(() => { });
                Thread.Sleep(20);
            }

            Assert.Equal(new[] { "BeforeLoggedInState", "UpdatingConfigurationState", "ErrorState" }, states);
            Assert.Equal(new[] { false }, onOff);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
