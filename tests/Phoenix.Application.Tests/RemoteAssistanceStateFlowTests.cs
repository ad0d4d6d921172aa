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
/// The remote fitting session's state flow (181's state controller over 182's states and events) against the business
/// logic the start's composition builds (255's remote-assistance manager, the cloud stand-ins): turning remote
/// assistance on and logging in asks the business logic for the cloud configuration, signs the fitter in and asks for
/// the signed-in user's configuration; each answer comes back as an application event through the business-tier facade
/// and moves the state machine on.
/// </summary>
[Collection("Start")]
public class RemoteAssistanceStateFlowTests
{
    /// <summary>The sign-in window's entry: the fitter's credentials over the cloud configuration (the interactive
    /// sign-in window needs Windows).</summary>
    public class TypedCredentials : DispatchProxy
    {
        internal IRemoteAssistanceCloudSessionConfiguration Inner;

        protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name switch
        {
            "get_UserName" => User,
            "get_UserPassword" => Password,
            _ => targetMethod.Invoke(Inner, args)
        };
    }

    /// <summary>The tinnitus acknowledgement (181's is left out of the build): none needed.</summary>
    public class NoTinnitusAcknowledgement : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.ReturnType == typeof(bool) ? false : null;
    }

    /// <summary>The application's side the WPF parts hold (174's fitting support, 172's app configuration, 181's
    /// installation id over the preferences; not in this net10.0 build): the open fitting session, the brand, the
    /// installation.</summary>
    public class ApplicationSide : DispatchProxy
    {
        internal static string FittingSessionId;
        internal static readonly Guid Installation = Guid.NewGuid();

        protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name switch
        {
            "get_SessionId" => FittingSessionId,
            "get_Customer" => "Genie",
            "GetInstallationId" => Installation,
            _ => throw new InvalidOperationException(targetMethod.Name + " is not connected")
        };
    }

    /// <summary>The product data's brands (the configuration database is not shipped): none configured.</summary>
    public class NoBrands : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == nameof(Syrora.MpConfig.IQueryHipcModel.GetSupportedBrands)
                ? Array.CreateInstance(targetMethod.ReturnType.GetElementType()!, 0)
                : throw new InvalidOperationException(targetMethod.Name + " is not connected");
    }

    private const string User = "hcp@clinic.example";
    private const string Password = "correct horse";

    [Fact]
    public void TurningOnLoggingInAndConnectingRunsTheBusinessLogicAgainstTheCloudAndFollowsItsAnswers()
    {
        // The capability service (CCS) of the local environment (the stand-in on loopback) and the component configuration
        // the program ships (the override folder next to it).
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        foreach (var (key, value) in new[] { ("CcsEnvironment", "Local"), ("ConfigurationDataOverridePath", Path.Combine(AppContext.BaseDirectory, "ConfigurationData")) })
        {
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
        }
        configuration.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
        var container = StartComposition.Compose();
        var address = container.Resolve<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value;
        using var ccs = Serve(address);
        using var signIn = new SignInService(IPAddress.Loopback, User, Password, "['HCP']");
        signIn.Start();
        using var consent = new ConsentServer(IPAddress.Loopback);
        // The hearing-aid user who asked for the remote fitting, in the fitter's region.
        const string endUser = "end.user@home.example";
        consent.RegisterEndUser(endUser, "EU");
        try
        {
            // The cloud's capabilities for the fitting software: sign-in at the B2C stand-in, the remote-assistance cloud
            // on loopback.
            ccs.Publish("identity", new Version(1, 0), new
            {
                ClientId = "8d0c1f4e-0000-4000-8000-000000000001", TenantName = "clinic.onmicrosoft.com", AadInstance = signIn.Instance,
                Policies = new { SignIn = "B2C_1_ROPC", PasswordReset = "B2C_1_Reset", EditProfile = "B2C_1_Edit" },
                DefaultProxyApplicationName = "ra", ApplicationScopeTemplates = new { JoinVisit = "https://{tenant_name}/{application_name}/user" },
            });
            ccs.Publish("consent", new Version(1, 0), new { consentServiceUrl = consent.Url });
            ccs.Publish("remoteassistance", new Version(1, 0), new
            {
                VideoProviderName = "OpenTok", CloudUrl = "http://127.0.0.1:1/ra", GeodistributionServiceUri = "http://127.0.0.1:1/geo", DataLocationEnabled = false,
            });
            // The cloud session client (outside code): its stand-in. The identity client (157) is the business-logic
            // composition's, over the cloud configuration with the fitter's credentials typed in.
            var cloudSession = new RemoteAssistanceCloudSessionImplementation();
            container.RegisterInstance(typeof(IRemoteAssistanceCloudSession), cloudSession, IfAlreadyRegistered.Replace);
            container.RegisterInstance(typeof(IRemoteAssistanceCloudConfiguration), cloudSession, IfAlreadyRegistered.Replace);
            var credentials = DispatchProxy.Create<IRemoteAssistanceCloudSessionConfiguration, TypedCredentials>();
            ((TypedCredentials)(object)credentials).Inner = container.Resolve<IRemoteAssistanceCloudSessionConfiguration>();
            container.RegisterInstance(typeof(IRemoteAssistanceCloudSessionConfiguration), credentials, IfAlreadyRegistered.Replace);
            container.RegisterInstance(typeof(Syrora.MpConfig.IQueryHipcModel), DispatchProxy.Create<Syrora.MpConfig.IQueryHipcModel, NoBrands>(), IfAlreadyRegistered.Replace);
            // The application's side the WPF parts hold, in place of their not-connected registrations.
            container.RegisterInstance(typeof(IProvideFittingSession), DispatchProxy.Create<IProvideFittingSession, ApplicationSide>(), IfAlreadyRegistered.Replace);
            container.RegisterInstance(typeof(IAppConfiguration), DispatchProxy.Create<IAppConfiguration, ApplicationSide>(), IfAlreadyRegistered.Replace);
            container.RegisterInstance(typeof(IRemoteAssistanceInstallationIdProvider), DispatchProxy.Create<IRemoteAssistanceInstallationIdProvider, ApplicationSide>(), IfAlreadyRegistered.Replace);
            container.RegisterInstance(typeof(IRemoteAssistanceTinnitusAcknowledgement), DispatchProxy.Create<IRemoteAssistanceTinnitusAcknowledgement, NoTinnitusAcknowledgement>(), IfAlreadyRegistered.Replace);
            var modules = container.Resolve<IEnumerable<IPhoenixModule>>().ToList();
            modules.OfType<BusinessTierFacadeModule>().Single().Initialize();
            // The fitting session open in the application, with its client.
            ApplicationSide.FittingSessionId = Guid.NewGuid().ToString();
            Assert.True(container.Resolve<Galmeria.Phoenix.BusinessLogic.SessionStorage.ISessionStorage>().TryGetOrCreateSessionForWrite(ApplicationSide.FittingSessionId, out var transaction));
            using (transaction)
            {
                transaction.Session.ClientData = new Galmeria.Phoenix.BusinessLogic.ClientData();
                transaction.Commit();
            }
            var events = container.Resolve<IEventAggregator>();
            var ui = container.Resolve<IProvideUiSynchronizationContext>();
            // The remote-assistance modules as the brand composition registers them (181's exports: the state controller with
            // every state configuration, the variant provider, the business logic's manager and the common UI's module support).
            modules.OfType<RemoteAssistanceFittingSessionIdModule>().Single().Initialize();
            var controller = modules.OfType<RemoteAssistanceStateControllerModule>().Single();
            var states = new List<RemoteAssistanceStateBase>();
            events.Subscribe<RemoteAssistanceStateChangedEvent>(e => states.Add(e.NewState), EventThread.Publisher);
            controller.Initialize();

            void WaitForState(string name)
            {
                var deadline = DateTime.UtcNow.AddSeconds(20);
                while (states.LastOrDefault()?.GetType().Name != name && DateTime.UtcNow < deadline)
                {
                    // The state changes are published on the UI thread (this test's thread).
                    ui.SynchronizationContext.Send(() => { });
                    Thread.Sleep(20);
                }
            }

            controller.TurnOn();
            controller.ExecuteLogin();
            WaitForState("AudioVideoSelectionState");
            controller.SaveAudioVideoSelection();
            WaitForState("BeforeConnectedState");
            controller.Connect(endUser);
            WaitForState("BeforeVisitState");

            // The business logic read the cloud configuration (the capabilities, then the shipped version configuration),
            // signed the fitter in at the sign-in service, read the signed-in user's configuration for the user's region,
            // matched the end user's region at the consent service and opened the fitting session's cloud session.
            Assert.Equal(new[] { "BeforeLoggedInState", "UpdatingConfigurationState", "LoggingInState", "UpdatingLoggedInUserConfigurationState",
                "AudioVideoSelectionState", "BeforeConnectedState", "CheckEndUserRegionState", "ConnectingState", "BeforeVisitState" },
                states.Select(s => s.GetType().Name));
            Assert.Equal(endUser, container.Resolve<IRemoteAssistanceManager>().GetRemoteAssistanceId(ApplicationSide.FittingSessionId));
            Assert.Equal(1, signIn.TokensIssued);
            Assert.Equal(new[] { "identity/1.0", "consent/1.0", "remoteassistance/1.0", "identity/1.0", "consent/1.0", "remoteassistance/1.0" },
                ccs.Requests.Select(r => r.Capability));
            Assert.Equal("EU", ccs.Requests.Last().Body["region"]!.ToString());
            Assert.False(controller.IsOff);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    /// <summary>The stand-in on the environment's address; the address is the same for every test run, so one still
    /// closing (the preload test's, another test process's) is waited for.</summary>
    private static CapabilityServer Serve(string address)
    {
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                return new CapabilityServer(address);
            }
            catch (System.Net.HttpListenerException) when (attempt < 50)
            {
                Thread.Sleep(200);
            }
        }
    }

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
