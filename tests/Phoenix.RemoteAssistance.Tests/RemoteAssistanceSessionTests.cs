using System.Collections.Concurrent;
using System.Configuration;
using CcsCapabilityService.StandIn;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.RemoteAssistance.CloudSession;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.CloudTransport;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using GALMERIA.RemoteAssistance.Common;
using Participant = Galmeria.RemoteAssistance.CloudSessionInterface.Participant;

namespace Phoenix.RemoteAssistance.Tests;

/// <summary>
/// The remote-assistance job through the business logic as the start's composition joins it (565's [Export]s and cloud
/// transport, 292): 255's remote-assistance manager reads its cloud configuration (the capability service stand-in on
/// loopback, the version configuration from the component configuration), opens the cloud session of a fitting session,
/// meets the hearing-aid user's app in it and passes the fitter's commands (start the visit, a text message) over the
/// cloud transport to the app's channels.
/// </summary>
/// <remarks>Shares the program-wide service locator, the app settings and the capability service's address with the other test: one at a time.</remarks>
[Collection("Start")]
public class RemoteAssistanceSessionTests
{
    /// <summary>The hearing-aid user's app: its end of the cloud session and of the channels.</summary>
    private sealed class App : IRemoteAssistanceCloudSessionCallbacks, IRemoteAssistanceCloudTransportCallbacks
    {
        public readonly ConcurrentQueue<(string Channel, RemoteMessage Message)> Received = new();
        public volatile RemoteAssistanceNegotiatedVersion Negotiated;

        public void ConnectCompleted(string remoteAssistanceId, RemoteAssistanceConnectInfo connectCompleteInfo) { }

        public void ConnectionStateChanged(string remoteAssistanceId, RemoteAssistanceConnectionInfo connectionState) { }

        public void NegotiatedVersionChanged(string remoteAssistanceId, RemoteAssistanceNegotiatedVersion negotiatedVersion) => Negotiated = negotiatedVersion;

        public void MessageSendRespondedWithError(string remoteAssistanceId, SendMessageResponseErrorType errorType) { }

        public Task<RemoteResponse> ReceiveAsync(string remoteAssistanceId, string channelId, RemoteMessage message)
        {
            Received.Enqueue((channelId, message));
            return Task.FromResult(new RemoteResponse(null, null));
        }
    }

