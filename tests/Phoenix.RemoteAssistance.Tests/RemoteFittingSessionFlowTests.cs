using System.Collections.Concurrent;
using System.Configuration;
using System.Net;
using System.Reflection;
using B2CSignInService;
using CcsCapabilityService.StandIn;
using ConsentService.StandIn;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;
using Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.Application.RemoteAssistance.Toggle;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.RemoteAssistance.CloudSession;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.CloudTransport;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Galmeria.RemoteAssistance.IdentityClientInterface;
using GALMERIA.RemoteAssistance.Common;

namespace Phoenix.RemoteAssistance.Tests;

/// <summary>
/// The remote fitting session from start to end through 181's state controller as the start's container holds it, over
/// 255's remote-assistance manager and the cloud stand-ins: turn on, log in, connect to the hearing-aid user, the user's
/// app joins and the cloud negotiates the versions, the fitter starts the visit and turns remote assistance off.
/// </summary>
[Collection("Start")]
public class RemoteFittingSessionFlowTests
{
    /// <summary>The fitting session open in the program during the session run.</summary>
    private static string FittingSessionId;

    /// <summary>The hearing-aid user's app: its end of the cloud session and of the visit's channel.</summary>
    internal sealed class App : IRemoteAssistanceCloudSessionCallbacks, IRemoteAssistanceCloudTransportCallbacks
    {
        public readonly ConcurrentQueue<string> Visit = new();
        public readonly ConcurrentQueue<RemoteAssistanceConnectionStatus> Connection = new();
        internal RemoteAssistanceCloudTransportImplementation Transport;
        internal string Id;

        /// <summary>A message the app sends to the fitter on one of the session's channels.</summary>
        public void Send(string channel, string payloadType, string payload) =>
            Transport.SendBLMessageAsync(Id, channel, new RemoteMessage(payloadType, payload)).Wait();

        public void ConnectCompleted(string remoteAssistanceId, RemoteAssistanceConnectInfo connectCompleteInfo) { }

        public void ConnectionStateChanged(string remoteAssistanceId, RemoteAssistanceConnectionInfo connectionState) => Connection.Enqueue(connectionState.Status);

        public void NegotiatedVersionChanged(string remoteAssistanceId, RemoteAssistanceNegotiatedVersion negotiatedVersion) { }

        public void MessageSendRespondedWithError(string remoteAssistanceId, SendMessageResponseErrorType errorType) { }

        public Task<RemoteResponse> ReceiveAsync(string remoteAssistanceId, string channelId, RemoteMessage message)
        {
            Visit.Enqueue(message.Payload);
            return Task.FromResult(new RemoteResponse(null, null));
        }
    }

    private const string User = "hcp@clinic.example";
    private const string Password = "correct horse";

    [Fact]
    public void TheFitterConnectsStartsTheVisitWhenTheVersionsAreNegotiatedAndEndsTheSession()
    {
        var states = RunSession((app, events, waitFor) => { });

        Assert.Equal(new[] { "BeforeLoggedInState", "UpdatingConfigurationState", "LoggingInState", "UpdatingLoggedInUserConfigurationState",
            "AudioVideoSelectionState", "BeforeConnectedState", "CheckEndUserRegionState", "ConnectingState", "BeforeVisitState", "BeforeVisitState",
            "VisitState", "CleanupState", "CleanupState", "OffState" }, states);
    }

    [Fact]
    public void DuringTheVisitTheAppsTextMessageAndPartnerStatusReachTheFitter()
    {
        // What the visit room's chat reads: the text for the open fitting session.
        var texts = new ConcurrentQueue<(string, string)>();
        var states = RunSession((app, events, waitFor) =>
        {
            events.Subscribe<RemoteAssistanceTextMessageReceivedEvent>(e => texts.Enqueue((e.FittingSessionId, e.Info.Message)), EventThread.Publisher);
            app.Send("TextMessages", "SendTextChatMessage", "Is it <louder> now?");
            app.Send("ConnectionStatus", "PartnerConnectionStatusUpdate", "Unstable");
            waitFor(s => s is PatientConnectionIssueDuringVisitState { PatientConnectionStatus: Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConnectionStatus.Unstable });
            app.Send("ConnectionStatus", "PartnerConnectionStatusUpdate", "Connected");
            waitFor(s => s is VisitState);
        });

        Assert.Equal(new[] { (FittingSessionId, "Is it <louder> now?") }, texts);
        Assert.Equal(new[] { "BeforeVisitState", "VisitState", "PatientConnectionIssueDuringVisitState", "VisitState", "CleanupState" },
            states.SkipWhile(s => s != "BeforeVisitState").Skip(1).Take(5));
    }

