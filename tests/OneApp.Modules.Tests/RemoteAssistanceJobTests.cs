using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows.Input;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Galmeria.RemoteAssistance.CloudSession;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.CloudTransport;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Galmeria.RemoteAssistance.CloudTransportInterface.Exceptions;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.Chat;
using Mobile.BuildTools.Configuration;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.StateExtensions;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;
using Syrora.OneApp.Module.RemoteAssistance.UI;
using VonageVideoStandIn;

namespace OneApp.Modules.Tests;

/// <summary>
/// Remote assistance (052 core, 069 UI) as its composition joins it, with the HAL wrapper's remote-assistance part (026),
/// on the in-process cloud stand-ins (session hub, channel relay) and the video call stand-in.
/// </summary>
public sealed class RemoteAssistanceJobTests
{
    private const string User = "wearer@example.invalid";

    /// <summary>
    /// Services of parts that cannot run here: the phone's camera, microphone, battery (030, Android only). Given as absent
    /// services (no events).
    /// </summary>
    private static readonly Type[] NotBuildableHere =
    {
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Battery.IBatteryInfo),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo.ICameraInfo),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo.IMicrophoneInfo),
    };

    [Fact]
    public void CompositionRegistersTheRemoteAssistanceScreensWithViewModelsThatResolve()
    {
        using var host = new AppHost();
        Compose(host);
        var uiAssembly = typeof(RemoteAssistanceComposition).Assembly;
        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        var viewModels = mappings.Where(mapping => mapping.Value.Assembly == uiAssembly).Select(mapping => mapping.Key).ToList();
        try
        {
            var failures = new List<string>();
            foreach (var viewModel in viewModels)
            {
                try
                {
                    host.Container.Resolve(viewModel);
                }
                catch (Exception e)
                {
                    failures.Add(viewModel.Name + ": " + e.GetBaseException().Message.Split('\n')[0]);
                }
            }

            Assert.True(failures.Count == 0, string.Join("\n", failures));
            // Welcome, consent, low battery, connect hearing aids, visit, end, chat, four sheets, learn more, recovery.
            Assert.Equal(13, viewModels.Count);
        }
        finally
        {
            // The mappings are process-wide: other tests resolve every registered view model in their own container.
            foreach (var viewModel in viewModels)
                mappings.TryRemove(viewModel, out _);
        }
    }

    [Fact]
    public Task WearerJoinsTheVisitAndChatsWithTheProfessional() => RunVisit(async (host, clinic, visit) =>
    {
        Assert.Equal(new Version(2, 1), clinic.Negotiated!.BLVersion);
        await clinic.SendWhenAnsweredAsync("TextMessages", "SendTextChatMessage", "Hello, can you hear me?");
        visit.GoToChatCommand.Execute(null);
        var chat = Assert.IsType<VisitChatViewModel>(host.CurrentViewModel);
        chat.MessageText = "Yes, loud and clear";
        chat.SendMessageCommand.Execute(null);

        await Until(() => clinic.Received.Count == 1);
        Assert.Equal("Yes, loud and clear", clinic.Received.Single());
        Assert.Equal(new[] { ("Hello, can you hear me?", ChatMessageType.Incoming), ("Yes, loud and clear", ChatMessageType.Outgoing) },
            chat.Messages.Select(message => (message.Text, message.Type)));
    });

    [Fact]
    public Task WearerEndsTheVisitAndTheProfessionalIsTold() => RunVisit(async (host, clinic, visit) =>
    {
        await ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)visit.EndVisitCommand).Execute();

        Assert.Equal("EndedByEndUser", Assert.Single(clinic.VisitStatuses));
        Assert.IsType<EndVisitViewModel>(host.CurrentViewModel);
    });

    [Fact]
    public Task ProfessionalLosingTheConnectionRaisesTheAlert() => RunVisit(async (host, clinic, visit) =>
    {
        var messages = host.Resolve<IAppMessagingCenter>();
        await clinic.SendWhenAnsweredAsync("ConnectionStatus", "PartnerConnectionStatusUpdate", "Disconnected");
        await Until(() => messages.HasMessageWithId(AppMessageId.HcpNetworkDisconnected));
        Assert.True(messages.HasMessageWithId(AppMessageId.HcpNetworkDisconnected));
    });

    /// <summary>
    /// The cloud tells the app that the negotiation failed, with the versions both sides offered: the app reports the
    /// failed negotiation, not a version mismatch (which would send the wearer to update the app).
    /// </summary>
    [Fact]
    public void FailedNegotiationIsReportedAsNegotiationFailed()
    {
        var negotiated = new RemoteAssistanceNegotiatedVersion
        {
            Action = VersionNegotiationAction.NegotiationFailed,
            SupportedVersions = new SupportedVersions { HcpHasGreaterVersions = true },
        };

        Assert.IsType<NegotiationFailed>(negotiated.ToModel("session"));
    }

    /// <summary>
    /// The app started, the professional in the session: the wearer opens the waiting room, the remote session is set
    /// up (capability, session id, cloud, versions, video, remote HAL, channels) and the professional starts the visit
    /// once the app's channels answer; then the job runs on the visit.
    /// </summary>
    private static async Task RunVisit(Func<AppHost, Clinic, VisitViewModel, Task> job)
    {
        // A wearer of their own (the session id): the in-process cloud stand-ins keep the former visits' ends.
        var user = $"wearer-{Guid.NewGuid():N}@example.invalid";
        using var host = new AppHost();
        Compose(host, user);
        try
        {
            host.StartServices();
            var clinic = new Clinic();
            await clinic.JoinAsync(user);
            await host.Resolve<IVisitFlow>().StartAsync();
            var visit = Assert.IsType<VisitViewModel>(host.CurrentViewModel);
            await clinic.SendWhenAnsweredAsync("VisitStatus", "ManageVisit", "Started");
            Assert.True(visit.IsVisitStarted);
            await job(host, clinic, visit);
        }
        finally
        {
            // The view/view model mappings are process-wide: other tests resolve every registered view model.
            var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
                .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
            foreach (var viewModel in mappings.Where(m => m.Value.Assembly == typeof(RemoteAssistanceComposition).Assembly).Select(m => m.Key).ToList())
                mappings.TryRemove(viewModel, out _);
        }
    }

    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++)
            await Task.Delay(50);
    }

    private static void Compose(AppHost host, string user = User)
    {
        var settings = ((ConfigurationManager)ConfigurationManager.Current).AppSettings;
        settings["RemoteAssistance_CapabilityName"] = "RemoteAssistance";
        settings["RemoteAssistance_CapabilityVersion"] = "1.0";
        settings["HAL_SupportedHearingInstruments"] = "*";
        host.Cloud.SetCapability("RemoteAssistance",
            "{\"cloud_url\":\"http://127.0.0.1:1/hub\",\"geodistribution_service_uri\":\"http://127.0.0.1:1/geo\"}");

        RemoteAssistanceComposition.Configure(host.Container);
        // The HAL wrapper (026) as the app composes it (155): MpHal's version provider, the package installer, the
        // session and its hearing aids' services, over the instrument stand-in (no aid paired).
        _ = new HearingAidsOnThePhone(host);
        host.Container.RegisterMany<RemoteAssistanceCloudSessionImplementation>(Reuse.Singleton);
        VideoStandIn.Register(host.Container);
        // The wearer is signed in (the sign-in stand-in in place of 038's, as the example host).
        PhoneSignInStandIn.PhoneSignIn.Install(host.Container, user).SignInAsync().GetAwaiter().GetResult();
        // The modules the remote assistance pages start (pairing, troubleshooting, sign-in/up), as their compositions
        // register them (the alert bar, the app's lifetime events and screen-change tracker come with the host's Lib.UI).
        Syrora.OneApp.Module.PairingFlow.Core.PairingFlowCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo>(new PhoneLocation());
        Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.Authentication.Core.AuthenticationCoreComposition.Configure(host.Container);
        foreach (var service in NotBuildableHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service), IfAlreadyRegistered.Replace);
    }

    /// <summary>
    /// The professional's side of the visit: joins the session in the cloud as the fitting software does and talks on
    /// the visit's channels.
    /// </summary>
    private sealed class Clinic : IRemoteAssistanceCloudSessionCallbacks, IRemoteAssistanceCloudTransportCallbacks, GALMERIA.RemoteAssistance.Common.ILogger
    {
        /// <summary>The visit's channels the fitting software opens.</summary>
        private static readonly string[] Channels = { "TextMessages", "HearingInstrumentsInfo", "VisitStatus", "DetectedInstruments", "VideoControl", "ConnectionStatus" };

        private readonly RemoteAssistanceCloudSessionImplementation _session = new();
        private readonly RemoteAssistanceCloudTransportImplementation _transport;
        private string _sessionId = string.Empty;

        public Clinic() => _transport = new RemoteAssistanceCloudTransportImplementation(this);

        public RemoteAssistanceNegotiatedVersion? Negotiated { get; private set; }

        public ConcurrentQueue<string> Received { get; } = new();

        public ConcurrentQueue<string> VisitStatuses { get; } = new();

        public async Task JoinAsync(string sessionId)
        {
            _sessionId = sessionId;
            await _session.ConnectAsync(sessionId, Participant.HCP, this,
                new SupportedVersionsAndChannels(new GALMERIA.RemoteAssistance.Common.Range<Version>(new Version(2, 0), new Version(2, 1)),
                    new GALMERIA.RemoteAssistance.Common.Range<Version>(new Version(7, 0), new Version(8, 0)),
                    Channels.Where(channel => channel != "ConnectionStatus").ToList(), new List<string>(), new List<string> { "ConnectionStatus" }, new List<string>(), "FittingSoftware"),
                "clinic");
            foreach (var channel in Channels)
                await _transport.OpenChannelAsync(sessionId, channel, this);
        }

        /// <summary>Sends once the app's end of the channel is open (the relay refuses while it is not).</summary>
        public async Task SendWhenAnsweredAsync(string channel, string payloadType, string payload)
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    await _transport.SendBLMessageAsync(_sessionId, channel, new RemoteMessage(payloadType, payload));
                    return;
                }
                catch (RemoteAssistanceTransportException) when (attempt < 200)
                {
                    await Task.Delay(50);
                }
            }
        }

        public Task<RemoteResponse> ReceiveAsync(string remoteAssistanceId, string channelId, RemoteMessage message)
        {
            if (channelId == "TextMessages")
                Received.Enqueue(message.Payload);
            if (channelId == "VisitStatus")
                VisitStatuses.Enqueue(message.Payload);
            return Task.FromResult(new RemoteResponse(message.PayloadType, string.Empty));
        }

        public void ConnectCompleted(string remoteAssistanceId, RemoteAssistanceConnectInfo connectCompleteInfo) { }

        public void ConnectionStateChanged(string remoteAssistanceId, RemoteAssistanceConnectionInfo connectionState) { }

        public void NegotiatedVersionChanged(string remoteAssistanceId, RemoteAssistanceNegotiatedVersion negotiatedVersion) => Negotiated = negotiatedVersion;

        public void MessageSendRespondedWithError(string remoteAssistanceId, SendMessageResponseErrorType errorType) { }

        public void Debug(string message) { }

        public void Error(string message) { }

        public void Error(string message, Exception exception) { }

        public void Fatal(string message) { }

        public void Warn(string message) { }

        public void Warn(string message, Exception exception) { }

        public bool IsDebugEnabled => false;

        public bool IsErrorEnabled => false;

        public bool IsFatalEnabled => false;

        public bool IsWarnEnabled => false;

        public bool IsInfoEnabled => false;
    }
}