    private static void WaitFor(Func<bool> condition, string what)
    {
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "Timed out waiting for " + what);
            Thread.Sleep(20);
        }
    }

    [Fact]
    public void TheFitterOpensTheCloudSessionOfAFittingSessionAndItsCommandsReachTheAppsChannels()
    {
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        // The capability service of the local environment; the shipped version configuration (255's ConfigurationData).
        foreach (var (key, value) in new[] { ("CcsEnvironment", "Local"), ("ConfigurationDataOverridePath", Path.Combine(AppContext.BaseDirectory, "ConfigurationData")) })
        {
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
        }
        configuration.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
        var container = StartComposition.Compose();
        var address = container.Resolve<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value;
        using var ccs = new CapabilityServer(address);
        try
        {
            // The cloud's capabilities for the fitting software (the remote-assistance cloud on loopback).
            ccs.Publish("identity", new Version(1, 0), new
            {
                ClientId = "fitting-software", TenantName = "tenant", AadInstance = "http://127.0.0.1:1/aad",
                Policies = new { SignIn = "sign-in", PasswordReset = "reset", EditProfile = "edit" },
                DefaultProxyApplicationName = "proxy", ApplicationScopeTemplates = new { JoinVisit = "http://127.0.0.1:1/{tenant_name}/{application_name}/join" },
            });
            ccs.Publish("consent", new Version(1, 0), new { consentServiceUrl = "http://127.0.0.1:1/consent" });
            ccs.Publish("remoteassistance", new Version(1, 0), new
            {
                VideoProviderName = "OpenTok", CloudUrl = "http://127.0.0.1:1/ra", GeodistributionServiceUri = "http://127.0.0.1:1/geo", DataLocationEnabled = false,
            });
            // The cloud session client is the brand's cloud plug-in's (the sessions of one process meet in the stand-in's hub).
            container.Resolve<IEnumerable<IPhoenixModule>>().OfType<BusinessTierFacadeModule>().Single().Initialize();
            var events = container.Resolve<IEventAggregator>();
            var configured = new ConcurrentQueue<RemoteAssistanceUpdateConfigurationCompletedEvent>();
            var connected = new ConcurrentQueue<RemoteAssistanceConnectCompletedEvent>();
            var negotiated = new ConcurrentQueue<RemoteAssistanceNegotiatedVersionChangedEvent>();
            var delivered = new ConcurrentQueue<RemoteAssistanceTextMessageDeliveredEvent>();
            events.Subscribe<RemoteAssistanceUpdateConfigurationCompletedEvent>(configured.Enqueue, EventThread.Publisher);
            events.Subscribe<RemoteAssistanceConnectCompletedEvent>(connected.Enqueue, EventThread.Publisher);
            events.Subscribe<RemoteAssistanceNegotiatedVersionChangedEvent>(negotiated.Enqueue, EventThread.Publisher);
            events.Subscribe<RemoteAssistanceTextMessageDeliveredEvent>(delivered.Enqueue, EventThread.Publisher);
            var manager = container.Resolve<IRemoteAssistanceManager>();
            var fittingSessionId = Guid.NewGuid().ToString();
            Assert.True(container.Resolve<ISessionStorage>().TryGetOrCreateSessionForWrite(fittingSessionId, out var transaction));
            using (transaction)
            {
                transaction.Session.ClientData = new ClientData();
                transaction.Commit();
            }

            // The cloud configuration: the capabilities from the capability service, the versions from the configuration.
            var request = Guid.NewGuid();
            manager.UpdateConfiguration(request);
            WaitFor(() => !configured.IsEmpty, "the configuration update");
            Assert.True(configured.Single().Result.IsSuccessful);
            Assert.Equal(request, configured.Single().Result.RequestId);
            Assert.Equal("http://127.0.0.1:1/ra", manager.GetCloudAddress());

            // The fitter opens the fitting session's cloud session; the app joins it and the versions are negotiated.
            var remoteAssistanceId = "ra-" + Guid.NewGuid().ToString("N");
            manager.Connect(fittingSessionId, remoteAssistanceId, "brand", "installation");
            WaitFor(() => !connected.IsEmpty, "the connect result");
            Assert.Equal(RemoteAssistanceCloudOperationResult.Success, connected.Single().Result);
            Assert.Equal(remoteAssistanceId, manager.GetRemoteAssistanceId(fittingSessionId));
            // The brands the fitter offers in the session: the configuration database's (012's instrument model); the channels
            // outside versioning: those the negotiation runs on, as the app offers them (052).
            var offered = container.Resolve<Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SupportedVersions.ISupportedVersionsResolver>().ResolveSupportedVersionsAndChannels("brand");
            Assert.Equal(new[] { DeviceLayer.Engines.Tests.ModelFixture.InternalInstrumentBrandUid.ToString() }, offered.HearingInstruments);
            Assert.Equal(new[] { "ConnectionStatus", "VersionNegotiation" }, offered.NotVersionedChannels);
            var app = new App();
            var appTransport = new RemoteAssistanceCloudTransportImplementation(container.Resolve<ILogger>());
            foreach (var channel in new[] { "VisitStatus", "TextMessages" })
            {
                appTransport.OpenChannelAsync(remoteAssistanceId, channel, app).Wait();
            }

            var halVersions = container.Resolve<IHalVersionsProvider>().GetVersions(Galmeria.Phoenix.BusinessLogic.Participant.Hal);
            new RemoteAssistanceCloudSessionImplementation().ConnectAsync(remoteAssistanceId, Participant.HAL, app,
                new SupportedVersionsAndChannels(new Range<Version>(new Version(1, 0, 0, 0), new Version(2, 0, 0, 0)),
                    new Range<Version>(halVersions.MinimumSupportedRemoteVersion, halVersions.CurrentVersion), null, null, null, null, "app"), "app-installation").Wait();
            // The cloud's negotiation result reaches the application for this fitting session and the app.
            WaitFor(() => !negotiated.IsEmpty && app.Negotiated != null, "the negotiated versions");
            Assert.Equal(fittingSessionId, negotiated.Single().FittingSessionId);

            // The fitter's commands pass over the cloud transport to the app's channels.
            manager.StartVisit(fittingSessionId);
            manager.SendTextMessage(fittingSessionId, "Please put the hearing aids on");
            WaitFor(() => app.Received.Count == 2 && !delivered.IsEmpty, "the commands");
            Assert.Equal(new[] { ("VisitStatus", "ManageVisit", "Started"), ("TextMessages", "SendTextChatMessage", "Please put the hearing aids on") },
                app.Received.Select(r => (r.Channel, r.Message.PayloadType, r.Message.Payload)));
            Assert.Equal(fittingSessionId, delivered.Single().FittingSessionId);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
