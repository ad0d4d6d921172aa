using System.Configuration;
using System.Net;
using System.Reflection;
using B2CSignInService;
using CcsCapabilityService.StandIn;
using ConsentService.StandIn;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.Acknowledgements;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;
using Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId;
using Galmeria.Phoenix.Application.RemoteAssistance.InstallationId;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.ConfigurationHelpers;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.RemoteAssistance.CloudSession;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.IdentityClient;
using Galmeria.RemoteAssistance.IdentityClient.Identity;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Phoenix.Application.Tests;

/// <summary>
/// The remote fitting session's state flow (181's state controller over 182's states and events): an answer for another
/// request is ignored. The whole flow against the start's composition and the cloud stand-ins runs in
/// tests/Phoenix.RemoteAssistance.Tests (RemoteFittingSessionFlowTests).
/// </summary>
[Collection("Start")]
public class RemoteAssistanceStateFlowTests
{
    /// <summary>The business logic as far as the state machine calls it: records the calls.</summary>
    public class RecordingManager : DispatchProxy
    {
        public List<(string Name, object[] Arguments)> Calls { get; } = new();

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add((targetMethod.Name, args));
            return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
        }
    }

    [Fact]
    public void AConfigurationAnswerForAnotherRequestIsIgnoredAndOnOffIsReportedOnlyWhenLeavingOff()
    {
        var events = new EventAggregatorWrapper(new Lazy<Prism.Events.IEventAggregator>(() => new Prism.Events.EventAggregator()));
        var manager = DispatchProxy.Create<IRemoteAssistanceManager, RecordingManager>();
        var ui = new UiSynchronizationContextProvider();
        var controller = new RemoteAssistanceStateControllerModule(null, new Lazy<IRemoteAssistanceManager>(() => manager), null,
            typeof(RemoteAssistanceStateControllerModule).Assembly.GetTypes()
                .Where(t => typeof(IConfigureRemoteAssistanceState).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (IConfigureRemoteAssistanceState)Activator.CreateInstance(t)!).ToList(),
            new Lazy<IStateMachineVariantProvider>(() => new AppSettingsStateMachineVariantProvider()), null, null, null, null, null,
            new ModuleSupport(ui, null, null, null, null, new Lazy<IConditionCatalog>(() => new ConditionCatalog()),
                new Lazy<IEventAggregator>(() => events), null, null));
        var states = new List<string>();
        var onOff = new List<bool>();
        events.Subscribe<RemoteAssistanceStateChangedEvent>(e => states.Add(e.NewState.GetType().Name), EventThread.Publisher);
        events.Subscribe<RemoteAssistanceOnOffChangedEvent>(e => onOff.Add(e.IsRemoteAssistanceOff), EventThread.Publisher);
        controller.Initialize();

        controller.TurnOn();
        controller.ExecuteLogin();
        var requestId = (Guid)((RecordingManager)(object)manager).Calls.Single(c => c.Name == "UpdateConfiguration").Arguments[0];
        events.Publish(new RemoteAssistanceUpdateConfigurationCompletedEvent { Result = new RemoteAssistanceUpdateConfigurationCompleted(Guid.NewGuid(), true) });
        ui.SynchronizationContext.Send(() => { });
        Assert.Equal(new[] { "BeforeLoggedInState", "UpdatingConfigurationState" }, states);

        events.Publish(new RemoteAssistanceUpdateConfigurationCompletedEvent { Result = new RemoteAssistanceUpdateConfigurationCompleted(requestId, false) });
        ui.SynchronizationContext.Send(() => { });

        Assert.Equal(new[] { "BeforeLoggedInState", "UpdatingConfigurationState", "ErrorState" }, states);
        Assert.Equal(new[] { false }, onOff);
    }
}