    /// <summary>The session from turning on to off; <paramref name="duringVisit"/> runs once the visit has started.</summary>
    internal static List<string> RunSession(Action<App, IEventAggregator, Action<Func<RemoteAssistanceStateBase, bool>>> duringVisit)
    {
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        // The installation's data folder holds the product's configuration database (the CommonUI component configuration the
        // preferences' factory defaults read: the tinnitus acknowledgement's).
        foreach (var (key, value) in new[] { ("CcsEnvironment", "Local"), ("ConfigurationDataOverridePath", Path.Combine(AppContext.BaseDirectory, "ConfigurationData")),
            ("CommonApplicationData", StartComposition.ProductDataFolder) })
        {
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
        }
        configuration.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
        var container = StartComposition.Compose();
        var databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        using var ccs = Serve(container.Resolve<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value);
        using var signIn = new SignInService(IPAddress.Loopback, User, Password, "['HCP']");
        signIn.Start();
        using var consent = new ConsentServer(IPAddress.Loopback);
        // Each session its own user: the cloud stand-ins keep the sessions of one process.
        var endUser = $"end.user.{Guid.NewGuid():N}@home.example";
        consent.RegisterEndUser(endUser, "EU");
        try
        {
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
            // The cloud session client is the brand's cloud plug-in's. The identity client (157) is the composition's, over 255's
            // cloud configuration.
            // The fitter's credentials, typed in (the sign-in window needs Windows): the identity client's non-interactive sign-in.
            container.Resolve<Galmeria.RemoteAssistance.IdentityClient.Identity.IB2CIdentityProviderFactory>().ConfigureNonInteractive(User, Password);
            var modules = container.Resolve<IEnumerable<IPhoenixModule>>().ToList();
            modules.OfType<BusinessTierFacadeModule>().Single().Initialize();
            FittingSessionId = Guid.NewGuid().ToString();
            Assert.True(container.Resolve<Galmeria.Phoenix.BusinessLogic.SessionStorage.ISessionStorage>().TryGetOrCreateSessionForWrite(FittingSessionId, out var transaction));
            using (transaction)
            {
                transaction.Session.ClientData = new Galmeria.Phoenix.BusinessLogic.ClientData();
                // The fitter's preferences the session holds (the fitter's preference storage, 179, keeps the installation id there).
                transaction.Session.HcpPreferences = new Galmeria.Phoenix.BusinessLogic.HcpPreferenceData { AdultDefaultRationale = "FSVM.FittingRationale.NALNL2" };
                transaction.Commit();
            }
            // As the start's office setup: the standalone database prepared and the office connected to it (the fitter's preferences
            // are saved to its active user).
            var officeConfiguration = new OfficeConfiguration(Guid.NewGuid().ToString(), 1, "Fitter");
            var office = container.Resolve<IOfficeSystemManager>().Connect(new OfficeConnectionParameters
            {
                ApplicationGuid = officeConfiguration.ApplicationGuid, UserName = officeConfiguration.UserName, ModuleId = officeConfiguration.ModuleId,
                Provider = OfficeId.StandAlone, ConnectionString = container.Resolve<IDbInitialization>().InitializeStandaloneDatabase(
                    new StandaloneDatabaseConfiguration(databasePath, new MigrationOptions(true, Path.GetTempPath())), officeConfiguration),
            });
            // The program opens the fitting session: the fitting context the fitting support (174) reads the session from.
            container.Resolve<IFittingContextController>().SetNewContext(new FittingContext(office, null, FittingSessionId));
            var events = container.Resolve<IEventAggregator>();
            var ui = container.Resolve<IProvideUiSynchronizationContext>();
            modules.OfType<RemoteAssistanceFittingSessionIdModule>().Single().Initialize();
            modules.OfType<RemoteAssistanceConnectionStatusModule>().Single().Initialize();
            var controller = modules.OfType<RemoteAssistanceStateControllerModule>().Single();
            var states = new List<RemoteAssistanceStateBase>();
            events.Subscribe<RemoteAssistanceStateChangedEvent>(e => states.Add(e.NewState), EventThread.Publisher);
            controller.Initialize();

            void WaitFor(Func<RemoteAssistanceStateBase, bool> reached)
            {
                var deadline = DateTime.UtcNow.AddSeconds(20);
                while (!(states.LastOrDefault() is { } state && reached(state)))
                {
                    Assert.True(DateTime.UtcNow < deadline, "Stuck in " + states.LastOrDefault());
                    // The state changes are published on the UI thread (this test's thread).
                    ui.SynchronizationContext.Send(() => { });
                    Thread.Sleep(20);
                }
            }

            controller.TurnOn();
            controller.ExecuteLogin();
            WaitFor(s => s is AudioVideoSelectionState);
            controller.SaveAudioVideoSelection();
            WaitFor(s => s is BeforeConnectedState);
            controller.Connect(endUser);
            WaitFor(s => s is BeforeVisitState);
            // The business logic read the cloud configuration (the capabilities, then the shipped version configuration),
            // read the signed-in user's configuration for the user's region, matched the end user's region at the consent
            // service and opened the fitting session's cloud session.
            Assert.Equal(endUser, container.Resolve<Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.IRemoteAssistanceManager>().GetRemoteAssistanceId(FittingSessionId));
            Assert.Equal(new[] { "identity/1.0", "consent/1.0", "remoteassistance/1.0", "identity/1.0", "consent/1.0", "remoteassistance/1.0" },
                ccs.Requests.Select(r => r.Capability));
            Assert.Equal("EU", ccs.Requests.Last().Body["region"]!.ToString());

            // The hearing-aid user's app joins the cloud session with its versions (the same HAL as the fitter's, a BL range
            // around the shipped version configuration's) and listens on the visit's channel; the cloud negotiates.
            var app = new App { Transport = new RemoteAssistanceCloudTransportImplementation(container.Resolve<ILogger>()), Id = endUser };
            app.Transport.OpenChannelAsync(endUser, "VisitStatus", app).Wait();
            var hal = container.Resolve<IHalVersionsProvider>().GetVersions(Galmeria.Phoenix.BusinessLogic.Participant.Hal);
            new RemoteAssistanceCloudSessionImplementation().ConnectAsync(endUser, Participant.HAL, app,
                new SupportedVersionsAndChannels(new Range<Version>(new Version(1, 0, 0, 0), new Version(2, 0, 0, 0)),
                    new Range<Version>(hal.MinimumSupportedRemoteVersion, hal.CurrentVersion), null, null, null, null, "app"), "app-installation").Wait();
            WaitFor(s => s is BeforeVisitState { CanStartVisit: true });
            var negotiated = ((BeforeVisitState)states.Last()).SessionContext.NegotiatedVersion!;
            Assert.Equal((new Version(1, 0, 0, 0), new Version(24, 2)), (negotiated.BLVersion, negotiated.HALVersion));

            controller.StartVisit();
            WaitFor(s => s is VisitState);
            duringVisit(app, events, WaitFor);
            controller.TurnOff();
            WaitFor(s => s is CleanupState { DisconnectStatus: RemoteServiceDisconnectStatus.Disconnected });
            // The window's toggle reports the user interface closed (the WPF side).
            events.Publish(new RemoteAssistanceToggleStateChangedEvent { NewRemoteAssistanceToggleState = RemoteAssistanceToggleState.UIStateOff });
            WaitFor(s => s is OffState);

            // The app saw the visit start and end and the fitter leave the cloud session.
            Assert.Equal(new[] { "Started", "EndedByHCP" }, app.Visit);
            Assert.Contains(RemoteAssistanceConnectionStatus.HCPDisconnected, app.Connection);
            Assert.True(controller.IsOff);
            Assert.IsType<Galmeria.RemoteAssistance.IdentityClient.IdentityManagement>(container.Resolve<IIdentityManagement>());
            Assert.Equal(1, signIn.TokensIssued);
            return states.Select(s => s.GetType().Name).ToList();
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(databasePath);
        }
    }

    /// <summary>The capability service stand-in on the environment's fixed address; one still closing is waited for.</summary>
    private static CapabilityServer Serve(string address)
    {
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                return new CapabilityServer(address);
            }
            catch (HttpListenerException) when (attempt < 50)
            {
                Thread.Sleep(200);
            }
        }
    }
}
